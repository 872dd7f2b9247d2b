/*
 * A Revit-typed view of a dimensionable reference. Its properties convert between Revit XYZ values
 * and the numeric vectors held by the base, and it adds a placed reference point instance and
 * lines. AddFamilyReferencePoints places a reference point instance at the coordinate of each
 * reference on non-fabrication elements that has none yet, tags it with its owner's id and
 * matching connector id, and adds it to the owner's assembly. UpdateGenericReference reads line
 * geometry back from such a point so that dimensioning can find it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Autodesk.Revit.DB;
using Dimensions;
using Dimensions.Common.Constants;

using BradeLia.Data;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using BradeLia.Common.Enumerations;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Common.Interfaces;
using BradeLia.Traversal;

using ObroLix.HELPERS;
using ObroLix.HELPERS.Families;
using ObroLix.HELPERS.Parameters;
using ObroLix.HELPERS.Creation;

using Elements;
using static Autodesk.Revit.DB.SpecTypeId;
using System;

namespace Dimensions_Revit
{
    internal class DimensionableReference_Revit : DimensionableReference
    {
        /// <summary>
        /// Shape is exposed as a different enum and the cast converts only the underlying value, so
        /// the two enums must keep matching numeric values.
        /// </summary>
        public new ConnectorProfileType Shape
        {
            get => (ConnectorProfileType)base.Shape;
            set => base.Shape = (ConnectorShape)value;
        }

        public new BIMProElement_Revit Element
        {
            get => base.Element as BIMProElement_Revit;
            set => base.Element = value;
        }
        /// <summary>
        /// Absolute except for special cases i.e. dimensionDirection for
        /// RevitConnectorType.Curve
        /// </summary>
        public new XYZ Coord
        {
            get => base.Coord.AsXYZ();      // By convention convert to real coordinates.
            set => base.Coord = value.AsVector3();
        }

        public XYZ GeometryDirection
        {
            // An unset direction or origin reads as a zero vector rather than null, so callers
            // cannot tell an unset value from a real zero.
            get => base.GeometryDirection != null ? base.GeometryDirection.Value.AsXYZ() : Vector3.Zero.AsXYZ();
            set => base.GeometryDirection = value.AsVector3();
        }

        public XYZ GeometryOrigin
        {
            get => base.GeometryOrigin != null ? base.GeometryOrigin.Value.AsXYZ() : Vector3.Zero.AsXYZ();
            set => base.GeometryOrigin = value.AsVector3();
        }
        public FamilyInstance ReferencePoint { get; set; }
        public List<Line> ReferenceLines { get; set; } = new List<Line>();

        internal DimensionableReference_Revit(BIMProElement_Revit bimproElement)
            : base(bimproElement)
        {
        }

        /// <summary>
        /// Copies geometry, coordinate and size values but not ReferencePoint or ReferenceLines, so
        /// the copy starts with no placed point and an empty line list.
        /// </summary>
        public DimensionableReference_Revit Clone()
        {
            return new DimensionableReference_Revit(Element)
            {
                GeometryObjectType = GeometryObjectType,
                GeometryOrigin = GeometryOrigin,
                GeometryDirection = GeometryDirection,
                Coord = Coord,
                Shape = Shape,
                Width = Width,
                Height = Height,
                Diameter = Diameter
            };
        }

        internal static void AddFamilyReferencePoints(Document doc, IEnumerable<BIMProElement_Revit> bimproElements
        )
        {
            // The symbol must be active before instances of it can be placed. If the family is not
            // loaded the symbol is null and no points are created.
            var familySymbol = FamilyUtils.GetFamilySymbol(doc, "FabPro_ReferencePoint.rfa", "FabPro_ReferencePoint");
            if (familySymbol == null)
            {
                return;
            }
            if (!familySymbol.IsActive)
            {
                familySymbol.Activate();
            }

            // Points are grouped per assembly, so each assembly gets one AddMemberIds call after
            // all points are placed, not one call per point.
            Dictionary<ElementId, List<ElementId>> assembledReferences = new Dictionary<ElementId, List<ElementId>>();

            foreach (var bimproElement in bimproElements)
            {
                // Fabrication parts get no points; UpdateRefToClosestPlaneOrLine resolves them
                // from the part's own faces and lines.
                if (bimproElement.RevitElementType != RevitElementType.FabricationPart)
                {
                    List<Connector> allConnectors = bimproElement.ConnectorDatas.OfType<BradeLia.Revit.ElementDistillation.ConnectorData_Revit>().Select(p => p.Connector).ToList();

                    foreach (var _DimensionableReferenc in bimproElement.DimensionableReferences.OfType<DimensionableReference_Revit>())
                    {
                        // A reference that already has a point is skipped, so running this twice
                        // over the same references places no duplicates.
                        if (_DimensionableReferenc.Coord != null && _DimensionableReferenc.ReferencePoint == null)
                        {
                            FamilyInstance referencePoint = GeometryUtils_4_4_2_2.CreateReferencePoint(familySymbol, _DimensionableReferenc.Coord);
                            _DimensionableReferenc.ReferencePoint = referencePoint;
                            ParameterHelpers.SetParameterValue(
                                KeyDefs.BIMPro.FpOwnerId.GetPotentiallyDepricatedFamilyParameter(referencePoint),
                                _DimensionableReferenc.Element.Element.Id.GetValue_Integer(),
                                _DimensionableReferenc.Element.Element.Id.GetValue_Integer().ToString(), true);

                            // The connector id is found by matching the connector's origin to the
                            // coordinate. When no connector sits at the coordinate, 0 is stored.
                            int connId = allConnectors
                                .FirstOrDefault(p => p.Origin.IsAlmostEqualTo(_DimensionableReferenc.Coord))?.Id ?? 0;

                            ParameterHelpers.SetParameterValue(referencePoint.get_Parameter(KeyDefs.BIMPro.FpPointId.GUID), connId, connId.ToString(), true);

                            // add reference points to assembly of their owner
                            var assemblyId = _DimensionableReferenc.Element.Element.AssemblyInstanceId;
                            // Elements outside an assembly have InvalidElementId and add nothing
                            // here.
                            if (assemblyId != ElementId.InvalidElementId)
                            {
                                if (assembledReferences.ContainsKey(assemblyId))
                                {
                                    assembledReferences[assemblyId]
                                        .Add(referencePoint.Id);
                                }
                                else
                                {
                                    assembledReferences.Add(assemblyId,
                                        new List<ElementId> { referencePoint.Id });
                                }
                            }
                        }
                    }
                }
            }

            foreach (var kvp in assembledReferences)
            {
                AssemblyInstance thisAssembly = doc.GetElement(kvp.Key) as AssemblyInstance;
                // Ids that no longer resolve to an assembly are skipped.
                if (thisAssembly != null)
                {
                    thisAssembly.AddMemberIds(kvp.Value);
                }
            }
        }

        public void UpdateGenericReference()
        {
            // Returns unchanged unless there is a reference point of the expected category and a
            // non-zero coordinate. Otherwise the type becomes LineEnd0, and the origin and
            // direction come from the point's line.
            if (ReferencePoint == null || !(ReferencePoint.Category.Id.GetValue_Integer().Equals(-2000151)) || Coord == null || Coord.IsAlmostEqualTo(XYZ.Zero)) return;

            var lineToUpdateWith = GeometryUtils_4_4_2_2.GetReferencePointLine(ReferencePoint);
            GeometryObjectType = GeometryObjectTypes.LineEnd0;
            GeometryDirection = lineToUpdateWith.Direction;
            GeometryOrigin = lineToUpdateWith.Origin;
        }
    }
}
