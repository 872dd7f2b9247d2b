using System.Collections.Generic;
using System.Linq;

namespace ZalraVel.Excel
{
   /// <summary>
   /// One cell of a worksheet row. Mandatory cells (headers, titles) are written in bold.
   /// </summary>
   public class TabCell
   {
      public TabCell(object value, double fontSize = ExcelConstants.DefaultFontSize, bool isMandatory = false)
      {
         Value = value;
         FontSize = fontSize;
         IsMandatory = isMandatory;
         IsBold = isMandatory;
      }

      /// <summary>
      /// Takes the value and the style of an exported row item.
      /// </summary>
      public TabCell(TabItem item) : this(item?.Value, item?.FontSize ?? ExcelConstants.DefaultFontSize, item?.IsMandatory ?? false)
      {
         IsBold = item?.IsBold ?? ExcelConstants.DefaultIsBold;
         GreyLine = item?.GreyLine ?? false;
      }

      public object Value { get; }
      public double FontSize { get; }
      public bool IsMandatory { get; }
      public bool IsBold { get; }
      public bool GreyLine { get; }

      /// <summary>
      /// One cell a value, all with the same style, in the order given.
      /// </summary>
      public static IEnumerable<TabCell> Create(IEnumerable<object> values, double fontSize = ExcelConstants.DefaultFontSize, bool isMandatory = false)
      {
         return values.Select(value => new TabCell(value, fontSize, isMandatory)).ToList();
      }
   }
}
