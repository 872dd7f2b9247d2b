/*
 * Holds two enums: connection types with explicit values from 0 to 5, and wire roles.
 */
namespace SydeNor.MepSystems.Model
{
   public enum ConnectionType
   {
      Unspecified = 0,
      Tap = 1,
      Curve = 2,
      EndEnd = 3,
      Union = 4,
      End = 5
   }

   public enum WireType
   {
      Wire,
      Ground,
      Neutral,
      Phase
   }
}
