/*
 * Describes a wire entry: quantity, identifying strings, gauge, insulation, reel tension and wire
 * type.
 */
namespace SydeNor.MepSystems.Model
{
   public interface IWire
   {
      int Quantity { get; }
      string Database { get; }
      string ID { get; }
      string Material { get; }
      string Gauge { get; }
      string Insulation { get; }
      double ReelTension { get; }
      WireType WireType { get; }
   }
}
