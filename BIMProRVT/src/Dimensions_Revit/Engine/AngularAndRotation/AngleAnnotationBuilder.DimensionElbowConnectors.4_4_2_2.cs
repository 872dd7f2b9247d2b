/*
 * Provides angular dimension references for an elbow. One dimension box is placed on each
 * connector of the elbow, and the dimensionable references collected from those boxes become the
 * dimension's references. The arc is spanned between the two basis directions and the outward
 * direction that the base builder sets up. The box basis for each connector is built from that
 * connector and the other one, so the elbow is expected to have two connectors.
 */
using Dimensions.Common.Interfaces;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Extensions;
using ObroLix.HELPERS.Families;
using Autodesk.Revit.DB;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections.Generic;
using System.Linq;
using BradeLia.Revit.ElementDistillation;

namespace Dimensions_Revit.Engine.AngularAndRotation
{
    /// <summary>
    /// Elbow-specific builder: ElementToAnnotate is read as the elbow element, and the radius,
    /// basis fields and box list come from the base builder.
    /// </summary>
    internal class AngleDimensionBuilder_Elbow_4_4_2_2 : IAngleAnnotationBuilder_Dimension_4_4_2_2
    {
        /// <summary>
        /// Null when the annotated object is not a BIMProElement_Revit, and every method below
        /// would then fail on it.
        /// </summary>
        private protected BIMProElement_Revit Elbow => ElementToAnnotate as BIMProElement_Revit;

        public AngleDimensionBuilder_Elbow_4_4_2_2(IAngularAnnotation_Object elementToAnnotate, Document doc, IDimensionOptions_Angular rule, List<BIMProElement_Revit> existingBoxes, BIMProElementPool elementPool) : base(elementToAnnotate, doc, rule, existingBoxes, elementPool)
        {
        }

        protected override Arc setDimensionArc()
        {
            XYZ center = Elbow.CenterXYZ;
            // Revit's Arc.Create(end0, end1, pointOnArc) form: both ends and the middle point sit
            // at _radius from the elbow centre, so the arc is a circle segment around that centre.
            return Arc.Create(center + _radius * _firstBasis.Y, center + _radius * _lastBasis.Y, center + _radius * _elbowOutwardDirection);
        }

        protected override Reference[] setReferences()
        {
            return getBoxRefereces();
        }

        /// <summary>
        /// Face references are converted to long references against the elbow element.
        /// </summary>
        private Reference[] getFaceReferences(IEnumerable<PlanarFace> _geometryFacesNearConnector)
        {
            return _geometryFacesNearConnector.Select(x => x.Reference.ConvertToLongReference(Elbow.Element)).ToArray();
        }

        private Reference[] getBoxRefereces()
        {
            // Each connector box adds its own dimensionable references, and only the 4_4_2_2 kind
            // is kept.
            List<DimensionableReference_4_4_2_2> refs = placeDimensionBoxesOnConnectors().SelectMany(x => x.DimensionBox_BPElement.DimensionableReferences).OfType<DimensionableReference_4_4_2_2>().ToList();

            refs.Select(x => (x.GeometryObject as Line)?.Direction);

            // Null rather than a partial array whenever the boxes did not yield exactly two
            // references, for example one per connector of a two-connector elbow.
            return refs.Count() != 2 ? null : refs.Select(x => x.Reference).ToArray();
        }

        private List<DimensionBox_AngularDims_4_4_2_2> placeDimensionBoxesOnConnectors()
        {
            List<DimensionBox_AngularDims_4_4_2_2> result = new List<DimensionBox_AngularDims_4_4_2_2>();
            foreach (ConnectorData_Revit _currentConnector in Elbow.ConnectorDatas.OfType<ConnectorData_Revit>())
            {
                XYZ _currentConnectorDirection = _currentConnector.Direction.Normalize();
                // The first connector that is not the current one is taken as the partner
                // direction.
                XYZ _otherConnectorDirection = ElementToAnnotate.ConnectorDatas.Where(x => x != _currentConnector).First().VectorDirection.AsXYZ().Normalize();
                // Z is the normal of the plane holding both connectors. With d=(1,0,0) and
                // other=(0,1,0), Z=(0,0,1).
                XYZ _orthogonalDirection = _currentConnectorDirection.CrossProduct(_otherConnectorDirection).Normalize();
                // (Z × d) is the part of the other direction perpendicular to d, pointing toward
                // it. In the example above it is (0,1,0).
                XYZ _finalDirection = _orthogonalDirection.CrossProduct(_currentConnectorDirection).Normalize();
                VectorBasis_Revit _boxBasis = new VectorBasis_Revit(_currentConnectorDirection, _finalDirection, _orthogonalDirection);
                // The box sits on the connector point and faces along the in-plane perpendicular
                // Y.
                DimensionBox_AngularDims_4_4_2_2 _box = new DimensionBox_AngularDims_4_4_2_2(_currentConnector.CoordinateXYZ, Elbow, _boxBasis, _boxBasis.Y, _existingBoxes, ElementPool);
                result.Add(_box);
            }
            return result;
        }
    }
}
