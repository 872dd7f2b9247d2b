/*
 * Holds a default font size of 11 and bold off as constants.
 */
namespace ZalraVel.Excel
{
   public static class ExcelConstants
   {
      public const double DefaultFontSize = 11;
      public const bool DefaultIsBold = false;
   }
}
