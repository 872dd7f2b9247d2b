/*
 * Conduit kinds for spreadsheets, with Unknown as the last member.
 */
namespace MelleVik.MepSystems
{
   public enum ConduitSpreadsheetType
   {
      ALRMC,
      SSRMC,
      PVCR40,
      PVCR80,
      EMT,
      IMC,
      RMC,
      Unknown
   }
}
