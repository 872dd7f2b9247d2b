/*
 * Exposes an attachment point, a hanger flag and a unique id, and takes connectables by tier
 * number.
 */
using SydeNor.MepSystems.Geometry;

namespace SydeNor.MepSystems.Model
{
   public interface IAttachment
   {
      Point AttachmentPoint { get; }
      bool IsHanger { get; }
      string UniqueId { get; }
      void AddConnectable(IConnectable connectable, int tierId);
   }
}
