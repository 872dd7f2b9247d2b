/*
 * Abstract base for wire attachment catalog dimensions. Subclasses supply the anchor type, the
 * wire component and the geometric offsets. Connection size and drop length are settable values
 * that anchor selection filters and orders on.
 */
using Autodesk.Revit.DB;
using DirectShapeModel.Anchors;
using DirectShapeModel.CableHangerSystems.Dimensions;
using DirectShapeModel.Enums;
using BradeLia.Maths.Units;

namespace DirectShapeModel.CableHangerSystems.WireAttachments.Dimensions.WireAttachment
{
	public abstract class WireAttachmentDimensions : CableHangerSystemElementDimensions, IWireLengthDependentAnchor
	{
		public abstract WireSecondaryAnchorTypes WireSecondaryAnchorType { get; }

		public abstract string WireComponent { get; }

		public virtual BoltConnectorType ConnectorType { get; }

		public abstract double GetWireTouchPointZOffset();

		public abstract XYZ GetHangerPointOffset();

		public virtual double GeometricalOffset => 0;

		public virtual double LogicalOffset => 0;

		/// <summary>
		/// Both offsets default to zero, so the delta stays zero unless a subclass overrides one of
		/// them.
		/// </summary>
		public virtual double DeltaOffset => LogicalOffset - GeometricalOffset;

		public virtual Length ConnectionSize { get; set; }

		/// <summary>
		/// A null drop length puts no limit on wire length during selection, and one null among an
		/// anchor's dimensions turns off ordering by drop length.
		/// </summary>
		public virtual Length DropLength { get; set; }
	}
}
