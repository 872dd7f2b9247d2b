/*
 * Holds one point on a Revit element that a dimension can attach to: its coordinate, its geometry,
 * its connector size and its Revit reference. Equals and hashing use a Guid made per instance.
 * IsEquivalentTo and PairsAreEquivalent compare location, element, geometry kind and size instead.
 * AddFamilyReferencePoints places a reference-point family instance at each coordinate that lacks
 * one, tags it with owner and connector ids, and adds it to the owning assembly.
 * UpdateGenericReference then turns such a point into the dimension reference.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Families;
using ObroLix.HELPERS.Extensions;
using BradeLia.Common.Enumerations;
using BradeLia.Common.Interfaces;
using BradeLia.Revit.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace Dimensions_Revit
{
    internal class DimensionableReference_4_4_2_2 : IDimensionableReference
    {
        public string GeometryObjectType
        {
            get; set;
        }
        /// <summary>
        /// The interface view keeps its own Vector3 coordinate, element and shape, stored apart
        /// from the public XYZ Coord, Element and Shape below. Setting one does not change the
        /// other.
        /// </summary>
        System.Numerics.Vector3 IDimensionableReference.Coord
        {
            get; set;
        }
        object IDimensionableReference.Element { get; set; }
        BradeLia.Common.Enumerations.ConnectorShape IDimensionableReference.Shape
        {
            get; set;
        }
        public bool IsEquivalentTo(IDimensionableReference other)
        {
            throw new NotImplementedException();
        }

        public Guid Id
        {
            get; private set;
        }
        public Autodesk.Revit.DB.Reference Reference { get; set; }
        public GeometryObject GeometryObject { get; set; }
        public XYZ Coord { get; set; }
        public BIMProElement_Revit Element { get; set; }
        public FamilyInstance ReferencePoint { get; set; }
        public ConnectorProfileType Shape { get; set; }
        public Connector PrimaryConnector { get; set; }
        public double Diameter { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        /// <summary>
        /// Starts as an empty list, so callers can add lines without a null check.
        /// </summary>
        public List<Line> ReferenceLines { get; set; } = new List<Line>();
        public string DimensionableBPE_Builder { get; set; }

        public DimensionableReference_4_4_2_2()
        {
            Id = Guid.NewGuid();
        }
        /// <summary>
        /// Copies the geometry and size fields into a new object with its own Guid, so the clone is
        /// never Equals to the source though IsEquivalentTo can still match it. The clone shares
        /// the same Reference, Element and GeometryObject instances. ReferencePoint,
        /// PrimaryConnector, ReferenceLines, GeometryObjectType, DimensionableBPE_Builder and the
        /// interface values are not carried over.
        /// </summary>
        public DimensionableReference_4_4_2_2 Clone()
        {
            return new DimensionableReference_4_4_2_2
            {
                Reference = this.Reference,
                Element = this.Element,
                GeometryObject = this.GeometryObject,
                Coord = this.Coord,
                Shape = this.Shape,
                Width = this.Width,
                Height = this.Height,
                Diameter = this.Diameter
            };
        }
        /// <summary>
        /// Returns the candidate farthest from this Coord, or null for an empty sequence. The
        /// strict comparison keeps the first of equal candidates: distances 3, 5, 5 pick the
        /// second.
        /// </summary>
        public DimensionableReference_4_4_2_2 GetFurthest(IEnumerable<DimensionableReference_4_4_2_2> others)
        {
            DimensionableReference_4_4_2_2 _longestPoint = null;
            foreach (var other in others)
            {
                if (_longestPoint == null)
                {
                    _longestPoint = other;
                }
                else
                {
                    if (Coord.DistanceTo(other.Coord) > Coord.DistanceTo(_longestPoint.Coord))
                    {
                        _longestPoint = other;
                    }
                }
            }
            return _longestPoint;
        }

        /// <summary>
        /// Returns the candidate nearest this Coord, or null when empty. Because the test is &lt;=,
        /// the last of equal candidates wins: distances 4, 2, 2 pick the third.
        /// </summary>
        public DimensionableReference_4_4_2_2 GetClosest(IEnumerable<DimensionableReference_4_4_2_2> others)
        {
            DimensionableReference_4_4_2_2 _longestPoint = null;
            foreach (var other in others)
            {
                if (_longestPoint == null)
                {
                    _longestPoint = other;
                }
                else
                {
                    if (Coord.DistanceTo(other.Coord) <= Coord.DistanceTo(_longestPoint.Coord))
                    {
                        _longestPoint = other;
                    }
                }
            }
            return _longestPoint;
        }

        /// <summary>
        /// The checks run in order, so an element that is both a flange and multi-direction gets C.
        /// A straight element gives C only when this reference's geometry is a Line; otherwise it
        /// falls through to E.
        /// </summary>
        public string GetText()
        {
            string type = string.Empty; //This will used to determine whether the dimension will use Outer (E), Inner (C) or Flange Face (F) dimensioning. 
            if (Element.IsMultiDirection || Element.IsOLetOrTap || Element.IsHanger)
            {
                type = "C";
            }
            else if (Element.IsFlange)
            {
                type = "F";
            }
            else if (Element.IsStraight && this.GeometryObject is Autodesk.Revit.DB.Line)
            {
                type = "C";
            }
            else
            {
                type = "E";
            }
            return type;
        }
        /// <summary>
        /// The branch is chosen by the other reference's shape alone. A round other compares
        /// diameters; any other shape compares width and height. Location uses XYZ.IsAlmostEqualTo
        /// with its default tolerance. The element must have the same form type and Revit id, and
        /// the geometry must be the same runtime type, where two null geometries count as the same.
        /// </summary>
        public bool IsEquivalentTo(DimensionableReference_4_4_2_2 other)
        {
            if (other.Shape == ConnectorProfileType.Round)
            {
                bool _sameLocation = this.Coord.IsAlmostEqualTo(other.Coord);
                bool _sameElement = this.Element.FormType.Equals(other.Element.FormType) && this.Element.Element.Id.Equals(other.Element.Element.Id);
                bool _sameType = this.GeometryObject?.GetType() == other.GeometryObject?.GetType();
                bool _sameSize = Math.Abs(Diameter - other.Diameter) <= 1.0E-9;
                return _sameLocation && _sameElement && _sameType && _sameSize;
            }
            else
            {
                bool _sameLocation = this.Coord.IsAlmostEqualTo(other.Coord);
                bool _sameElement = this.Element.FormType.Equals(other.Element.FormType) && this.Element.Element.Id.Equals(other.Element.Element.Id);
                bool _sameType = this.GeometryObject?.GetType() == other.GeometryObject?.GetType();
                // Sizes match within 1e-9, either as they are or with width and height swapped, so
                // a 2 by 4 connector matches a 4 by 2 one.
                bool _sameSize = Math.Abs(Width - other.Width) <= 1.0E-9 && Math.Abs(Height - other.Height) <= 1.0E-9 ||
                    Math.Abs(Width - other.Height) <= 1.0E-9 && Math.Abs(Height - other.Width) <= 1.0E-9;
                return _sameLocation && _sameElement && _sameType && _sameSize;
            }
        }
        /// <summary>
        /// Only the two end references are compared. Item3, the element, plays no part.
        /// </summary>
        internal static bool PairsAreEquivalent(Tuple<DimensionableReference_4_4_2_2, DimensionableReference_4_4_2_2, BIMProElement_Revit> first, Tuple<DimensionableReference_4_4_2_2, DimensionableReference_4_4_2_2, BIMProElement_Revit> second)
        {
            //Use OR because the Start / End of the pairs may be switched.
            bool _result = first.Item1.IsEquivalentTo(second.Item1) && first.Item2.IsEquivalentTo(second.Item2);
            if (_result == false)
            {
                // After the straight match fails, both crossed ends must match for the pairs to be
                // equivalent.
                _result = first.Item1.IsEquivalentTo(second.Item2) && first.Item2.IsEquivalentTo(second.Item1);
            }
            return _result;
        }
        public void UpdateGenericReference()
        {
            //intial check to see if there is a reference to a point and a unique point.
            if (this.ReferencePoint == null || ReferencePoint.Category.Id.GetValue_Integer() != -2000151 || this.Coord == null || Coord.IsAlmostEqualTo(XYZ.Zero))
            {
                return;
            }
            // The helper gives a line for the reference point. The reference to that line's first
            // end is made a long reference against the point instance and replaces Reference.
            Line _longLine = GeometryUtils_4_4_2_2.GetReferencePointLine(ReferencePoint);
            this.Reference = _longLine.GetEndPointReference(0).ConvertToLongReference(ReferencePoint);
        }

        /// <summary>
        /// Identity is the Guid alone, so two references at the same place on the same element are
        /// still unequal here. IsEquivalentTo is the geometric comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is DimensionableReference_4_4_2_2 dim)
            {
                return this.Id.Equals(dim.Id);
            }
            return false;
        }

        /// <summary>
        /// Built from Id alone, matching Equals, so the hash stays stable while the other
        /// properties change.
        /// </summary>
        public override int GetHashCode()
        {
            return 2108858624 + Id.GetHashCode();
        }

        /// <summary>
        /// Element must already be set, since the new reference is made long against
        /// Element.Element.
        /// </summary>
        public void UpdateDimensionableReference(Reference reference, GeometryObject geometryObject)
        {
            this.Reference = reference.ConvertToLongReference(Element.Element);
            this.GeometryObject = geometryObject;
        }

        /// <summary>
        /// Activating the symbol and creating instances change the document, so this needs an open
        /// Revit transaction.
        /// </summary>
        internal static void AddFamilyReferencePoints(Document doc, IEnumerable<BIMProElement_Revit> bimproElements)
        {
            //First ensure that the reference point family is active.
            FamilySymbol _referencePointSymbol = FamilyUtils.GetFamilySymbol(doc, "FabPro_ReferencePoint.rfa", "FabPro_ReferencePoint");
            if (_referencePointSymbol != null)
            {
                // The symbol must be active before instances are created from it. If the family is
                // not loaded the symbol is null and no points are created.
                if (!_referencePointSymbol.IsActive)
                {
                    _referencePointSymbol.Activate();
                }
            }
            else
            {
                return;
            }

            //then get any assembly Id with Member Ids so I can ensure that the new instance gets added to the assembly to avoid a SubElements dialog.
            Dictionary<ElementId, List<ElementId>> _assemblyInstancesWithMemberElementIds = new Dictionary<ElementId, List<ElementId>>();

            // Fabrication parts are skipped. For every other element, connectors are collected
            // once so each new point can find the connector it sits on.
            foreach (BIMProElement_Revit _element in bimproElements)
            {
                if (_element.RevitElementType != RevitElementType.FabricationPart)
                {
                    List<Connector> _connectors = _element.ConnectorDatas.OfType<BradeLia.Revit.ElementDistillation.ConnectorData_Revit>().Select(x => x.Connector).ToList();
                    foreach (DimensionableReference_4_4_2_2 _dimensionableReference in _element.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>())
                    {
                        if (_dimensionableReference.Coord != null)
                        {
                            if (_dimensionableReference.ReferencePoint == null || _dimensionableReference.Reference == null) //don't create new instances of points already added.
                            {
                                //Create a reference point on the element and reference the element.
                                FamilyInstance _referencePointFamilyInstance = GeometryUtils_4_4_2_2.CreateReferencePoint(_referencePointSymbol, _dimensionableReference.Coord);
                                _dimensionableReference.ReferencePoint = _referencePointFamilyInstance;
                                // Writes the owning element's integer id onto the point, in both
                                // numeric and text form.
                                ObroLix.HELPERS.Parameters.ParameterHelpers.SetParameterValue
                                        (
                                            BradeLia.Revit.ElementDistillation.ParameterExtensions.GetPotentiallyDepricatedFamilyParameter(BradeLia.Data.KeyDefs.BIMPro.FpOwnerId, _dimensionableReference.ReferencePoint),
                                            _dimensionableReference.Element.Element.Id.GetValue_Integer(),
                                            _dimensionableReference.Element.Element.Id.GetValue_Integer().ToString(),
                                            true
                                        );
                                // A connector whose origin is at the point's coordinate supplies
                                // its id. With no such connector, 0 is written.
                                var _branchConnector = _connectors.FirstOrDefault(p => p.Origin.IsAlmostEqualTo(_dimensionableReference.Coord));
                                int _branchConnectorRevitId = 0;
                                if (_branchConnector != null)
                                {
                                    _branchConnectorRevitId = _branchConnector.Id;
                                }
                                ObroLix.HELPERS.Parameters.ParameterHelpers.SetParameterValue
                                        (
                                            _dimensionableReference.ReferencePoint.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpPointId.GUID),
                                            _branchConnectorRevitId,
                                            _branchConnectorRevitId.ToString(),
                                            true
                                        );
                                // New points on elements inside an assembly are grouped per
                                // assembly, so each assembly is updated once after the loop.
                                ElementId _assemblyInstanceId = _dimensionableReference.Element.Element.AssemblyInstanceId;
                                if (_assemblyInstanceId != ElementId.InvalidElementId)
                                {
                                    if (_assemblyInstancesWithMemberElementIds.ContainsKey(_assemblyInstanceId))
                                    {
                                        _assemblyInstancesWithMemberElementIds[_assemblyInstanceId].Add(_referencePointFamilyInstance.Id);
                                    }
                                    else
                                    {
                                        _assemblyInstancesWithMemberElementIds.Add(_assemblyInstanceId, new List<ElementId>() { _referencePointFamilyInstance.Id });
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Membership is added only after all points exist, with one AddMemberIds call per
            // assembly. Ids that do not resolve to an AssemblyInstance are skipped.
            foreach (var _item in _assemblyInstancesWithMemberElementIds)
            {
                if (doc.GetElement(_item.Key) is AssemblyInstance _assemblyInstance)
                {
                    _assemblyInstance.AddMemberIds(_item.Value);
                }
            }
        }
    }
}
