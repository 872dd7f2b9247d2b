namespace ZalraVel.Excel
{
   /// <summary>
   /// One named value of an exported row: the key becomes the column header and the value the
   /// cell. A mandatory item keeps its column in the export even when every value in it is empty.
   /// </summary>
   public class TabItem
   {
      public TabItem(string key, object value, bool isMandatory = false, double fontSize = ExcelConstants.DefaultFontSize,
         bool greyLine = false, bool isBold = ExcelConstants.DefaultIsBold)
      {
         Key = key;
         Value = value;
         IsMandatory = isMandatory;
         FontSize = fontSize;
         GreyLine = greyLine;
         IsBold = isBold;
      }

      public string Key { get; }
      public object Value { get; }
      public bool IsMandatory { get; }
      public double FontSize { get; }
      public bool GreyLine { get; }
      public bool IsBold { get; }
   }
}
