/*
 * Builds a single dimension reference for a fabrication tap. For tap and angled tap form types, it
 * first looks in the part's geometry for a line ending at the primary connector. When that yields
 * nothing, or the form type is anything else, it falls back to the last connector with valid
 * fabrication connector info, or the first connector, and tries a line and then a point. The
 * connector chosen last is the one whose size is written onto the reference, and the reference is
 * added to the list on every path.
 */
using Autodesk.Revit.DB;
using Dimensions.Common.Constants;
using Dimensions.Engine.DimensionableBIMProElements;
using ObroLix.HELPERS;
using BradeLia.Common.Enumerations;
using BradeLia.Common.Interfaces;
using BradeLia.Geometry;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using System.Collections.Generic;
using System.Linq;

namespace Dimensions_Revit.Engine.DimensionableBIMProElements
{
    class DimensionableBPE_Tap_FabPart_Revit : IDimensionableBIMProElement_Tap, IDimensionableBIMProElement_Revit
    {

        #region Constructors

        public DimensionableBPE_Tap_FabPart_Revit(BIMProElement_Revit bpElement) : base(bpElement)
        {
            // Cast with as, so Tap is null when the element is not a FabricationPart.
            Tap = BIMProElement.Element as FabricationPart;
        }

        #endregion

        #region Properties
        internal new BIMProElement_Revit BIMProElement
        {
            get => base.BIMProElement as BIMProElement_Revit;
            set => base.BIMProElement = value;
        }

        public bool AddReferencePointsIfNeeded { get; }

        public FabricationPart Tap { get; set; }

        public Dictionary<string, FamilyInstance> ExistingReferencePoints { get; } = new Dictionary<string, FamilyInstance>();

        #endregion

        #region Public Virtual Methods

        public override List<IDimensionableReference> GetDimensionReferences()
        {
            var dimensionableReferences = new List<IDimensionableReference>();
            
            DimensionableReference_Revit drefRevit = null;
            ConnectorData connection = null;
            // Only Tap and AngledTap have a case here. Every other form type leaves drefRevit null
            // and goes straight to the fallback.
            switch (BIMProElement.FormType)
            {
                case FormType.AngledTap:
                case FormType.Tap:
                    {
                        // Taps and angled taps use the primary connector. If there is none,
                        // the path below is used instead.
                        connection = SortedConnectors.OfType<ConnectorData>().FirstOrDefault(p => p?.IsPrimary ?? false);
                        // A primary connector whose coordinate ends no line in the tap's geometry
                        // also leaves drefRevit null, so the fallback runs in that case as well.
                        var line = connection == null ? null : GeometryUtils_4_4_2_2.GetLineByEndCoord(Tap, connection.VectorCoordinate.AsXYZ(), false);
                        if (line != null)
                        {
                            drefRevit = new DimensionableReference_Revit(BIMProElement)
                            {
                                DimensionableBPE_Builder = nameof(DimensionableBPE_Tap_FabPart_Revit)
                            };

                            drefRevit.Coord = connection.VectorCoordinate.AsXYZ();
                            IDimensionableBIMProElement.parseShapeFromConnectorShape(drefRevit, connection);
                            drefRevit.GeometryObjectType = Dimensions.Common.Constants.GeometryObjectTypes.Line;
                            drefRevit.GeometryDirection = line.Direction;
                            drefRevit.GeometryOrigin = line.Origin;
                        }
                        break;
                    }
            }
            if(drefRevit == null)
            {
                drefRevit = new DimensionableReference_Revit(BIMProElement)
                {
                    DimensionableBPE_Builder = nameof(DimensionableBPE_Tap_FabPart_Revit)
                };
                // Valid fabrication connectors are preferred, taking the last one in sorted order;
                // if none qualifies, the first connector is used. This reassigns connection even
                // when a primary connector was found above.
                connection = SortedConnectors.Where(x=>isFabricationConnectorValid(x)).LastOrDefault() ?? SortedConnectors.OfType<ConnectorData>().FirstOrDefault();
                // A line ending at the chosen connector is tried first, and a point at its
                // coordinate only when no such line exists.
                var line = GeometryUtils_4_4_2_2.GetLineByEndCoord(Tap, connection.VectorCoordinate.AsXYZ(), false);
                if (line != null)
                {
                    drefRevit.Coord = connection.VectorCoordinate.AsXYZ();
                    IDimensionableBIMProElement.parseShapeFromConnectorShape(drefRevit, connection);
                    drefRevit.GeometryObjectType = GeometryObjectTypes.Line;
                    drefRevit.GeometryDirection = line.Direction;
                    drefRevit.GeometryOrigin = line.Origin;
                }
                else if (GeometryUtils_4_4_2_2.GetPointByCoord(Tap, connection.VectorCoordinate.AsXYZ()) != null) 
                {
                    drefRevit.Coord = connection.VectorCoordinate.AsXYZ();
                    IDimensionableBIMProElement.parseShapeFromConnectorShape(drefRevit, connection);
                    drefRevit.GeometryObjectType = GeometryObjectTypes.Point;
                }
            }
            
            // Runs on both paths with whichever connector was chosen last, so the fallback
            // connector's size wins when the fallback ran.
            SetReferenceWidthHeightOrDiameterByShape(drefRevit, connection);
            
            dimensionableReferences.Add(drefRevit);
            return dimensionableReferences;
        }

        /// <summary>
        /// Connector data that is not Revit connector data is rejected outright. Revit connectors
        /// are checked by asking their fabrication connector info whether it is valid.
        /// </summary>
        private static bool isFabricationConnectorValid(ConnectorData connectorData) 
        {
            if (!(connectorData is ConnectorData_Revit revitConnector))
                return false;
            var test = revitConnector.Connector.GetFabricationConnectorInfo();
            return test.IsValid();
        }
        #endregion

    }
}
