/*
 * Shared base for angular dimension builders. The constructor resolves the dimension type from the
 * options and takes the first and last connectors of the annotated object. From them it derives an
 * outward direction, a normal to the bend and one vector basis per connector. PlaceAnnotation then
 * runs the subclass steps in order, references first and arc second. It creates the Revit angular
 * dimension only if both succeed and the arc is not seen edge-on in the view.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.VectorMath;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Extensions;
using Dimensions_Revit.Families;
using Dimensions.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dimensions_Revit.Engine.AngularAndRotation
{
    abstract class IAngleAnnotationBuilder_Dimension : IAngleAnnotationBuilder
    {
        protected List<BIMProElement_Revit> _existingBoxes;
        private BIMPro_DimensionType _dimensionType;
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

        protected Reference[] _references { get; set; } = new Reference[2];
        protected Arc _dimensionArc { get; set; }

        protected virtual double _radius
        {
            get => 1.25 * getBiggestConnectorSize();
        }

        /// <summary>
        /// First and last are the same connector when the object has only one, and both throw when
        /// it has none.
        /// </summary>
        private protected ConnectorData_Revit _firstConnector => _connectorDatas.First();
        private protected ConnectorData_Revit _lastConnector => _connectorDatas.Last();
        internal BIMProElementPool ElementPool { get; private set; }

        protected IAngleAnnotationBuilder_Dimension(IAngularAnnotation_Object elementToAnnotate,
            Document doc,
            IDimensionOptions_Angular rule,
            List<BIMProElement_Revit> existingBoxes,
            BIMProElementPool elementPool)
        {
            Doc = doc;
            ElementPool = elementPool;
            ElementToAnnotate = elementToAnnotate;
            _existingBoxes = existingBoxes;


            _dimensionType = rule.GetDimensionType(Doc);
            _connectorDatas = ElementToAnnotate.ConnectorDatas.OfType<ConnectorData_Revit>().ToList();

            // With directions (1,0,0) and (0,1,0), the sum (1,1,0) negated and normalized is about
            // (-0.707,-0.707,0).
            _elbowOutwardDirection = (_lastConnector.Direction + _firstConnector.Direction).Negate().Normalize();
            // For that example the cross is (0,0,1); it has no length when the directions are
            // parallel or opposite, and swapping first and last flips its sign.
            _elbowUpwardDirection = _firstConnector.Direction.CrossProduct(_lastConnector.Direction).Normalize();

            Func<ConnectorData_Revit, XYZ> getConnectorOutwardBasisY = x =>
            {
                // Upward crossed with a connector direction lies in the bend plane, perpendicular
                // to that connector, and GetNearestParallelDirection settles it against the
                // outward direction.
                return _elbowOutwardDirection.GetNearestParallelDirection(_elbowUpwardDirection.CrossProduct(x.Direction));
            };

            _firstBasis = new VectorBasis_Revit(_firstConnector.Direction.Normalize(),
                getConnectorOutwardBasisY(_firstConnector).Normalize(),
                _elbowUpwardDirection.Normalize());

            _lastBasis = new VectorBasis_Revit(_lastConnector.Direction.Normalize(),
                getConnectorOutwardBasisY(_lastConnector).Normalize(),
                _elbowUpwardDirection.Normalize());
        }

        /// <summary>
        /// Uses Diameter when it is set, otherwise the largest entry of Sizes, and keeps the larger
        /// of the two connectors; diameters 0.5 and 0.3 give 0.5, and an empty Sizes with no
        /// Diameter throws.
        /// </summary>
        private protected double getBiggestConnectorSize()
            => Math.Max(_firstConnector.Diameter ?? _firstConnector.Sizes.Max(), _lastConnector.Diameter ?? _lastConnector.Sizes.Max());

        public Element PlaceAnnotation(View view)
        {
            // View is stored first because _isValidArc reads it.
            View = view;
            _references = setReferences();
            if (_references == null)
                return null;

            _dimensionArc = setDimensionArc();
            if (!_isValidArc)
                return null;

            return placeAnnotation();
        }

        /// <summary>
        /// A normal orthogonal to the view direction means the arc's plane contains the line of
        /// sight, so the arc would appear as a line; 0.001 is the tolerance for that test.
        /// </summary>
        protected bool _isValidArc => _dimensionArc != null && !_dimensionArc.Normal.IsOrthogonalTo(View.ViewDirection, 0.001);

        protected virtual Element placeAnnotation()
        {
            var result = AngularDimension.Create(Doc, View, _dimensionArc, _references, _dimensionType.DimensionType);
            // Moves the label 25 internal units (feet in Revit) along the arc normal, that is, out
            // of the arc's plane.
            result.TextPosition = result.TextPosition + _dimensionArc.Normal.Normalize() * 25;
            return result;
        }
    }
}
