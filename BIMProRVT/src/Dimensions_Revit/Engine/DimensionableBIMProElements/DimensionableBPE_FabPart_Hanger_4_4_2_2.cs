using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Extensions;
using System.Collections.Generic;
using System.Linq;


namespace Dimensions_Revit.Engine.DimensionableBIMProElements
{
    /// <summary>
    /// ==================================================================================================
    /// There are three different part of a Hanger on a Pipe that can be located and measured to. 
    /// One part is the Pipe Hanger Rod End.  This is the Dimensionable BIMProElement. The next 
    /// part is the Rotated section of Pipe Hanger.This is the Dimensionable BIMProElement.
    /// The third part is a selected section of Hanger Rod. In this case, we will want to pick both ends of
    /// the rod.
    ///
    ///
    /// This Dimensionable BIMProElement exists to find the Revit element that is the Hanger.
    /// The Revit element is a Curve based Fabrication part that has fabrication connectors at both ends. 
    /// ==================================================================================================
    /// </summary>
    internal class DimensionableBPE_FabPart_Hanger_4_4_2_2 : IDimensionableBIMProElement_4_4_2_2
    {
        #region Public Methods

        /// <summary>
        /// Returns up to two references. The first is a point at the primary connector. The second
        /// is the hanger line that ends at the secondary connector.
        /// </summary>
        public override List<DimensionableReference_4_4_2_2> GetDimensionReferences()
        {
            var dimensionableReferences = new List<DimensionableReference_4_4_2_2>();

            Autodesk.Revit.DB.Connector primary_Connector = null, secondary_Connector = null;
            // The loop stops as soon as both roles are filled. If several connectors are not
            // primary, only the first of them is kept as secondary. A connector with no MEP
            // connector info counts as secondary.
            foreach (var _conn in SortedConnectors)
            {
                var _connInfo = _conn.GetMEPConnectorInfo();
                if (_connInfo != null && (_connInfo.IsPrimary))
                    primary_Connector = _conn;
                else
                    secondary_Connector = _conn;
                if (primary_Connector != null && secondary_Connector != null) break;
            }
            // If no connector reports itself as primary, the first sorted connector is used. That
            // connector may then fill both roles.
            if (primary_Connector == null)
                primary_Connector = SortedConnectors.FirstOrDefault();

            // These sizes stay 0 and are copied as they are onto the line reference below. Only
            // the primary point reference gets its size from the connector.
            double _hangerDiameter = 0, _hangerWidth = 0, _hangerHeight = 0;
            XYZ _connectorPrimaryCoordinate = null;
            ConnectorProfileType _hangerShape = ConnectorProfileType.Invalid;

            var _hangerGeometryObjects = GeometryUtils_4_4_2_2.GetGeometryObjects(Hanger);

            if (primary_Connector != null)
            {
                var _connectorPointGeometry = GeometryUtils_4_4_2_2.GetPointByCoord(_hangerGeometryObjects.OfType<Autodesk.Revit.DB.Point>(), primary_Connector.Origin);

                var _connectorDimensionableReference = new DimensionableReference_4_4_2_2
                {
                    DimensionableBPE_Builder = nameof(DimensionableBPE_FabPart_Hanger_4_4_2_2)
                };
                _connectorDimensionableReference.Reference = _connectorPointGeometry.Reference.ConvertToLongReference(Hanger);
                _connectorDimensionableReference.GeometryObject = _connectorPointGeometry;
                // This origin is stored so the line reference can reuse the primary coordinate,
                // not the secondary one.
                _connectorDimensionableReference.Coord = _connectorPrimaryCoordinate = primary_Connector.Origin;
                _connectorDimensionableReference.Shape = _hangerShape = primary_Connector.Shape;

                SetReferenceWidthHeightOrDiameterByShape(_connectorDimensionableReference, primary_Connector);

                dimensionableReferences.Add(_connectorDimensionableReference);
            }

            if (secondary_Connector != null)
            {
                // The line reference is added only when a hanger line ends at the secondary
                // connector's origin.
                var _hangerLineGeometry = GeometryUtils_4_4_2_2.GetLineByEndCoord(_hangerGeometryObjects.OfType<Line>(), secondary_Connector.Origin, false);
                if (_hangerLineGeometry != null)
                {
                    var _connectorDimensionableReference = new DimensionableReference_4_4_2_2
                    {
                        DimensionableBPE_Builder = nameof(DimensionableBPE_FabPart_Hanger_4_4_2_2)
                    };
                    _connectorDimensionableReference.Reference = _hangerLineGeometry.Reference.ConvertToLongReference(Hanger);
                    _connectorDimensionableReference.GeometryObject = _hangerLineGeometry;
                    // If there was no primary connector, this coordinate is null and the shape is
                    // Invalid.
                    _connectorDimensionableReference.Coord = _connectorPrimaryCoordinate;
                    _connectorDimensionableReference.Shape = _hangerShape;
                    _connectorDimensionableReference.Diameter = _hangerDiameter;
                    _connectorDimensionableReference.Width = _hangerWidth;
                    _connectorDimensionableReference.Height = _hangerHeight;

                    dimensionableReferences.Add(_connectorDimensionableReference);
                }
            }

            return dimensionableReferences;
        }

        #endregion

        #region Public Properties

        //Revit Family Instances
        public FabricationPart Hanger { get; set;}

        #endregion

        #region Constructors

        internal DimensionableBPE_FabPart_Hanger_4_4_2_2(BIMProElement_Revit bimProElement) : base(bimProElement)
        {
            Hanger = BIMProElement.Element as FabricationPart;
        }

        #endregion

    }//End Class DimensionableBPE_FabPart_Hanger_4_4_2_2


}
