/*
 * Dimensions a fabrication offset. The first element marked as an offset and typed as a
 * fabrication part becomes the dimensioned offset, and the first pair from
 * getDimensionablePairOffset becomes the only definition. The plane comes from the offset's own
 * basis, using its XZ or XY plane depending on where the connectors lie. The text line lies in
 * that plane at right angles to the offset's X axis.
 */
using Autodesk.Revit.DB;
using Dimensions.Engine.DimensionBuilders;
using ObroLix.HELPERS;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.VectorMath;
using System.Collections.Generic;
using System.Linq;

namespace Dimensions_Revit.Engine.DimensionBuilders
{
    internal class DimensionBuilder_Offset_Revit : IDimensionBuilder_Offset
    {
        /// <summary>
        /// Null when no element matches; DefinePlane and DefineTextLine both read it.
        /// </summary>
        BIMProElement_Revit _dimensionedOffset { get; set; }
        public DimensionBuilder_Offset_Revit(IEnumerable<BIMProElement_Revit> elementsToDimension, Dimensions.IDimensionRule rule, ViewFrames.SketchableView view, Creation.ObjectPool<ITraversable> elementPool)
            : base(elementsToDimension, rule, view, elementPool)
        {
            _dimensionedOffset = elementsToDimension.FirstOrDefault(x => x.IsOffset == true && x.RevitElementType == RevitElementType.FabricationPart);
        }

        protected override List<Dimensions.DimensionDefinition> buildEmptyDimensionDefinitions()
        {
            // Only the first pair is used. When there is none, an empty list is returned.
            var pair = getDimensionablePairOffset(_elementsToDimension).FirstOrDefault();
            return pair != null ? new List<Dimensions.DimensionDefinition>() { new DimensionDefinition_Revit((pair.DimensionedElement as BIMProElement_Revit), pair.LeftToRightReferences.OfType<DimensionableReference_Revit>().ToList(), pair.SketchableView) }
                                : new List<Dimensions.DimensionDefinition>();
        }

        protected override void DefinePlane(Dimensions.DimensionDefinition definition)
        {
            var connectors = _dimensionedOffset.Element.GetConnectorsSortedById(true);

            // Use the XZ plane when all connectors lie on it, otherwise the XY plane
            var _planeBasis = new PlaneBasis_Revit(_dimensionedOffset.Basis, _dimensionedOffset.CenterXYZ);
            // Every connector origin must lie within the tolerance of the XZ plane, so a single
            // connector off that plane selects XY.
            var isElbow = connectors.All(x => x.Origin.IsOnPlane(_planeBasis.XZ, BradeLia.Maths.Geometry.GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch));

            definition.Plane = isElbow ? _planeBasis.XZ.AsNumericsPlane() : _planeBasis.XY.AsNumericsPlane();
        }
        
        protected override void DefineTextLine(Dimensions.DimensionDefinition definition) { DefineTextLine(definition as DimensionDefinition_Revit); }
        /// <summary>
        /// The direction is Basis.X crossed with the plane normal, which is the in-plane direction
        /// at right angles to X; for example, X (1,0,0) with normal (0,0,1) gives (0,-1,0), a line
        /// through the plane origin along negative Y.
        /// </summary>
        private void DefineTextLine(DimensionDefinition_Revit definition) => definition.TextLine = Line.CreateUnbound(definition.Plane.Origin, _dimensionedOffset.Basis.X.AsXYZ().CrossProduct(definition.Plane.Normal));
    }

}
