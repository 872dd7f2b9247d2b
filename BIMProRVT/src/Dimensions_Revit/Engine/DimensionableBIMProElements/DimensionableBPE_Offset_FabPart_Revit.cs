/*
 * Produces one point reference for each geometry point of a fabrication offset that lies in one of
 * two planes through its first connector. The planes come from a basis built on that connector's
 * direction and coordinate, and whichever plane holds more points supplies the references. Each
 * point is matched to the connector whose own face plane contains it. That connector's shape and
 * size are then copied onto the reference.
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
    class DimensionableBPE_Offset_FabPart_Revit : IDimensionableBIMProElement_Offset, IDimensionableBIMProElement_Revit
    {
        #region Constructors

        internal DimensionableBPE_Offset_FabPart_Revit(BIMProElement_Revit bpElement) : base(bpElement)
        {
            // Cast with as, so Offset is null when the element is not a FabricationPart.
            Offset = BIMProElement.Element as FabricationPart;
        }

        #endregion

        #region Properties
        internal new BIMProElement_Revit BIMProElement
        {
            get => base.BIMProElement as BIMProElement_Revit;
            set => base.BIMProElement = value;
        }

        public bool AddReferencePointsIfNeeded { get; }

        public FabricationPart Offset { get; set; }

        public Dictionary<string, FamilyInstance> ExistingReferencePoints { get; } = new Dictionary<string, FamilyInstance>();

        #endregion

        #region IOffsetBIMProElement Interface

        /// <summary>
        /// Retrieves a list of dimensionable references for the current instance.
        /// </summary>
        /// <returns>A list of dimensionable references, where each reference contains the
        /// coordinates and other specific dimensionable information.</returns>
        public override List<IDimensionableReference> GetDimensionReferences()
        {
            var dimensionableReferences = new List<IDimensionableReference>();
            // The basis direction and the plane origin both come from the first sorted connector,
            // so that connector fixes how the XZ and XY planes are placed.
            var planeBasis = new ObroLix.HELPERS.PlaneBasis_Revit(new VectorBasis_Revit(SortedConnectors.FirstOrDefault().VectorDirection.AsXYZ()), SortedConnectors.First().VectorCoordinate.AsXYZ());
            var pointsOnXzPlane = GeometryUtils_4_4_2_2.GetPoints(Offset).Where(x => x.Coord.IsOnPlane(planeBasis.XZ, 0.001)).ToList();
            var pointsOnXyPlane = GeometryUtils_4_4_2_2.GetPoints(Offset).Where(x => x.Coord.IsOnPlane(planeBasis.XY, 0.001)).ToList();
            // Point counts decide the plane: 4 points on XZ and 2 on XY use XZ, while a tie such
            // as 3 and 3 uses XY.
            foreach (var _point in (pointsOnXzPlane.Count() > pointsOnXyPlane.Count()) ? pointsOnXzPlane : pointsOnXyPlane)
            {
                // A connector matches when the point lies within a thirty-second of an inch of the
                // plane that has the connector's direction as normal and its coordinate as origin.
                // The first match wins; with no match, the first sorted connector is used.
                var connectorBasedOnPosition = SortedConnectors.Where(x
                    => _point.Coord.IsOnPlane(PlaneExtensions.CreateByNormalAndOrigin_Safe(x.VectorDirection.AsXYZ(), x.VectorCoordinate.AsXYZ(), false), BradeLia.Maths.Geometry.GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch))
                    .FirstOrDefault() ?? SortedConnectors.FirstOrDefault();
                // Null only when no connector matched and the fallback first connector is null as
                // well.
                if (connectorBasedOnPosition != null)
                {
                    var drefRevit = new DimensionableReference_Revit(BIMProElement)
                    {
                        DimensionableBPE_Builder = nameof(DimensionableBPE_Offset_FabPart_Revit),
                    };
                    // The reference sits on the geometry point rather than on the connector
                    // coordinate, while shape and size come from the matched connector.
                    drefRevit.Coord = _point.Coord;
                    IDimensionableBIMProElement.parseShapeFromConnectorShape(drefRevit, connectorBasedOnPosition);
                    drefRevit.GeometryObjectType = GeometryObjectTypes.Point;
                    SetReferenceWidthHeightOrDiameterByShape(drefRevit, connectorBasedOnPosition);
                    dimensionableReferences.Add(drefRevit);
                }
            }

            return dimensionableReferences;
        }

        #endregion
    }
}
