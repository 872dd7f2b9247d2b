/*
 * Builds dimension references for a fabrication hanger from its connectors and its own geometry. A
 * point reference is made at the primary connector, or at the first sorted connector when none is
 * marked primary. A line reference is added for the first non-primary connector, but only when the
 * hanger's geometry has a line ending at that connector's coordinate. The line reference borrows
 * its coordinate and shape from the point reference, so the point step must run first.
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
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dimensions_Revit.Engine.DimensionableBIMProElements
{
    class DimensionableBPE_Hanger_FabPart_Revit: IDimensionableBIMProElement_Hanger, IDimensionableBIMProElement_Revit
    {
        #region Constructors

        internal DimensionableBPE_Hanger_FabPart_Revit(BIMProElement_Revit bimProElement) : base(bimProElement)
        {
            // Cast with as, so Hanger is null when the element is not a FabricationPart.
            Hanger = BIMProElement.Element as FabricationPart;
        }

        #endregion

        #region Properties
        internal new BIMProElement_Revit BIMProElement
        {
            get => base.BIMProElement as BIMProElement_Revit;
            set => base.BIMProElement = value;
        }

        public bool AddReferencePointsIfNeeded { get; }

        public FabricationPart Hanger { get; set; }

        public Dictionary<String, FamilyInstance> ExistingReferencePoints { get; } = new Dictionary<string, FamilyInstance>();

        #endregion

        #region Public Virtual Methods

        public override List<IDimensionableReference> GetDimensionReferences()
        {
            var dimensionableReferences = new List<IDimensionableReference>();

            // Primary is the first connector flagged primary, and secondary is the first one not
            // flagged. When no connector is flagged, primary falls back to the first sorted
            // connector, which can then be the same object as secondary.
            var primary = SortedConnectors.FirstOrDefault(p => p.IsPrimary);
            var secondary = SortedConnectors.FirstOrDefault(p => !p.IsPrimary);
            if (primary == null)
            {
                primary = SortedConnectors.FirstOrDefault();
            }

            // The line reference takes its diameter, width and height from these locals, which
            // this method leaves at zero.
            double diameter = 0;
            double width = 0;
            double height = 0;
            XYZ coord = null;
            // Geometry is read once and then filtered twice below, once for points and once for
            // lines.
            var geometries = GeometryUtils_4_4_2_2.GetGeometryObjects(Hanger);

            DimensionableReference_Revit primaryReference = null;
            if (primary != null )
            {
                var closestPoint = GeometryUtils_4_4_2_2.GetPointByCoord(geometries.OfType<Autodesk.Revit.DB.Point>(), primary.VectorCoordinate.AsXYZ());
                primaryReference = new DimensionableReference_Revit(BIMProElement)
                {
                    DimensionableBPE_Builder = nameof(DimensionableBPE_Hanger_FabPart_Revit)
                };

                primaryReference.GeometryObjectType = Dimensions.Common.Constants.GeometryObjectTypes.Point;
                // The primary coordinate is also kept in coord for the line reference. If there is
                // no primary connector, coord stays null.
                primaryReference.Coord = coord = primary.VectorCoordinate.AsXYZ();
                
                IDimensionableBIMProElement.parseShapeFromConnectorShape(primaryReference, primary);
                SetReferenceWidthHeightOrDiameterByShape(primaryReference, primary);

                dimensionableReferences.Add(primaryReference);
            }

            if (secondary != null)
            {
                // The secondary connector only picks which line to use. No reference is created
                // when no line ends at its coordinate.
                var line = GeometryUtils_4_4_2_2.GetLineByEndCoord(geometries.OfType<Autodesk.Revit.DB.Line>(), secondary.VectorCoordinate.AsXYZ(), false);
                if (line != null)
                {
                    var secondaryReference = new DimensionableReference_Revit(BIMProElement)
                    {
                        DimensionableBPE_Builder = nameof(DimensionableBPE_Hanger_FabPart_Revit)
                    };
                    secondaryReference.GeometryObjectType = Dimensions.Common.Constants.GeometryObjectTypes.Line;
                    secondaryReference.GeometryDirection = line.Direction;
                    secondaryReference.GeometryOrigin = line.Origin;
                    secondaryReference.Coord = coord;
                    // Shape follows the point reference, or is Invalid when no point reference was
                    // made.
                    secondaryReference.Shape = primaryReference?.Shape ?? ConnectorProfileType.Invalid;
                    secondaryReference.Diameter = diameter;
                    secondaryReference.Width = width;
                    secondaryReference.Height = height;
                    dimensionableReferences.Add(secondaryReference);
                }
            }
            
            return dimensionableReferences;
        }

        #endregion  

    }
}
