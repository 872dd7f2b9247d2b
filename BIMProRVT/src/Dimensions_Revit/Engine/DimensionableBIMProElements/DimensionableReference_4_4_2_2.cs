/*
 * Builds dimension references (points or line ends, each with a connector profile shape and size)
 * for MEP elements, so that dimensioning code can anchor to them. The abstract base reads the
 * element's Revit connectors when it is constructed. Its BuildDimensionableReferences then asks
 * the subclass for references and links each one back to the element. Its helpers size a reference
 * from its connector profile, find or create reference-point family instances keyed by owner and
 * id, and enrol those points in the owner's assembly. Three builders for fabrication caps,
 * fittings and flanges each return at most one reference: a cap at its first connector, a fitting
 * at its center point or at a connector line end, and a flange on a face chosen from nearby
 * straight elements or from its mesh extent.
 */
using Autodesk.Revit.DB;
using Dimensions.Common;
using Dimensions.Common.Constants;
using ObroLix.HELPERS;
using BradeLia.Common.Interfaces;
using BradeLia.Data;
using BradeLia.Geometry;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections.Generic;
using System.Linq;
using ObroLix.HELPERS.Parameters;

namespace Dimensions_Revit.Engine.DimensionableBIMProElements
{
    /// <summary>
    /// Subclasses supply GetDimensionReferences; callers construct the object and then call
    /// BuildDimensionableReferences, since DimensionReferences stays null until that call.
    /// </summary>
    abstract class IDimensionableBIMProElement_4_4_2_2 
    {
        #region Reference List
        public abstract List<DimensionableReference_4_4_2_2> GetDimensionReferences();
        #endregion
        #region Constructor
        /// <summary>
        /// Captures the element's Revit connectors once, in the order ConnectorDatas lists them;
        /// OfType drops any connector data that is not ConnectorData_Revit. A null
        /// existingReferencePoints means lookups in GetReferencePoint find nothing.
        /// </summary>
        internal IDimensionableBIMProElement_4_4_2_2(BIMProElement_Revit bpElement, Dictionary<string, Autodesk.Revit.DB.FamilyInstance> existingReferencePoints = null, bool addReferencePointsIfNeeded = false)
        {
            BIMProElement = bpElement;
            SortedConnectors = BIMProElement.ConnectorDatas.OfType<ConnectorData_Revit>().Select(x => x.Connector).ToList();
            ExistingReferencePoints = existingReferencePoints;
            AddReferencePointsIfNeeded = addReferencePointsIfNeeded;
        }

        #endregion
        #region Properties
        public BIMProElement_Revit BIMProElement { get; set; }
        public List<DimensionableReference_4_4_2_2> DimensionReferences { get; set; }
        public List<Autodesk.Revit.DB.Connector> SortedConnectors { get; set; }

        /// <summary>
        /// Keys take the form ownerId|id, the format getExistingReferencePoint builds for its
        /// direct lookup.
        /// </summary>
        public Dictionary<string, Autodesk.Revit.DB.FamilyInstance> ExistingReferencePoints { get; }

        /// <summary>
        /// When false, GetReferencePoint returns null instead of placing a new family instance for
        /// a coordinate with no existing match.
        /// </summary>
        public bool AddReferencePointsIfNeeded { get; }


        #endregion

        public void BuildDimensionableReferences()
        {
            DimensionReferences = GetDimensionReferences();
            // Every returned reference is pointed at this element, overwriting any Element value
            // the subclass may have set.
            DimensionReferences.ForEach(dimRef => dimRef.Element = BIMProElement);
        }

        #region helper methods 

        /// <summary>
        /// A null reference is ignored, and Shape must already be set because it selects which
        /// sizes are filled. Round profiles get a Diameter of twice the connector radius (radius
        /// 0.25 gives 0.5). Rectangular and oval profiles get Width and Height, and any other
        /// profile leaves the sizes untouched.
        /// </summary>
        protected void SetReferenceWidthHeightOrDiameterByShape(DimensionableReference_4_4_2_2 reference, Autodesk.Revit.DB.Connector connector)
        {
            if (reference == null)
                return;

            switch (reference.Shape)
            {
                case Autodesk.Revit.DB.ConnectorProfileType.Round:
                    reference.Diameter = connector.Radius * 2; 
                    break;
                case Autodesk.Revit.DB.ConnectorProfileType.Rectangular:
                case Autodesk.Revit.DB.ConnectorProfileType.Oval:
                    reference.Width = connector.Width;
                    reference.Height = connector.Height;
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// The existing-point lookup runs first; creation is tried only when nothing matches and
        /// AddReferencePointsIfNeeded is true. Any point found or made is then offered to the
        /// owner's assembly, so a reused point can be enrolled here as well. Returns null when
        /// neither path yields a point.
        /// </summary>
        protected Autodesk.Revit.DB.FamilyInstance GetReferencePoint(Dictionary<string, Autodesk.Revit.DB.FamilyInstance> existingReferencePoints, BIMProElement_Revit ownerBPE, int id, Autodesk.Revit.DB.XYZ coord)
        {
            Autodesk.Revit.DB.FamilyInstance referencePoint =
                    getExistingReferencePoint(existingReferencePoints, ownerBPE, id, coord) ??
                    (AddReferencePointsIfNeeded ? createNewReferencePoint(ownerBPE, coord) : null);

            if (referencePoint != null)
                addReferencePointToAssembly(ownerBPE.Element, referencePoint);

            return referencePoint;
        }

        /// <summary>
        /// Places an instance of the reference-point family at coord and tags it with two
        /// parameters. One holds the owner's integer element id; the other holds the id of the
        /// owner connector whose origin lies at coord, or 0 when no connector does.
        /// </summary>
        private FamilyInstance createNewReferencePoint(BIMProElement_Revit ownerBPE, XYZ coord)
        {
            var document = ownerBPE.Element.Document;

            var owner = ownerBPE.Element; 
            var familySymbol =
                ObroLix.HELPERS.Families.FamilyUtils.GetFamilySymbol(BIMProElement.Element.Document, "FabPro_ReferencePoint.rfa", "FabPro_ReferencePoint");
            //if the family has not yet been activated, activate it
            if (familySymbol != null)
            {
                // Revit requires a family symbol to be active before instances of it can be
                // placed.
                if (!familySymbol.IsActive) familySymbol.Activate();
            }
            var referencePoint = GeometryUtils_4_4_2_2.CreateReferencePoint(familySymbol, coord);

            ObroLix.HELPERS.Parameters.ParameterHelpers.SetParameterValue(BradeLia.Data.KeyDefs.BIMPro.FpOwnerId.GetPotentiallyDepricatedFamilyParameter(referencePoint) , owner.Id.GetValue_Integer(), owner.Id.GetValue_Integer().ToString(), true);

            // Matching uses IsAlmostEqualTo, so a connector origin within Revit's tolerance of
            // coord counts; the first such connector wins.
            var conn = ownerBPE.ConnectorDatas.OfType<ConnectorData_Revit>().Select(p => p.Connector).ToList().Where(p => p.Origin.IsAlmostEqualTo(coord)).FirstOrDefault();

            int associateConnId = 0;
            if (conn != null) associateConnId = conn.Id;
            ObroLix.HELPERS.Parameters.ParameterHelpers.SetParameterValue(referencePoint.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpPointId.GUID) , associateConnId, associateConnId.ToString(), true);
            return referencePoint;
        }

        /// <summary>
        /// A direct hit uses the key ownerId|id, so owner 1234 with id 2 looks up "1234|2". Without
        /// that key, it falls back to the first stored point located at coord that is either
        /// outside any assembly or in the owner's assembly. A null dictionary returns null.
        /// </summary>
        private FamilyInstance getExistingReferencePoint(Dictionary<string, Autodesk.Revit.DB.FamilyInstance> existingReferencePoints, BIMProElement_Revit ownerBPE, int id, XYZ coord)
        {
            var owner = ownerBPE.Element;
            var ownerId = owner.Id;

            if (existingReferencePoints == null)
                return null;

            var lookupKey = ownerId + "|" + id.ToString();
            if (!existingReferencePoints.ContainsKey(lookupKey))
            {
                return existingReferencePoints.Values.FirstOrDefault(x =>
                    (x.AssemblyInstanceId == ElementId.InvalidElementId || x.AssemblyInstanceId == owner.AssemblyInstanceId) &&
                    (x.Location as LocationPoint)?.Point.IsAlmostEqualTo(coord) == true);
            }

            return existingReferencePoints[lookupKey];
        }

        /// <summary>
        /// Adds the point only when the owner belongs to an assembly and the point belongs to none,
        /// so this never moves a point from one assembly to another.
        /// </summary>
        private static void addReferencePointToAssembly(Autodesk.Revit.DB.Element owner, FamilyInstance referencePoint)
        {
            var doc = owner.Document;
            var ownerAssembly = doc.GetElement(owner.AssemblyInstanceId) as AssemblyInstance;

            // If the owner is not in an assembly, or the reference point already is in one, just return.
            if (ownerAssembly == null || doc.GetElement(referencePoint.AssemblyInstanceId) is AssemblyInstance)
                return;

            ownerAssembly.AddMemberIds(
                new List<ElementId> { referencePoint.Id });
        }

        /// <summary>
        /// Maps the cached Revit connectors back to ConnectorData objects from the pool. Each
        /// connector's owner is resolved through elementPool, and only those owners' connector data
        /// whose ownerId-connectorId pair matches a cached connector is kept. The result follows
        /// the owners' order, then each owner's own connector order.
        /// </summary>
        private protected List<ConnectorData> getSortedConnectorDatas(Creation.ObjectPool<ITraversable> elementPool)
        {
            List<ITraversable> owners =
                SortedConnectors.Select(p => p.Owner).Select(p => elementPool[p]).ToList();

            // Pairing the owner id with the connector id tells apart connectors that share an id
            // on different owners.
            HashSet<string> _sortedConnectorFullIds = new HashSet<string>(
                SortedConnectors.Select(p => (p.Owner.Id)?.ToString() + "-" + p.Id.ToString()));

            return owners.SelectMany(p => p.ConnectorDatas).
                Where(p => _sortedConnectorFullIds.Contains(p.Owner.Id + "-" + p.Id.ToString())).ToList();
        }
        #endregion
    }
    /// <summary>
    /// Builds one point reference at the cap's first connector, or returns an empty list when the
    /// part has no connectors.
    /// </summary>
    class DimensionableBPE_Cap_FabPart_Revit : Dimensions.Engine.DimensionableBIMProElements.IDimensionableBIMProElement_Cap, IDimensionableBIMProElement_Revit
    {
        #region Constructor
        /// <summary>
        /// The element is cast with as, so Cap is null when the element is not a FabricationPart.
        /// </summary>
        internal DimensionableBPE_Cap_FabPart_Revit(BIMProElement_Revit bpElement) : base(bpElement)
        {
            Cap = BIMProElement.Element as Autodesk.Revit.DB.FabricationPart;
        }
        #endregion
        #region Helper
        public Autodesk.Revit.DB.FabricationPart Cap { get; set; }
        internal new BIMProElement_Revit BIMProElement { get => base.BIMProElement as BIMProElement_Revit; set => base.BIMProElement = value; }
        /// <summary>
        /// This property and ExistingReferencePoints below are get-only and are set nowhere in this
        /// class, so they stay false and an empty dictionary.
        /// </summary>
        public bool AddReferencePointsIfNeeded { get; }
        public Dictionary<string, FamilyInstance> ExistingReferencePoints { get; } =
            new Dictionary<string, FamilyInstance>();
        #endregion
        #region Dimensionable References

        public override List<BradeLia.Common.Interfaces.IDimensionableReference> GetDimensionReferences()
        {
            var returning = new List<BradeLia.Common.Interfaces.IDimensionableReference>();
            DimensionableReference_Revit reference = null;

            ConnectorData cap = SortedConnectors.FirstOrDefault();
            if (cap != null)
            {
                GeometryUtils_4_4_2_2.GetPointByCoord(Cap, cap.VectorCoordinate.AsXYZ());
                reference = new DimensionableReference_Revit(BIMProElement);

                reference.DimensionableBPE_Builder = "DimensionableBPE_Cap_FabPart_Revit";

                reference.GeometryObjectType = GeometryObjectTypes.Point;
                // The connector's vector coordinate, converted to a Revit XYZ, becomes the
                // reference location.
                reference.Coord = cap.VectorCoordinate.AsXYZ();
                // Shape is parsed before sizing because SetReferenceWidthHeightOrDiameterByShape
                // picks which sizes to fill from it.
                parseShapeFromConnectorShape(reference, cap);
                SetReferenceWidthHeightOrDiameterByShape(reference, cap);
            }

            if (reference != null)
                returning.Add(reference);

            return returning;
        }
        #endregion
    }

    /// <summary>
    /// Produces a single reference at the fitting's center, either as a point or as the matching
    /// end of a connector line.
    /// </summary>
    class DimensionableBPE_Fitting_FabPart_Revit : Dimensions.Engine.DimensionableBIMProElements.IDimensionableBIMProElement_Fitting, IDimensionableBIMProElement_Revit
    {
        #region Helpers
        internal new BIMProElement_Revit BIMProElement { get => base.BIMProElement as BIMProElement_Revit; set => base.BIMProElement = value; }
        public bool AddReferencePointsIfNeeded { get; }
        public Autodesk.Revit.DB.FabricationPart Fitting { get; set; }
        public Dictionary<string, FamilyInstance> ExistingReferencePoints { get; } =
            new Dictionary<string, FamilyInstance>();
        #endregion
        #region Constructor
        internal DimensionableBPE_Fitting_FabPart_Revit(BIMProElement_Revit bpElement) : base(bpElement)
        {
            Fitting = BIMProElement.Element as Autodesk.Revit.DB.FabricationPart;
        }
        #endregion
        #region Dimensional Reference
        public override List<BradeLia.Common.Interfaces.IDimensionableReference> GetDimensionReferences()
        {
            var returning = new List<BradeLia.Common.Interfaces.IDimensionableReference>();
            Autodesk.Revit.DB.Point referenceOnFitting = GeometryUtils_4_4_2_2.GetFittingCenter(Fitting);
            XYZ fittingCenter = GeometryUtils_4_4_2_2.CalculateFittingCenterCoordinate(Fitting);

            DimensionableReference_Revit reference = new DimensionableReference_Revit(BIMProElement);

            reference.DimensionableBPE_Builder = "DimensionableBPE_Fitting_FabPart_Revit";

            // The point from GetFittingCenter is used only when it lies at the computed center
            // within tolerance; otherwise the center is reached through connector lines.
            if (referenceOnFitting != null && referenceOnFitting.Coord.IsAlmostEqualTo(fittingCenter))
            {
                reference.Coord = referenceOnFitting.Coord;
                reference.GeometryObjectType = GeometryObjectTypes.Point;
            }
            else
            {
                //Lots of overkill here, but if this gets used a bunch of time it can easily be moved to a helper function.
                foreach (ConnectorData connector in SortedConnectors)
                {
                    // One line per connector, looked up on the fitting by its end at the connector
                    // coordinate.
                    Line cLine = GeometryUtils_4_4_2_2.GetLineByEndCoord(Fitting, connector.VectorCoordinate.AsXYZ(), false);
                    reference.ReferenceLines.Add(cLine);
                }
                // First needs at least one connector, and only the first line decides which end is
                // the center. If neither end matches, GeometryObjectType keeps the value it was
                // constructed with, but Coord is still set to the center.
                Line firstLine = reference.ReferenceLines.First();
                if (firstLine.GetEndPoint(0).IsAlmostEqualTo(fittingCenter))
                    reference.GeometryObjectType = GeometryObjectTypes.LineEnd0;
                else if (firstLine.GetEndPoint(1).IsAlmostEqualTo(fittingCenter))
                    reference.GeometryObjectType = GeometryObjectTypes.LineEnd1;

                reference.Coord = fittingCenter;
            }

            // Profile and sizes follow the first connector only.
            parseShapeFromConnectorShape(reference, SortedConnectors.FirstOrDefault());
            SetReferenceWidthHeightOrDiameterByShape(reference, SortedConnectors.FirstOrDefault());

            if (reference != null)
                returning.Add(reference);

            return returning;
        }
        #endregion
    }

    /// <summary>
    /// Chooses a direction from the flange's connectors and asks GetFlangeFacePoint for the face
    /// point along it, giving one point reference.
    /// </summary>
    class DimensionableBPE_Flange_FabPart_Revit : Dimensions.Engine.DimensionableBIMProElements.IDimensionableBIMProElement_Flange, IDimensionableBIMProElement_Revit
    {
        /// <summary>
        /// Resolves connector owners into traversable objects for getSortedConnectorDatas.
        /// </summary>
        private ObroLix.HELPERS.Creation.BIMProElementPool _elementPool;

        #region View Specific Points
        internal new BIMProElement_Revit BIMProElement { get => base.BIMProElement as BIMProElement_Revit; set => base.BIMProElement = value; }
        public bool AddReferencePointsIfNeeded { get; }
        public Autodesk.Revit.DB.FabricationPart Flange { get; set; }
        public Dictionary<string, FamilyInstance> ExistingReferencePoints { get; } =
            new Dictionary<string, FamilyInstance>();

        #endregion
        #region Constructor
        internal DimensionableBPE_Flange_FabPart_Revit(BIMProElement_Revit bpElement, ObroLix.HELPERS.Creation.BIMProElementPool elementPool) : base(bpElement)
        {
            _elementPool = elementPool;
            Flange = BIMProElement.Element as Autodesk.Revit.DB.FabricationPart;
        }
        #endregion

        #region Dimensional Reference

        public override List<IDimensionableReference> GetDimensionReferences()
        {
            List<IDimensionableReference> returning = new List<IDimensionableReference>();

            //Needs to be near the center of the pipe/duct... or else Dimensionings thinks the connector is trying to connect when the view is snapped... so likely cap connector on 2d dims.
            //So lets find the nearest pipe traversal --> which is connected --> find the connector that the pipe belongs to... find the face of the flange with the nearest normal <-- who won't the pipe still be connected to teh flange at the face? Check for that.
            //_____________________
            //          |
            //______    ^
            //      |   |

            //Find nearest pipe within 5 traversals-->            
            var nearestPipeSearchDepth = 5;
            ConnectorData connectorWithClosestPipe = null;
            var sortedConnectorDatas = getSortedConnectorDatas(_elementPool);
            // For each connector, walks up to five steps out and records the first straight
            // element. The search depth then shrinks to that index, so a later connector wins only
            // by reaching a straight element strictly sooner. If the first connector finds one at
            // index 3 and the second at index 1, the second wins; if the second finds one only at
            // 3, its loop breaks at 3 and the first is kept.
            foreach (var connector in sortedConnectorDatas)
            {
                var traversal = BradeLia.Traversal.Traversal.TraverseToDepth(connector, 5);
                var traversalIdList = traversal.Select(p => p.Id).ToList();
                foreach (var obj in traversal)
                {
                    if (traversal.IndexOf(obj) >= nearestPipeSearchDepth)
                        break;

                    if ((obj as BIMProElement_Revit).IsStraight)
                    {
                        nearestPipeSearchDepth = traversalIdList.IndexOf(obj.Id);
                        connectorWithClosestPipe = connector;
                        break;
                    }
                }
            }
            var normal = new Nullable<System.Numerics.Vector3>();

            //identify plane matching connector id...
            if (connectorWithClosestPipe != null)
            {
                // The direction comes from the connector that does not lead to the straight
                // element: the first connector whose id differs supplies its VectorCoordinate.
                var connectorNormalToUse = sortedConnectorDatas.FirstOrDefault(p => p.Id != connectorWithClosestPipe.Id)
                    ?? null;
                if (connectorNormalToUse != null)
                    normal = connectorNormalToUse.VectorCoordinate;
            }
            //if not quite so.
            if (!normal.HasValue)
            {
                // Fallback when no straight element was found nearby: collects every vertex of the
                // flange's meshes.
                var vertexList = GeometryUtils_4_4_2_2.GetMeshes(Flange).ToList().SelectMany(p => p.Vertices).ToList();

                var meshDistance = new Dictionary<int, double>();
                // For each connector, records the largest distance from its coordinate to any mesh
                // vertex, which measures how far the flange geometry extends away from it.
                foreach (var connector in sortedConnectorDatas)
                {
                    if (!meshDistance.ContainsKey(connector.Id))
                        meshDistance.Add(connector.Id, 0);

                    foreach (var vertex in vertexList)
                    {
                        var distance =
                            BradeLia.Maths.Vectors.ScalarFunctions.DistanceTo(connector.VectorCoordinate, vertex.AsVector3());
                        if (distance > meshDistance[connector.Id])
                            meshDistance[connector.Id] = distance;
                    }
                }
                // Only the first and last entries are compared, within 1e-9; for a two-connector
                // flange that compares both. First requires at least one connector.
                var pipeCount = meshDistance.First().Value;
                var areAllEqual = Math.Abs(pipeCount - meshDistance.Last().Value) <= 1e-9 ? true : false;

                if (areAllEqual == false)
                {
                    // When the two values differ, the connector with the greatest extent is
                    // chosen: extents 0.4 and 0.1 select the first one. Equal extents leave the
                    // normal unset.
                    var _closestConnId = meshDistance.OrderByDescending(p => p.Value).Select(p => p.Key).FirstOrDefault();

                    var connectorNormalToUse = sortedConnectorDatas.FirstOrDefault(p => p.Id == _closestConnId);
                    normal = connectorNormalToUse.VectorCoordinate;
                }
            }
            // Final fallback is the first connector's vector, which is still null when there are
            // no connectors.
            if (!normal.HasValue)
                normal = sortedConnectorDatas.FirstOrDefault()?.VectorCoordinate;

            // A missing normal is replaced by the zero vector.
            Autodesk.Revit.DB.Point referenceOnFitting =
                GeometryUtils_4_4_2_2.GetFlangeFacePoint(Flange, normal?.AsXYZ() ?? System.Numerics.Vector3.Zero.AsXYZ());

            DimensionableReference_Revit reference = new DimensionableReference_Revit(BIMProElement);
            reference.DimensionableBPE_Builder = "DimensionableBPE_Flange_FabPart_Revit";

            reference.Coord = referenceOnFitting.Coord;
            reference.GeometryObjectType = GeometryObjectTypes.Point;
            var sortedCon = sortedConnectorDatas.FirstOrDefault();
            if (sortedCon != null)
            {
                ConnectorProfileType connectorProfileType;
                // ConnectorData stores Shape as a string; a value that does not parse leaves the
                // reference's Shape as it was.
                if (Enum.TryParse(sortedCon.Shape, out connectorProfileType))
                    reference.Shape = connectorProfileType;

                SetReferenceWidthHeightOrDiameterByShape(reference, sortedCon);
            }

            if (reference != null)
                returning.Add(reference);

            return returning;
        }
        #endregion
    }
}
