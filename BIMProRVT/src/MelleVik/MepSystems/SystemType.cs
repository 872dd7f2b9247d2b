/*
 * Classifies a system as cable tray, conduit, duct or pipe, or else as Unknown.
 */
namespace MelleVik.MepSystems
{
   public enum SystemType
   {
      CableTray,
      Conduit,
      Duct,
      Pipe,
      Unknown
   }
}
