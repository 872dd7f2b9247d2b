/*
 * Collects the members of a spool, keeps running summaries of them and measures their overall
 * extents, then can turn them into a Revit assembly and draw those extents as model curves. Add
 * and Remove keep the member set current. Add folds each new member into the summary sets and
 * weight. Remove rebuilds them through the Get methods. Connector points gathered into Coordinates
 * feed calculateExtents, which uses the merged bounding box while no length reference line exists
 * and otherwise measures along a frame built on that line. Build and Draw change the document, so
 * Revit requires an open transaction around them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

using ObroLix.HELPERS;
using ObroLix.ProjectManagement;

using BradeLia;
using BradeLia.Common.Enumerations;
using BradeLia.Controllers;
using BradeLia.Data;
using BradeLia.Maths.Vectors;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Traversal;
using static BradeLia.Revit.Traversal.Selections;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;

using ZalraVel;
using ZalraVel.Data;
using ZalraVel.Utilities;

using System.Windows;
using System.Numerics;
using System.Windows.Media.Media3D;
using System.IO;
using ObroLix.Hangers;
using BradeLia.Revit;
using BradeLia.Common;
using Plane = Autodesk.Revit.DB.Plane;

namespace ObroLix.Spools
{
    /// <summary>
    /// Accumulates spool members one at a time. The extents and the reference lines kept by this
    /// builder always describe the current member set, because they are recomputed on every Add and
    /// Remove.
    /// </summary>
    internal class SpoolAssemblyBuilder
    {
        /// <summary>
        /// Member set; Contains checks here make Add and Remove reject duplicates and unknown
        /// members.
        /// </summary>
        private HashSet<ITraversable> _bimproElements;
        private Document _doc;

        /// <summary>
        /// Created from the document in the constructor; no method of this class reads it.
        /// </summary>
        private UnitFormatter _unitFormatter;

        /// <summary>
        /// Reference lines whose endpoints span the measured extents; Draw reprojects them through
        /// the members' bounding-box center before drawing.
        /// </summary>
        private Line _heightLine;
        private Line _lengthLine;
        private Line _widthLine;

        /// <summary>
        /// Returns 0 instead of throwing if the member set is null.
        /// </summary>
        public int Count
        {
            get
            {
                if (_bimproElements == null)
                    return 0;

                return _bimproElements.Count;
            }
        }
        /// <summary>
        /// Returns a new list on each call, so changing it does not change the builder's members.
        /// </summary>
        internal List<ITraversable> Members
        {
            get
            {
                return _bimproElements.ToList();
            }
        }

        /// <summary>
        /// Extents along the builder's own frame rather than world axes; Length is always the
        /// largest of the three and Height the smallest, because each calculation sorts the three
        /// distances before assigning them.
        /// </summary>
        internal double Height { get; private set; }
        internal double Length { get; private set; }
        internal double Width { get; private set; }

        /// <summary>
        /// Add extends these sets incrementally; Remove replaces them with fresh sets rebuilt from
        /// the remaining members.
        /// </summary>
        internal HashSet<FormType> FormTypes { get; private set; }
        internal HashSet<string> MaterialNames { get; private set; }
        internal HashSet<string> ServiceNames { get; private set; }
        internal HashSet<string> Sizes { get; private set; }
        /// <summary>
        /// Each connector of a member adds its origin plus any height and width outer points found
        /// at it; these are the points the line-based extent calculation projects.
        /// </summary>
        internal List<Vector3> Coordinates { get; private set; }
        internal double Weight { get; private set; }

        /// <summary>
        /// Starts with empty sets so the add helpers can add to them without null checks.
        /// </summary>
        internal SpoolAssemblyBuilder(Document doc)
        {
            _doc = doc;
            _unitFormatter = new UnitFormatter(_doc);

            _bimproElements = new HashSet<ITraversable>();
            FormTypes = new HashSet<FormType>();
            MaterialNames = new HashSet<string>();
            ServiceNames = new HashSet<string>();
            Sizes = new HashSet<string>();
            Coordinates = new List<Vector3>();
        }

        /// <summary>
        /// Returns false and changes nothing for a member already present. Otherwise it updates the
        /// length reference, the coordinates and the extents before the summaries.
        /// </summary>
        internal bool Add(ITraversable bimproElement)
        {
            // HashSet.Add would also report a duplicate, but checking first keeps a duplicate from
            // being measured and summed a second time.
            if (_bimproElements.Contains(bimproElement)) { return false; }
            _bimproElements.Add(bimproElement);

            // Only straight members can supply the length reference line; fittings and other forms
            // contribute points but never orient the frame.
            if (Elements.FormTypes.IsStraight(bimproElement.FormType))
            {
                Line currentLine = null;
                // Pattern matching keeps currentLine null unless the element is a Revit element
                // placed by a line.
                if (bimproElement is ITraversable_Revit revitElement
                    && revitElement.Element.Location is LocationCurve locCurve
                    && locCurve.Curve is Line lcCurve
                )
                { currentLine = lcCurve; }

                // Only the longest straight run is kept as the length reference. A straight member
                // whose location is not a Line leaves currentLine null and is not used here.
                if (currentLine != null && (_lengthLine == null || _lengthLine.Length < currentLine.Length))
                { _lengthLine = currentLine; }
            }

            // Only members that are BIMProElement_Revit supply coordinates.
            if (bimproElement is BIMProElement_Revit revitMember) { addCoordinates(revitMember); }
            // Runs before the summaries so the extents match the member set even if a later helper
            // throws.
            calculateExtents(true);

            // Each cast yields null for members lacking that interface, and every helper returns
            // early on null, so such members just add nothing to that summary.
            addFormType(bimproElement);
            addMaterialName(bimproElement as IMaterialComputable);
            addServiceName(bimproElement as Elements.BIMProElement);
            addSize(bimproElement as ISizeComputable);
            addWeight(bimproElement as Elements.BIMProElement);

            return true;


        }
        /// <summary>
        /// The summary sets and weight are rebuilt from the remaining members, because the add
        /// helpers only accumulate and cannot subtract. Coordinates are rebuilt from the remaining
        /// members as well; _lengthLine is kept as the measuring frame.
        /// </summary>
        internal bool Remove(ITraversable bimproElement)
        {
            // Unknown members return false without touching any state.
            if (!_bimproElements.Contains(bimproElement)) { return false; }

            _bimproElements.Remove(bimproElement);

            // Cleared and refilled because coordinates are stored per point, not per member, so
            // one member's points cannot be removed on their own.
            Coordinates.Clear();
            foreach (var member in _bimproElements.OfType<BIMProElement_Revit>())
            { addCoordinates(member); }

            // With no points left the extent calculation has nothing to project, so the extents
            // are zeroed instead, which also makes Draw return no curves.
            if (Coordinates.Count > 0) { calculateExtents(true); }
            else { Length = 0; Width = 0; Height = 0; }

            FormTypes = new HashSet<FormType>(this.GetFormTypes());
            MaterialNames = new HashSet<string>(this.GetMaterials());
            ServiceNames = new HashSet<string>(this.GetServiceNames());
            Sizes = new HashSet<string>(this.GetSizes());
            Weight = this.GetWeight();


            return true;
        }

        /// <summary>
        /// Returns the distinct non-blank size parts of a single member, or an empty sequence when
        /// the set is empty or that member has no size interface.
        /// </summary>
        internal IEnumerable<string> GetLastMemberSizes()
        {
            string renveVikSeparator = "-";
            string pelmeVelSeparator = "x";

            List<string> toReturn = new List<string>();

            // Takes the member that the set enumerates last.
            var lastMember = _bimproElements.LastOrDefault();
            if (lastMember == null) { return toReturn; }

            // Ducts request their size parts with "x" as the separator and all other MEP types
            // with "-", matching addSize and GetSizes.
            if (lastMember is ISizeComputable sizeComp)
            {
                if (sizeComp.MepType == MepType.Duct)
                { toReturn = sizeComp.GetSizeParts(pelmeVelSeparator); }
                else
                { toReturn = sizeComp.GetSizeParts(renveVikSeparator); }
            }

            // Blank parts are dropped and repeats removed.
            return (from p in toReturn
                    where !string.IsNullOrWhiteSpace(p)
                    select p).Distinct();
        }
        internal IEnumerable<FormType> GetFormTypes()
        {
            return (from p in _bimproElements
                    select p.FormType).Distinct();
        }
        /// <summary>
        /// Members without a material interface are skipped, and blank material names are filtered
        /// out before Distinct.
        /// </summary>
        internal IEnumerable<string> GetMaterials()
        {
            return (from p in _bimproElements.OfType<IMaterialComputable>()
                    select p.GetMaterial()
                    into names
                    where !string.IsNullOrWhiteSpace(names)
                    select names).Distinct();
        }
        internal IEnumerable<string> GetServiceNames()
        {
            return (from p in _bimproElements.OfType<Elements.BIMProElement>()
                    select p.GetServiceName()
                    into names
                    where !string.IsNullOrWhiteSpace(names)
                    select names).Distinct();
        }
        /// <summary>
        /// Applies the same duct/other separator rule as addSize across every member, so Remove can
        /// rebuild Sizes to match what the incremental adds would have produced.
        /// </summary>
        internal IEnumerable<string> GetSizes()
        {
            string renveVikSeparator = "-";
            string pelmeVelSeparator = "x";

            List<string> toReturn = new List<string>();

            foreach (var item in _bimproElements)
            {
                List<string> current = new List<string>();

                if (item is ISizeComputable isc)
                {
                    if (isc.MepType == MepType.Duct)
                    { current = isc.GetSizeParts(pelmeVelSeparator); }
                    else
                    { current = isc.GetSizeParts(renveVikSeparator); }
                }

                toReturn.AddRange(current);
            }

            return (from p in toReturn
                    where !string.IsNullOrWhiteSpace(p)
                    select p).Distinct();
        }
        /// <summary>
        /// Recomputes the total from scratch; Add only ever increases Weight through addWeight.
        /// </summary>
        internal double GetWeight()
        {
            return (from p in _bimproElements.OfType<Elements.BIMProElement>()
                    select FabProObject.GetWeight(p).Value).Sum();
        }

        /// <summary>
        /// Returns null when no valid element ids remain or no naming category is found; otherwise
        /// it creates the AssemblyInstance in the document and wraps it with the Revit-backed
        /// members.
        /// </summary>
        internal SpoolAssembly Build()
        {
            // Lazy query enumerated twice below, once for the naming category and once for the
            // ids.
            var revitElements =
                from p in _bimproElements.OfType<ITraversable_Revit>()
                select p.Element;

            ElementId namingCategory = SpoolCreator.GetSpoolNamingCategory(revitElements);

            // Null and deleted elements are filtered out and ids deduplicated before being passed
            // to AssemblyInstance.Create.
            List<ElementId> assemblyElementIds = (
                    from p in revitElements
                    where p != null && p.IsValidObject
                    select p.Id

                ).Distinct().ToList();

            SpoolAssembly toReturn = null;
            // Both the id list and a valid naming category are required; if either is missing, no
            // assembly is created.
            if (assemblyElementIds != null && assemblyElementIds.Count > 0 && namingCategory != ElementId.InvalidElementId)
            {
                AssemblyInstance tempAssembly2 = AssemblyInstance.Create(_doc, assemblyElementIds, namingCategory);
                toReturn = new SpoolAssembly(_bimproElements.OfType<BIMProElement_Revit>().ToList(),tempAssembly2);
            }

            return toReturn;
        }

        private void addFormType(ITraversable bimproElement)
        {
            if (!FormTypes.Contains(bimproElement.FormType))
            { FormTypes.Add(bimproElement.FormType); }
        }
        /// <summary>
        /// Appends to Coordinates without clearing it, so callers that rebuild must clear first, as
        /// Remove does.
        /// </summary>
        private void addCoordinates(BIMProElement_Revit bimproElement)
        {
            var revitElement = bimproElement;
            List<Vector3> current = new List<Vector3>();

            // Connectors are fetched even without an origin or size.
            var connectors = BradeLia.Revit.ElementDistillation.Connectors.GetConnectorsSortedById(revitElement.Element, mustHaveOrigin: false, mustHaveSize: false);
            foreach (var connector in connectors)
            {
                List<XYZ> currentCorner = new List<XYZ>();
                currentCorner.Add(connector.Origin);

                // Outer points come back in world XYZ; null or empty results are skipped so a
                // connector always contributes at least its origin.
                var heightPoints = HangerHelpers.GetOuterPoints(new List<Element> { revitElement.Element }, connector.Origin, OuterPointsCalcOption.Height);
                if(heightPoints != null && heightPoints.Count > 0) { currentCorner.AddRange(heightPoints); }

                var widthPoints = HangerHelpers.GetOuterPoints(new List<Element> { revitElement.Element }, connector.Origin, OuterPointsCalcOption.Width);
                if (widthPoints != null && widthPoints.Count > 0) { currentCorner.AddRange(widthPoints); }

                // Converted to float Vector3 for the projection math in calculateExtentsByLines.
                current.AddRange(currentCorner.Select(p => p.AsVector3()));
            }

            Coordinates.AddRange(current);
        }
        private void addMaterialName(IMaterialComputable bimproElement)
        {
            if (bimproElement == null) { return; }

            string name = bimproElement.GetMaterial();

            if (!string.IsNullOrWhiteSpace(name) && !MaterialNames.Contains(name))
            { MaterialNames.Add(name); }
        }
        private void addServiceName(Elements.BIMProElement bimproElement)
        {
            if (bimproElement == null) { return; }

            string name = bimproElement.GetServiceName();

            if (!string.IsNullOrWhiteSpace(name) && !ServiceNames.Contains(name))
            { ServiceNames.Add(name); }
        }
        /// <summary>
        /// Adds each size part for the member, splitting ducts on "x" and everything else on "-".
        /// </summary>
        private void addSize(ISizeComputable bimproElement)
        {
            if (bimproElement == null) { return; }

            string renveVikSeparator = "-";
            string pelmeVelSeparator = "x";

            IEnumerable<string> current = null;
            // current is never left null past here, so the loop below does not need a null check.
            if (bimproElement.MepType == MepType.Duct)
            { current = bimproElement.GetSizeParts(pelmeVelSeparator); }
            else
            { current = bimproElement.GetSizeParts(renveVikSeparator); }

            foreach (var size in current)
            {
                if (!Sizes.Contains(size))
                { Sizes.Add(size); }
            }
        }
        /// <summary>
        /// Adds the member's weight to the running total that Remove later recalculates with
        /// GetWeight.
        /// </summary>
        private void addWeight(Elements.BIMProElement bimproElement)
        {
            if (bimproElement == null) { return; }

            Weight += FabProObject.GetWeight(bimproElement).Value;
        }

        /// <summary>
        /// The bounds path runs only while no length reference exists, and it sets _lengthLine
        /// itself, so every later call uses the line path.
        /// </summary>
        private void calculateExtents(bool resetCoordinates)
        {
            if (_lengthLine == null)
            {
                calculateExtentsByBounds();
                return;
            }

            // Members that are not BIMProElement_Revit add no points; with no points to measure,
            // the extents stay as they are.
            if (Coordinates.Count == 0) { return; }

            calculateExtentsByLines(resetCoordinates);
        }
        /// <summary>
        /// Measures the merged bounding box of the Revit members along the world X, Y and Z axes.
        /// Nothing changes when no member has bounds.
        /// </summary>
        private void calculateExtentsByBounds()
        {
            // MergeBBoxes combines the individual boxes into one box enclosing them all.
            BoundingBoxXYZ finalBbox = (from p in _bimproElements.OfType<BIMProElement_Revit>()
                             where p?.Bounds != null
                             select p.Bounds).MergeBBoxes();

            if (finalBbox != null)
            {
                var finalCenter = ObroLix.HELPERS.GeometryUtils_4_4_2_2.GetBBoxCenter(finalBbox);
                // Axis lines extend 10000 internal units each way from the center, so projecting
                // Min and Max onto them yields the box's extent along that axis.
                var basisX = Line.CreateBound(finalCenter.Add(XYZ.BasisX.Multiply(10000)), finalCenter.Add(XYZ.BasisX.Multiply(-10000)));
                // For example, a box from (0,0,0) to (10,2,1) gives an X line of length 10, Y of 2
                // and Z of 1.
                var lengthLine = Line.CreateBound(basisX.Project(finalBbox.Min).XYZPoint, basisX.Project(finalBbox.Max).XYZPoint);

                var basisY = Line.CreateBound(finalCenter.Add(XYZ.BasisY.Multiply(10000)), finalCenter.Add(XYZ.BasisY.Multiply(-10000)));
                var widthLine = Line.CreateBound(basisY.Project(finalBbox.Min).XYZPoint, basisY.Project(finalBbox.Max).XYZPoint);

                var basisZ = Line.CreateBound(finalCenter.Add(XYZ.BasisZ.Multiply(10000)), finalCenter.Add(XYZ.BasisZ.Multiply(-10000)));
                var heightLine = Line.CreateBound(basisZ.Project(finalBbox.Min).XYZPoint, basisZ.Project(finalBbox.Max).XYZPoint);

                double lengthLineLength = lengthLine.GetEndPoint(0).DistanceTo(lengthLine.GetEndPoint(1));
                double widthLineLength = widthLine.GetEndPoint(0).DistanceTo(widthLine.GetEndPoint(1));
                double heightLineLength = heightLine.GetEndPoint(0).DistanceTo(heightLine.GetEndPoint(1));

                // Sorting ascending lets the largest extent become Length whatever world axis it
                // lies on. In the example above, X gives Length 10, Y gives Width 2 and Z gives
                // Height 1.
                var measurements = (from p in new List<Tuple<double, XYZ, XYZ>>
                                    { new Tuple<double, XYZ, XYZ>(lengthLineLength, lengthLine.GetEndPoint(0), lengthLine.GetEndPoint(1)),
                                      new Tuple<double, XYZ, XYZ>(widthLineLength, widthLine.GetEndPoint(0), widthLine.GetEndPoint(1)),
                                      new Tuple<double, XYZ, XYZ>(heightLineLength, heightLine.GetEndPoint(0), heightLine.GetEndPoint(1))
                                    }
                                    orderby p.Item1
                                    select p).ToList();

                Length = measurements[2].Item1;
                _lengthLine = Line.CreateBound(measurements[2].Item2, measurements[2].Item3);

                Width = measurements[1].Item1;
                _widthLine = Line.CreateBound(measurements[1].Item2, measurements[1].Item3);

                Height = measurements[0].Item1;
                _heightLine = Line.CreateBound(measurements[0].Item2, measurements[0].Item3);
            }
        }
        /// <summary>
        /// Measures all coordinates along three mutually perpendicular axes anchored on the current
        /// length reference line. It then reassigns Length, Width and Height by size and rebuilds
        /// the three reference lines from the extreme projections.
        /// </summary>
        private void calculateExtentsByLines(bool resetCoordinates)
        {
            // The plane's normal is the length direction, so its XVec and YVec give two axes
            // perpendicular to the length and to each other.
            var lengthPlane = PlaneExtensions.CreateByNormalAndOrigin_Safe(_lengthLine.Direction, _lengthLine.Origin);

            // Each axis origin is set 10000 units back along its direction, so points within that
            // range project on the positive side and ordering them by distance from the origin
            // orders them along the axis.
            Line heightLine = Line.CreateUnbound(_lengthLine.Origin.Subtract(lengthPlane.XVec.Multiply(10000)), lengthPlane.XVec);
            Line widthLine = Line.CreateUnbound(_lengthLine.Origin.Subtract(lengthPlane.YVec.Multiply(10000)), lengthPlane.YVec);
            Line lengthLine = Line.CreateUnbound(_lengthLine.Origin.Subtract(_lengthLine.Direction.Multiply(10000)), _lengthLine.Direction);

            var coordinates = Coordinates;

            Vector3 _heightDirection = heightLine.Direction.AsVector3();
            Vector3 _widthDirection = widthLine.Direction.AsVector3();
            Vector3 _lengthDirection = lengthLine.Direction.AsVector3();

            Vector3 _heighLineOrigin = heightLine.Origin.AsVector3();
            Vector3 _widthLineOrigin = widthLine.Origin.AsVector3();
            Vector3 _lengthLineOrigin = lengthLine.Origin.AsVector3();

            // After that ordering, the first and last projections are the two extremes along the
            // axis, and their distance is the extent along it.
            Vector3[]
                heightProjections = (from p in coordinates select p.ProjectOnto(_heightDirection, _heighLineOrigin)).OrderBy(p => p.DistanceTo(_heighLineOrigin)).ToArray();
                Vector3 lineMinHeight = heightProjections[0];
                Vector3 lineMaxHeight = heightProjections[heightProjections.Count() - 1];
                float heightDistance = lineMinHeight.DistanceTo(lineMaxHeight);


            Vector3[]
                widthProjections = (from p in coordinates select p.ProjectOnto(_widthDirection, _widthLineOrigin)).OrderBy(p => p.DistanceTo(_widthLineOrigin)).ToArray();
                Vector3 lineMinWidth = widthProjections[0];
                Vector3 lineMaxWidth = widthProjections[widthProjections.Count() - 1];
                float widthDistance = lineMinWidth.DistanceTo(lineMaxWidth);

            Vector3[]
                lengthProjections = (from p in coordinates select p.ProjectOnto(_lengthDirection, _lengthLineOrigin)).OrderBy(p => p.DistanceTo(_lengthLineOrigin)).ToArray();
                Vector3 lineMinLength = lengthProjections[0];
                Vector3 lineMaxLength = lengthProjections[lengthProjections.Count() - 1];
                float lengthDistance = lineMinLength.DistanceTo(lineMaxLength);


            // Sorted ascending as in the bounds path, so the axis names above only set the
            // directions; the largest extent becomes Length wherever it lies.
            var measurements = (from p in new List<Tuple<float, Vector3, Vector3, Vector3>>
                                    { new Tuple<float, Vector3, Vector3, Vector3>(heightDistance,_heightDirection,lineMinHeight, lineMaxHeight),
                                      new Tuple<float, Vector3, Vector3, Vector3>(widthDistance,_widthDirection,lineMinWidth, lineMaxWidth),
                                      new Tuple<float, Vector3, Vector3, Vector3>(lengthDistance,_lengthDirection,lineMinLength, lineMaxLength)
                                    }
                                orderby p.Item1
                                select p).ToList();

            // Extents at or below Revit's ShortCurveTolerance cannot form a bound Line, so they
            // are replaced by a line just longer than that tolerance.
            if (measurements[2].Item3.DistanceTo(measurements[2].Item4) > _doc.Application.ShortCurveTolerance)
            {
                Length = measurements[2].Item1;
                _lengthLine = Line.CreateBound(measurements[2].Item3.AsXYZ(), measurements[2].Item4.AsXYZ());
            }
            else
            {
                // Midpoint of the two extremes: half their distance along the axis direction,
                // which points from the nearer extreme to the farther one.
                float distance = measurements[2].Item3.DistanceTo(measurements[2].Item4) / 2f;
                Vector3 pointOnLine = measurements[2].Item3.AsXYZ().Add(measurements[2].Item2.AsXYZ().Multiply(distance)).AsVector3();

                // For example, a straight run whose points all share one height projection gets
                // Height equal to the tolerance plus 0.000000001, with the line centered on that
                // projected point and half that length on each side.
                Length = _doc.Application.ShortCurveTolerance + .000000001;
                _lengthLine = Line.CreateBound(pointOnLine.AsXYZ().Add(measurements[2].Item2.AsXYZ().Multiply(Length / 2)), pointOnLine.AsXYZ().Add(measurements[2].Item2.AsXYZ().Multiply(-Length / 2)));
            }

            if (measurements[1].Item3.DistanceTo(measurements[1].Item4) > _doc.Application.ShortCurveTolerance)
            {
                Width = measurements[1].Item1;
                _widthLine = Line.CreateBound(measurements[1].Item3.AsXYZ(), measurements[1].Item4.AsXYZ());
            }
            else
            {
                float distance = measurements[1].Item3.DistanceTo(measurements[1].Item4) / 2f;
                Vector3 pointOnLine = measurements[1].Item3.AsXYZ().Add(measurements[1].Item2.AsXYZ().Multiply(distance)).AsVector3();

                Width = _doc.Application.ShortCurveTolerance + .000000001;
                _widthLine = Line.CreateBound(pointOnLine.AsXYZ().Add(measurements[1].Item2.AsXYZ().Multiply(Width / 2)), pointOnLine.AsXYZ().Add(measurements[1].Item2.AsXYZ().Multiply(-Width / 2)));
            }

            if (measurements[0].Item3.DistanceTo(measurements[0].Item4) > _doc.Application.ShortCurveTolerance)
            {
                Height = measurements[0].Item1;
                _heightLine = Line.CreateBound(measurements[0].Item3.AsXYZ(), measurements[0].Item4.AsXYZ());
            }
            else
            {
                float distance = measurements[0].Item3.DistanceTo(measurements[0].Item4) / 2f;
                Vector3 pointOnLine = measurements[0].Item3.AsXYZ().Add(measurements[0].Item2.AsXYZ().Multiply(distance)).AsVector3();

                Height = _doc.Application.ShortCurveTolerance + .000000001;
                _heightLine = Line.CreateBound(pointOnLine.AsXYZ().Add(measurements[0].Item2.AsXYZ().Multiply(Height / 2)), pointOnLine.AsXYZ().Add(measurements[0].Item2.AsXYZ().Multiply(-Height / 2)));
            }
        }

        /// <summary>
        /// Creates three model curves showing the measured extents, centered on the members'
        /// bounding box, and returns them as length, width and height.
        /// </summary>
        internal List<ModelCurve> Draw()
        {
            // Returns an empty list when the extents were never measured or were zeroed by Remove,
            // so no curve is created with zero length.
            if (_lengthLine == null || Length == 0.0 || Width == 0.0 || Height == 0.0)
            {
                return new List<ModelCurve>();
            }

            var lengthPlane = PlaneExtensions.CreateByNormalAndOrigin_Safe(_lengthLine.Direction, _lengthLine.Origin);

            // Bounding-box center of all Revit members, used as the common point the three drawn
            // lines pass through.
            var computedOrigin = _bimproElements.OfType<ITraversable_Revit>().Select(p => p.Element).GetElementsBBox().GetBBoxCenter();

            // Projecting the stored endpoints onto a long line through the center keeps each
            // extent's length and direction but moves the line to pass through the center.
            Line lengthLine = Line.CreateBound(computedOrigin.Add(_lengthLine.Direction.Multiply(10000)), computedOrigin.Add(_lengthLine.Direction.Multiply(-10000)));
            var lengthPoint1 = lengthLine.Project(_lengthLine.GetEndPoint(0)).XYZPoint;
            var lengthPoint2 = lengthLine.Project(_lengthLine.GetEndPoint(1)).XYZPoint;
            Line projectedLength = Line.CreateBound(lengthPoint1, lengthPoint2);

            Line widthLine = Line.CreateBound(computedOrigin.Add(_widthLine.Direction.Multiply(10000)), computedOrigin.Add(_widthLine.Direction.Multiply(-10000)));
            var widthPoint1 = widthLine.Project(_widthLine.GetEndPoint(0)).XYZPoint;
            var widthPoint2 = widthLine.Project(_widthLine.GetEndPoint(1)).XYZPoint;
            Line projectedWidth = Line.CreateBound(widthPoint1, widthPoint2);

            Line heightLine = Line.CreateBound(computedOrigin.Add(_heightLine.Direction.Multiply(10000)), computedOrigin.Add(_heightLine.Direction.Multiply(-10000)));
            var heightPoint1 = heightLine.Project(_heightLine.GetEndPoint(0)).XYZPoint;
            var heightPoint2 = heightLine.Project(_heightLine.GetEndPoint(1)).XYZPoint;
            Line projectedHeight = Line.CreateBound(heightPoint1, heightPoint2);

            // Each sketch plane is spanned by the line's own direction and a second perpendicular
            // extent direction, so the curve lies in its plane as NewModelCurve requires.
            var heightSketchPlane = Plane.CreateByOriginAndBasis(computedOrigin, projectedHeight.Direction, projectedLength.Direction);
            var heightSketch = SketchPlane.Create(_doc, heightSketchPlane);
            ModelCurve mcHeight = _doc.Create.NewModelCurve(projectedHeight, heightSketch);


            var widthSketchPlane = Plane.CreateByOriginAndBasis(computedOrigin, projectedWidth.Direction, projectedLength.Direction);
            var widthSketch = SketchPlane.Create(_doc, widthSketchPlane);
            ModelCurve mcWidth = _doc.Create.NewModelCurve(projectedWidth, widthSketch);


            // The length line cannot use the length direction twice as a basis, so its plane is
            // spanned with the height direction instead.
            var lengthSketchPlane = Plane.CreateByOriginAndBasis(computedOrigin, projectedLength.Direction, projectedHeight.Direction);
            var lengthSketch = SketchPlane.Create(_doc, lengthSketchPlane);
            ModelCurve mcLength = _doc.Create.NewModelCurve(projectedLength, lengthSketch);

            // The order differs from creation order; callers receive length first, then width,
            // then height.
            return new List<ModelCurve> { mcLength, mcWidth, mcHeight };
        }
    }
}
