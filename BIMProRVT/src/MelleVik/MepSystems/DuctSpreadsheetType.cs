/*
 * Duct kinds for spreadsheets; Rectangular is zero, so the default value is Rectangular and not
 * Unknown.
 */
namespace MelleVik.MepSystems
{
   public enum DuctSpreadsheetType
   {
      Rectangular,
      Round,
      Oval,
      Unknown
   }
}
