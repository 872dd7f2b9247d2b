/*
 * Runs the same angular-dimension pipeline as IAngleAnnotationBuilder_Dimension, but for
 * IAngleAnnotationBuilder_4_4_2_2. Its dimension type is looked up through
 * DimensionExtensions_4_4_2_2 rather than through the rule itself. The constructor derives the
 * connector geometry, and subclasses then supply references and an arc in that order.
 * PlaceAnnotation returns null whenever the references are missing or the arc would be seen
 * edge-on.
 */
using Autodesk.Revit.DB;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.VectorMath;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Extensions;
using Dimensions.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dimensions_Revit.Engine.AngularAndRotation
{
    abstract class IAngleAnnotationBuilder_Dimension_4_4_2_2 : IAngleAnnotationBuilder_4_4_2_2
    {
        protected List<BIMProElement_Revit> _existingBoxes;
        private BIMPro_DimensionType_4_4_2_2 _dimensionType;
        public IDimensionOptions_Angular Rule;

        private protected List<ConnectorData_Revit> _connectorDatas;

        private protected VectorBasis_Revit _firstBasis;
        private protected VectorBasis_Revit _lastBasis;
        private protected XYZ _elbowOutwardDirection;
        private protected XYZ _elbowUpwardDirection;

        protected abstract Reference[] setReferences();
        protected abstract Arc setDimensionArc();

        public View View { get; protected set; }
        protected bool _is3DView => View is View3D;
        protected bool _is2DView => !_is3DView;

        public Document Doc { get; }

        public IAngularAnnotation_Object ElementToAnnotate { get; }

        /// <summary>
        /// setReferences replaces this whole array on each PlaceAnnotation call.
        /// </summary>
        protected Reference[] _references { get; set; } = new Reference[2];
        protected Arc _dimensionArc { get; set; }

        protected virtual double _radius
        {
            // A largest connector size of 0.4 gives a radius of 0.5; subclasses may override this.
            get => 1.25 * getBiggestConnectorSize();
        }

        private protected ConnectorData_Revit _firstConnector => _connectorDatas.First();
        private protected ConnectorData_Revit _lastConnector => _connectorDatas.Last();
        internal BIMProElementPool ElementPool { get; private set; }

        protected IAngleAnnotationBuilder_Dimension_4_4_2_2(IAngularAnnotation_Object elementToAnnotate,
            Document doc,
            IDimensionOptions_Angular rule,
            List<BIMProElement_Revit> existingBoxes,
            BIMProElementPool elementPool)
        {
            Doc = doc;
            ElementPool = elementPool;
            ElementToAnnotate = elementToAnnotate;
            _existingBoxes = existingBoxes;

            // Goes through the DimensionExtensions_4_4_2_2 helper with the rule and document
            // instead of calling the rule.
            _dimensionType = DimensionExtensions_4_4_2_2.GetDimensionType(rule, Doc);
            _connectorDatas = ElementToAnnotate.ConnectorDatas.OfType<ConnectorData_Revit>().ToList();

            // The negated, normalized sum of the two connector directions points away from both;
            // e.g. (0,1,0) and (1,0,0) give about (-0.707,-0.707,0).
            _elbowOutwardDirection = (_lastConnector.Direction + _firstConnector.Direction).Negate().Normalize();
            // The bend normal depends on connector order: (1,0,0) × (0,1,0) is (0,0,1), and the
            // reverse order is (0,0,-1).
            _elbowUpwardDirection = _firstConnector.Direction.CrossProduct(_lastConnector.Direction).Normalize();

            Func<ConnectorData_Revit, XYZ> getConnectorOutwardBasisY = connector =>
                _elbowOutwardDirection.GetNearestParallelDirection(_elbowUpwardDirection.CrossProduct(connector.Direction));

            // Each basis uses the connector direction as X, that in-plane perpendicular as Y and
            // the bend normal as Z.
            _firstBasis = new VectorBasis_Revit(_firstConnector.Direction.Normalize(),
                getConnectorOutwardBasisY(_firstConnector).Normalize(),
                _elbowUpwardDirection.Normalize());

            _lastBasis = new VectorBasis_Revit(_lastConnector.Direction.Normalize(),
                getConnectorOutwardBasisY(_lastConnector).Normalize(),
                _elbowUpwardDirection.Normalize());
        }

        private protected double getBiggestConnectorSize()
            => Math.Max(_firstConnector.Diameter ?? _firstConnector.Sizes.Max(), _lastConnector.Diameter ?? _lastConnector.Sizes.Max());

        public Element PlaceAnnotation(View view)
        {
            View = view;
            // A null result skips the arc and placement entirely.
            _references = setReferences();
            if (_references == null)
                return null;

            _dimensionArc = setDimensionArc();
            if (!_isValidArc)
                return null;

            return placeAnnotation();
        }

        /// <summary>
        /// Rejects a missing arc or one whose normal is within 0.001 of perpendicular to the view
        /// direction, since that arc lies edge-on to the viewer.
        /// </summary>
        protected bool _isValidArc => _dimensionArc != null && !_dimensionArc.Normal.IsOrthogonalTo(View.ViewDirection, 0.001);

        protected virtual Element placeAnnotation()
        {
            var dimension = AngularDimension.Create(Doc, View, _dimensionArc, _references, _dimensionType.DimensionType);
            // The label is pushed 25 internal units along the arc normal, off the arc's plane.
            dimension.TextPosition = dimension.TextPosition + _dimensionArc.Normal.Normalize() * 25;
            return dimension;
        }
    }
}
