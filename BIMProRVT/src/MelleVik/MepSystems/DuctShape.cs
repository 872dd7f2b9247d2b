/*
 * Duct cross-section shapes; Unspecified is first, so it is the default value.
 */
namespace MelleVik.MepSystems
{
   public enum DuctShape
   {
      Unspecified,
      Rectangular,
      Round,
      Oval,
   }
}
