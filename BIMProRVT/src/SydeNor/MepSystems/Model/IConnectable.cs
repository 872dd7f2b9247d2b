/*
 * Describes a connectable element: its attachments, connections, connection points, extents, sizes
 * and flags. It also tests whether it is connected to another connectable and implements
 * IComparable, so List.Sort can order connectables.
 */
using SydeNor.MepSystems.Geometry;
using System;
using System.Collections.Generic;

namespace SydeNor.MepSystems.Model
{
   public interface IConnectable : IComparable<IConnectable>
   {
      void AddAttachment(IAttachment attachment);
      List<IAttachment> Attachments { get; }
      List<Connection> Connections { get; }
      string Description { get; }
      List<Point> GetConnectionPoints();
      Extents GetExtents();
      double Height { get; }
      bool IsConnected(IConnectable value);
      bool IsHanger { get; }
      bool IsTap { get; }
      double Length { get; }
      string UniqueId { get; }
      double Width { get; }
      double WrapThickness { get; }
   }
}
