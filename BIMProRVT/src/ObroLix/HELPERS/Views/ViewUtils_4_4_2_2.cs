/*
 * Gathers static helpers for Revit views: finding and naming views, listing view templates and
 * views placed on sheets, choosing viewport types, stepping through standard drawing scales,
 * measuring view extents, and projecting points onto planes. Most methods stand alone and either
 * query the document with a FilteredElementCollector or do plain vector math. The only shared
 * state is three static lookup tables built once when the class initializes: up and right
 * direction vectors per orientation, and scale display names. The scale-stepping methods depend on
 * the ascending key order of the scale table. GetElementDirections is the largest method; it turns
 * an element's connectors and solid faces into horizontal direction candidates snapped to the
 * world axes.
 */
using ObroLix.HELPERS.Families;
using BradeLia.Common.Enumerations;
using BradeLia.Common.Interfaces;
using BradeLia.Net.Extensions.Primitives;
using static BradeLia.Net.Utilities.StringValidators;
using BradeLia.Revit;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using BIM = BradeLia;

namespace ObroLix.HELPERS.Views
{
    /// <summary>
    /// Static-only helper class; it has no instance state, and its public tables are mutable static
    /// fields shared by every caller.
    /// </summary>
    class ViewUtils_4_4_2_2
    {
        /// <summary>
        /// Returns the name unchanged when NamingUtils accepts it; only a rejected name is cleaned
        /// and then made unique against the names of existing views.
        /// </summary>
        public static string GetNextValidViewName(Autodesk.Revit.DB.Document doc, string currentName)
        {
            var uniqueName = currentName;
            if (!Autodesk.Revit.DB.NamingUtils.IsValidName(currentName))
            {
                // Collects the names of every view, templates included, and removes duplicates so
                // the HashSet below is built from distinct entries.
                var allNamesList = (from Autodesk.Revit.DB.View p in new Autodesk.Revit.DB.FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.View)) select p.Name).Distinct();
                var allNames = new HashSet<string>(allNamesList);
                if (allNames.Contains(currentName))
                {
                    // The incoming name is removed from the set, so a name that matches only
                    // itself is not counted as taken.
                    allNames.Remove(currentName);
                }
                // Caps the loop at 100 passes; after that the last candidate is returned whether
                // or not it is still taken.
                var limit = 100;
                var count = 0;
                // Strips the characters the validator reports as invalid before any counter is
                // appended.
                uniqueName = currentName.Remove(BradeLiaFabClient_NameValidator.GetInvalidChars(currentName));
                do
                {
                    // The first pass tests the stripped name with no suffix; each later pass
                    // appends " n" to the previous candidate, so "Plan" taken and "Plan 1" taken
                    // gives "Plan 1 2" on the third pass.
                    if (count != 0)
                        uniqueName = uniqueName + " " + count.ToString();
                    count++;
                } while (count < limit && allNames.Contains(uniqueName));
            }

            return uniqueName;
        }

        /// <summary>
        /// Looks up a view by exact, case-sensitive name first and falls back to the id; returns
        /// null when neither matches.
        /// </summary>
        public static Autodesk.Revit.DB.View GetView(IEnumerable<Autodesk.Revit.DB.View> views, string viewName, int viewId)
        {
            Autodesk.Revit.DB.View view = null;
            // A null, empty or whitespace name skips the name search and goes straight to the id.
            if (!string.IsNullOrWhiteSpace(viewName))
            {
                view = views.FirstOrDefault(p => p.Name == viewName);
            }
            //if view name is not found try view id
            if (view == null && viewId > 0)
            {
                view = views.FirstOrDefault(p => p.Id.GetValue_Integer() == viewId);
            }

            return view;
        }

        /// <summary>
        /// Filters the input to 3D views before the lookup, so a name or id that belongs to a view
        /// of another kind yields null instead of the wrong view.
        /// </summary>
        public static Autodesk.Revit.DB.View3D GetView3D(IEnumerable<Autodesk.Revit.DB.View> views, string viewName, int viewId)
        {
            Autodesk.Revit.DB.View view = GetView(views.Where(p => p is Autodesk.Revit.DB.View3D).Cast<Autodesk.Revit.DB.View3D>(), viewName, viewId);
            return view as Autodesk.Revit.DB.View3D;
        }

        /// <summary>
        /// Same as GetView3D, restricted to section views.
        /// </summary>
        public static Autodesk.Revit.DB.ViewSection GetViewSection(IEnumerable<Autodesk.Revit.DB.View> views, string viewName, int viewId)
        {
            Autodesk.Revit.DB.View view = GetView(views.Where(p => p is Autodesk.Revit.DB.ViewSection).Cast<Autodesk.Revit.DB.ViewSection>(), viewName, viewId);
            return view as Autodesk.Revit.DB.ViewSection;
        }

        /// <summary>
        /// Up vector for each orientation. Each pairs with the entry of the same key in
        /// ViewRightDirections; every pair is unit length and mutually perpendicular, for example
        /// Top has up (0,1,0) and right (1,0,0).
        /// </summary>
        public static Dictionary<ViewFrames.ViewOrientation, Autodesk.Revit.DB.XYZ> ViewUpDirections = getViewUpDirections();
        /// <summary>
        /// Right vector for each orientation, built by the initializer below.
        /// </summary>
        public static Dictionary<ViewFrames.ViewOrientation, Autodesk.Revit.DB.XYZ> ViewRightDirections = getViewRightDirections();
        /// <summary>
        /// Isometric entries tilt up toward +Z; the elevation entries use world Z as up, and the
        /// plan entries Top and Bottom use world Y.
        /// </summary>
        private static Dictionary<ViewFrames.ViewOrientation, Autodesk.Revit.DB.XYZ> getViewUpDirections()
        {
            return new Dictionary<ViewFrames.ViewOrientation, Autodesk.Revit.DB.XYZ>()
            {
                { ViewFrames.ViewOrientation.IsoSE, new Autodesk.Revit.DB.XYZ(-0.408248290463863, 0.408248290463863, 0.816496580927726) },
                { ViewFrames.ViewOrientation.IsoSW, new Autodesk.Revit.DB.XYZ(0.408248290463863, 0.408248290463863, 0.816496580927726) },
                { ViewFrames.ViewOrientation.IsoNW, new Autodesk.Revit.DB.XYZ(0.408248290463863, -0.408248290463863, 0.816496580927726) },
                { ViewFrames.ViewOrientation.IsoNE, new Autodesk.Revit.DB.XYZ(-0.408248290463863, -0.408248290463863, 0.816496580927726) },
                { ViewFrames.ViewOrientation.Front, new Autodesk.Revit.DB.XYZ(0, 0, 1) },
                { ViewFrames.ViewOrientation.Right, new Autodesk.Revit.DB.XYZ(0, 0, 1) },
                { ViewFrames.ViewOrientation.Back, new Autodesk.Revit.DB.XYZ(0, 0, 1) },
                { ViewFrames.ViewOrientation.Left, new Autodesk.Revit.DB.XYZ(0, 0, 1) },
                { ViewFrames.ViewOrientation.Top, new Autodesk.Revit.DB.XYZ(0, 1, 0) },
                { ViewFrames.ViewOrientation.Bottom, new Autodesk.Revit.DB.XYZ(0, 1, 0) },
            };
        }

        /// <summary>
        /// Isometric right vectors lie flat in the XY plane at 45 degrees; elevations step through
        /// +X, +Y, -X and -Y in the order Front, Right, Back, Left.
        /// </summary>
        private static Dictionary<ViewFrames.ViewOrientation, Autodesk.Revit.DB.XYZ> getViewRightDirections()
        {
            return new Dictionary<ViewFrames.ViewOrientation, Autodesk.Revit.DB.XYZ>()
            {
                { ViewFrames.ViewOrientation.IsoSE, new Autodesk.Revit.DB.XYZ(0.707106781186548, 0.707106781186547, 0) },
                { ViewFrames.ViewOrientation.IsoSW, new Autodesk.Revit.DB.XYZ(0.707106781186548, -0.707106781186547, 0) },
                { ViewFrames.ViewOrientation.IsoNW, new Autodesk.Revit.DB.XYZ(-0.707106781186548, -0.707106781186547, 0) },
                { ViewFrames.ViewOrientation.IsoNE, new Autodesk.Revit.DB.XYZ(-0.707106781186548, 0.707106781186547, 0) },
                { ViewFrames.ViewOrientation.Front, new Autodesk.Revit.DB.XYZ(1, 0, 0) },
                { ViewFrames.ViewOrientation.Right, new Autodesk.Revit.DB.XYZ(0, 1, 0) },
                { ViewFrames.ViewOrientation.Back, new Autodesk.Revit.DB.XYZ(-1, 0, 0) },
                { ViewFrames.ViewOrientation.Left, new Autodesk.Revit.DB.XYZ(0, -1, 0) },
                { ViewFrames.ViewOrientation.Top, new Autodesk.Revit.DB.XYZ(1, 0, 0) },
                { ViewFrames.ViewOrientation.Bottom, new Autodesk.Revit.DB.XYZ(-1, 0, 0) },
            };
        }

        /// <summary>
        /// Maps a view scale ratio to its label. The key is the model-to-paper ratio, for example
        /// 48 because a quarter inch on paper stands for 12 x 4 = 48 quarter inches of model.
        /// </summary>
        public static Dictionary<int, string> ScaleDisplayNames = getScaleDisplayNames();
        /// <summary>
        /// Keys are listed in ascending order, and GetNextLowestScale and GetNextHighestScale
        /// depend on that order when they scan the keys.
        /// </summary>
        private static Dictionary<int, string> getScaleDisplayNames()
        {
            return new Dictionary<int, string>()
            {
                { 1, "12\" = 1'-0\"" },     // u/in
                { 2, "6\" = 1'-0\"" },      // u/in
                { 4, "3\" = 1'-0\"" },      // u/in
                { 8, "1 1/2\" = 1'-0\"" },  // u/in
                { 12, "1\" = 1'-0\"" },     // u/in
                { 16, "3/4\" = 1'-0\"" },   // u/in
                { 24, "1/2\" = 1'-0\"" },   // u/in
                { 32, "3/8\" = 1'-0\"" },   // u/in
                { 48, "1/4\" = 1'-0\"" },   // u/in
                { 64, "3/16\" = 1'-0\"" },  // u/in
                { 96, "1/8\" = 1'-0\"" },   // u/in
                { 120, "1\" = 10'-0\"" },   // u/ft
                { 128, "3/32\" = 1'-0\"" }, // u/in
                { 192, "1/16\" = 1'-0\"" }, // u/in
                { 240, "1\" = 20'-0\"" },   // u/ft
                { 256, "3/64\" = 1'-0\"" }, // u/in
                { 360, "1\" = 30'-0\"" },   // u/ft
                { 384, "1/32\" = 1'-0\"" }, // u/in
                { 480, "1\" = 40'-0\"" },   // u/ft
                { 600, "1\" = 50'-0\"" },   // u/ft
                { 720, "1\" = 60'-0\"" },   // u/ft
                { 768, "1/64\" = 1'-0\"" }, // u/in
                { 960, "1\" = 80'-0\"" },   // u/ft
                { 1200, "1\" = 100'-0\"" }, // u/ft
                { 1920, "1\" = 160'-0\"" }, // u/ft
                { 2400, "1\" = 200'-0\"" }, // u/ft
                { 3600, "1\" = 300'-0\"" }, // u/ft
                { 4800, "1\" = 400'-0\"" }, // u/ft
            };
        }


        /// <summary>
        /// Multiplies the view outline's width and height by the view scale, so an outline 0.5 wide
        /// at scale 48 gives 24; the Z component is always 0.
        /// </summary>
        public static Autodesk.Revit.DB.XYZ CalculateSizeOnView(Autodesk.Revit.DB.View view)
        {
            return new Autodesk.Revit.DB.XYZ((view.Outline.Max.U - view.Outline.Min.U) * view.Scale, (view.Outline.Max.V - view.Outline.Min.V) * view.Scale, 0);
        }

        /// <summary>
        /// Returns every View in the document, templates included, because nothing here filters on
        /// IsTemplate.
        /// </summary>
        public static List<Autodesk.Revit.DB.View> GetAllViews(Autodesk.Revit.DB.Document doc)
        {
            return new Autodesk.Revit.DB.FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.View)).OfType<Autodesk.Revit.DB.View>().ToList();
        }

        /// <summary>
        /// Angle between the direction the view faces and world Y, in radians from 0 to pi. The
        /// sign is lost, so clockwise and counterclockwise give the same value.
        /// </summary>
        public static double GetElevationTrueNorthAngle(Autodesk.Revit.DB.View view)
        {
            var baseVec = Autodesk.Revit.DB.XYZ.BasisY;
            // Negating ViewDirection gives the direction the view looks into the model, which is
            // then compared with world Y.
            var otherVec = view.ViewDirection.Negate();
            return baseVec.AngleTo(otherVec);
        }

        /// <summary>
        /// Returns the first standard scale larger than the given one, so 50 gives 64. When none is
        /// larger, FirstOrDefault on the int list returns 0 rather than null.
        /// </summary>
        public static int? GetNextLowestScale(int scale)
        {
            return ScaleDisplayNames.Keys.ToList().FirstOrDefault(standardScale => standardScale > scale);
        }

        public static string GetNextLowestScaleDisplayName(int scale)
        {
            // A result of 0 is not a key in the table, so the fallback message is returned once
            // the scale is already the largest listed.
            var nextLowestScale = GetNextLowestScale(scale);
            return ScaleDisplayNames.ContainsKey(nextLowestScale.Value) ? ScaleDisplayNames[nextLowestScale.Value] : "No lower scale exists!";
        }

        /// <summary>
        /// Reverse gives the keys in descending order, so the first smaller key is the nearest one
        /// below; 100 gives 96, and 1 or less gives 0.
        /// </summary>
        public static int? GetNextHighestScale(int scale)
        {
            return ScaleDisplayNames.Keys.Reverse().ToList().FirstOrDefault(standardScale => standardScale < scale);
        }

        public static string GetNextHighestScaleDisplayName(int scale)
        {
            // As with the lower lookup, a 0 result falls through to the fallback message.
            var nextHighestScale = GetNextHighestScale(scale);
            return ScaleDisplayNames.ContainsKey(nextHighestScale.Value) ? ScaleDisplayNames[nextHighestScale.Value] : "No higher scale exists!";
        }

        /// <summary>
        /// Reads the "Angle to True North" parameter from the first project base point. With no
        /// base point, LookupParameter is called on null and throws; with no such parameter, .Value
        /// on the null double? throws InvalidOperationException.
        /// </summary>
        public static double GetPlanTrueNorthAngle(Autodesk.Revit.DB.Document doc)
        {
            return (new Autodesk.Revit.DB.FilteredElementCollector(doc).OfCategory(Autodesk.Revit.DB.BuiltInCategory.OST_ProjectBasePoint).Cast<Autodesk.Revit.DB.BasePoint>().FirstOrDefault().LookupParameter("Angle to True North")?.AsDouble()).Value;
        }

        /// <summary>
        /// Each template wrapper re-runs the collector in GetViewTemplates and keeps the templates
        /// of one view class.
        /// </summary>
        public static List<Autodesk.Revit.DB.View3D> GetView3DTemplates(Autodesk.Revit.DB.Document doc)
        {
            return GetViewTemplates(doc).Where(p => p is Autodesk.Revit.DB.View3D).Cast<Autodesk.Revit.DB.View3D>().ToList();
        }

        public static List<Autodesk.Revit.DB.ViewSection> GetViewSectionTemplates(Autodesk.Revit.DB.Document doc)
        {
            return GetViewTemplates(doc).Where(p => p is Autodesk.Revit.DB.ViewSection).Cast<Autodesk.Revit.DB.ViewSection>().ToList();
        }

        public static List<Autodesk.Revit.DB.ViewPlan> GetViewPlanTemplates(Autodesk.Revit.DB.Document doc)
        {
            return GetViewTemplates(doc).Where(p => p is Autodesk.Revit.DB.ViewPlan).Cast<Autodesk.Revit.DB.ViewPlan>().ToList();
        }

        public static List<Autodesk.Revit.DB.ViewSchedule> GetViewScheduleTemplates(Autodesk.Revit.DB.Document doc)
        {
            return GetViewTemplates(doc).Where(p => p is Autodesk.Revit.DB.ViewSchedule).Cast<Autodesk.Revit.DB.ViewSchedule>().ToList();
        }

        /// <summary>
        /// Returned lazily, so each enumeration queries the document again.
        /// </summary>
        public static IEnumerable<Autodesk.Revit.DB.View> GetViewTemplates(Autodesk.Revit.DB.Document doc)
        {
            return new Autodesk.Revit.DB.FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.View)).Cast<Autodesk.Revit.DB.View>().Where(p => p.IsTemplate);
        }

        /// <summary>
        /// Produces candidate horizontal directions for a fitting or straight element from its
        /// connectors and solid faces. Vertical directions are excluded, and near-axis results are
        /// snapped to exact world axes. The list may be empty and may contain repeats.
        /// </summary>
        internal static List<Autodesk.Revit.DB.XYZ> GetElementDirections(BIMProElement_Revit elt)
        {
            Autodesk.Revit.DB.Document _doc = elt.Element.Document;
            List<Autodesk.Revit.DB.XYZ> probables = new List<Autodesk.Revit.DB.XYZ>();

            // Elements with no connector data or flagged as ignorable give an empty list.
            if (elt.ConnectorDatas == null || elt.ConnectorDatas.Count == 0)
                return probables;

            if (elt.IsIgnorable)
                return probables;

            List<Autodesk.Revit.DB.Connector> conns = elt.ConnectorDatas.OfType<ConnectorData_Revit>().Select(p => p.Connector).ToList();

            // Straight elements use the line between the first and last connector. The directions
            // are the two horizontal perpendiculars to that line.
            if (elt.IsStraight)
            {
                // Connectors closer than the short curve tolerance are rejected before
                // Line.CreateBound, which cannot build a line that short.
                if (conns.First().Origin.DistanceTo(conns.Last().Origin) <= _doc.Application.ShortCurveTolerance)
                    return probables;

                Autodesk.Revit.DB.Line l = Autodesk.Revit.DB.Line.CreateBound(conns.First().Origin, conns.Last().Origin);

                // A vertical line has no horizontal component to work with, so it yields no
                // directions.
                if (l.Direction.IsAlmostEqualTo(Autodesk.Revit.DB.XYZ.BasisZ, _doc.Application.AngleTolerance) ||
                   l.Direction.IsAlmostEqualTo(Autodesk.Revit.DB.XYZ.BasisZ.Negate(), _doc.Application.AngleTolerance))
                    return probables;

                Autodesk.Revit.DB.XYZ firstDirectionWithoutZ = new Autodesk.Revit.DB.XYZ(l.Direction.X, l.Direction.Y, 0).Normalize();
                // Crossing with Z turns the flattened direction 90 degrees in plan: (1,0,0) x Z =
                // (0,-1,0), so a run along X gives (0,-1,0) and (0,1,0).
                Autodesk.Revit.DB.XYZ perpDirection = firstDirectionWithoutZ.CrossProduct(Autodesk.Revit.DB.XYZ.BasisZ);

                probables.Add(perpDirection);
                probables.Add(perpDirection.Negate());
            }
            else if (elt.FormType == FormType.Elbow)
            {
                // Elbows use the face the geometry helper returns at each connector origin. The
                // first connector with a non-horizontal face seeds allDirections; later connectors
                // contribute only the directions that match a seed.
                List<Autodesk.Revit.DB.XYZ> allDirections = new List<Autodesk.Revit.DB.XYZ>();
                Autodesk.Revit.DB.XYZ _firstDirection = null;
                Autodesk.Revit.DB.XYZ _perpDirection = null;
                Autodesk.Revit.DB.XYZ _perpNegatedDirection = null;

                foreach (Autodesk.Revit.DB.Connector conn in conns)
                {
                    Autodesk.Revit.DB.PlanarFace _p11_When90Elbow = GeometryUtils_4_4_2_2.GetFaceByCoord(
                        elt.Geometry.Where(p => p is Autodesk.Revit.DB.Solid).Cast<Autodesk.Revit.DB.Solid>(),
                        conn.Origin);

                    // Faces whose normal is vertical give no plan direction and are skipped, as
                    // are connectors for which no face is returned.
                    if (_p11_When90Elbow != null && !_p11_When90Elbow.FaceNormal.IsAlmostEqualTo(Autodesk.Revit.DB.XYZ.BasisZ, _doc.Application.AngleTolerance) &&
                       !_p11_When90Elbow.FaceNormal.IsAlmostEqualTo(Autodesk.Revit.DB.XYZ.BasisZ.Negate(), _doc.Application.AngleTolerance))
                    {
                        Autodesk.Revit.DB.XYZ firstDirectionWithoutZ = new Autodesk.Revit.DB.XYZ(_p11_When90Elbow.FaceNormal.X, _p11_When90Elbow.FaceNormal.Y, 0).Normalize();
                        _firstDirection = firstDirectionWithoutZ;
                        _perpDirection = firstDirectionWithoutZ.CrossProduct(Autodesk.Revit.DB.XYZ.BasisZ);
                        _perpNegatedDirection = _perpDirection.Negate();

                        // Worked case: normals (1,0,0) then (0,1,0). The first seeds
                        // {(1,0,0),(0,-1,0),(0,1,0)}. The second gives (0,1,0) and perpendicular
                        // (1,0,0), which both match, while (-1,0,0) does not, so the result is
                        // (0,1,0) and (1,0,0).
                        if (allDirections.Count == 0)
                        {
                            allDirections.Add(_firstDirection);
                            allDirections.Add(_perpDirection);
                            allDirections.Add(_perpNegatedDirection);
                        }
                        else
                        {
                            if (allDirections.Any(p => p.IsAlmostEqualTo(_firstDirection, _doc.Application.AngleTolerance)))
                                probables.Add(_firstDirection);
                            if (allDirections.Any(p => p.IsAlmostEqualTo(_perpDirection, _doc.Application.AngleTolerance)))
                                probables.Add(_perpDirection);
                            if (allDirections.Any(p => p.IsAlmostEqualTo(_perpNegatedDirection, _doc.Application.AngleTolerance)))
                                probables.Add(_perpNegatedDirection);
                        }
                    }
                }

                // When no later connector matched a seed, the directions left in the three
                // variables are used. They come from the last qualifying connector.
                if (probables.Count == 0)
                {
                    if (_firstDirection is object)
                        probables.Add(_firstDirection);
                    if (_perpDirection is object)
                        probables.Add(_perpDirection);
                    if (_perpNegatedDirection is object)
                        probables.Add(_perpNegatedDirection);
                }
            }
            else if (elt.IsOLetOrTap)
            {
                // For olets and taps, only connectors without a qualifying curve connection
                // contribute their flattened face normal.
                foreach (Autodesk.Revit.DB.Connector conn in conns)
                {
                    bool hasBranchRef = false;
                    foreach (Autodesk.Revit.DB.Connector refed in conn.AllRefs)
                    {
                        // hasBranchRef is overwritten on every connected connector whose owner has
                        // a category outside InvalidCatsForCalcs, so the last such connector
                        // decides. References with no category leave it unchanged.
                        if (refed.Owner.Category != null && !CategoryHelpers.InvalidCatsForCalcs.Contains((Autodesk.Revit.DB.BuiltInCategory)refed.Owner.Category.Id.GetValue_Integer()))
                            hasBranchRef = refed.ConnectorType == Autodesk.Revit.DB.ConnectorType.Curve;
                    }
                    if (!hasBranchRef)
                    {
                        Autodesk.Revit.DB.PlanarFace _p = GeometryUtils_4_4_2_2.GetFaceByCoord(
                            elt.Geometry.Where(p => p is Autodesk.Revit.DB.Solid).Cast<Autodesk.Revit.DB.Solid>(),
                            conn.Origin);

                        if (_p != null && !_p.FaceNormal.IsAlmostEqualTo(Autodesk.Revit.DB.XYZ.BasisZ, _doc.Application.AngleTolerance) &&
                           !_p.FaceNormal.IsAlmostEqualTo(Autodesk.Revit.DB.XYZ.BasisZ.Negate(), _doc.Application.AngleTolerance))
                        {
                            Autodesk.Revit.DB.XYZ firstDirectionWithoutZ = new Autodesk.Revit.DB.XYZ(_p.FaceNormal.X, _p.FaceNormal.Y, 0).Normalize();
                            probables.Add(firstDirectionWithoutZ);
                        }
                    }
                }
            }
            else if (elt.IsTeeOrWye)
            {
                // v1vectorWithoutZ ends up as the run axis and v2vectorWithoutZ as the first face
                // normal not parallel to it, both flattened to the XY plane.
                Autodesk.Revit.DB.XYZ v1vectorWithoutZ = null;
                Autodesk.Revit.DB.XYZ v2vectorWithoutZ = null;

                // First pass: the run axis is taken from the first connector whose flat normal is
                // parallel or opposite to another connector's. The null check keeps later pairs
                // from replacing it.
                foreach (Autodesk.Revit.DB.Connector conn in conns)
                {
                    Autodesk.Revit.DB.PlanarFace _p1 = GeometryUtils_4_4_2_2.GetFaceByCoord(
                        elt.Geometry.Where(p => p is Autodesk.Revit.DB.Solid).Cast<Autodesk.Revit.DB.Solid>(),
                        conn.Origin);

                    if (_p1 != null && !_p1.FaceNormal.IsAlmostEqualTo(Autodesk.Revit.DB.XYZ.BasisZ, _doc.Application.AngleTolerance) &&
                       !_p1.FaceNormal.IsAlmostEqualTo(Autodesk.Revit.DB.XYZ.BasisZ.Negate(), _doc.Application.AngleTolerance))
                    {
                        Autodesk.Revit.DB.XYZ v1vector = new Autodesk.Revit.DB.XYZ(_p1.FaceNormal.X, _p1.FaceNormal.Y, 0).Normalize();

                        foreach (Autodesk.Revit.DB.Connector otherconn in conns)
                        {
                            if (conn.Id == otherconn.Id)
                                continue;
                            Autodesk.Revit.DB.PlanarFace _p2 = GeometryUtils_4_4_2_2.GetFaceByCoord(
                                elt.Geometry.Where(p => p is Autodesk.Revit.DB.Solid).Cast<Autodesk.Revit.DB.Solid>(),
                                otherconn.Origin);

                            if (_p2 != null && !_p2.FaceNormal.IsAlmostEqualTo(Autodesk.Revit.DB.XYZ.BasisZ, _doc.Application.AngleTolerance) &&
                               !_p2.FaceNormal.IsAlmostEqualTo(Autodesk.Revit.DB.XYZ.BasisZ.Negate(), _doc.Application.AngleTolerance))
                            {
                                Autodesk.Revit.DB.XYZ v2vector = new Autodesk.Revit.DB.XYZ(_p2.FaceNormal.X, _p2.FaceNormal.Y, 0).Normalize();

                                if ((v1vector.IsAlmostEqualTo(v2vector) || v1vector.IsAlmostEqualTo(v2vector.Negate())) && v1vectorWithoutZ == null)
                                {
                                    v1vectorWithoutZ = v1vector;
                                    break;
                                }
                            }
                        }
                    }
                }

                // Second pass: a connector parallel to the run axis breaks out early. The first
                // connector that is not parallel, and that has at least one other qualifying
                // connector, becomes v2. When no run axis was found, the first qualifying
                // connector becomes v2.
                foreach (Autodesk.Revit.DB.Connector conn in conns)
                {
                    Autodesk.Revit.DB.PlanarFace _p1 = GeometryUtils_4_4_2_2.GetFaceByCoord(
                        elt.Geometry.Where(p => p is Autodesk.Revit.DB.Solid).Cast<Autodesk.Revit.DB.Solid>(),
                        conn.Origin);

                    if (_p1 != null && !_p1.FaceNormal.IsAlmostEqualTo(Autodesk.Revit.DB.XYZ.BasisZ, _doc.Application.AngleTolerance) &&
                       !_p1.FaceNormal.IsAlmostEqualTo(Autodesk.Revit.DB.XYZ.BasisZ.Negate(), _doc.Application.AngleTolerance))
                    {
                        Autodesk.Revit.DB.XYZ v1vector = new Autodesk.Revit.DB.XYZ(_p1.FaceNormal.X, _p1.FaceNormal.Y, 0).Normalize();
                        bool isParallel = false;

                        foreach (Autodesk.Revit.DB.Connector otherconn in conns)
                        {
                            if (conn.Id == otherconn.Id)
                                continue;
                            Autodesk.Revit.DB.PlanarFace _p2 = GeometryUtils_4_4_2_2.GetFaceByCoord(
                                elt.Geometry.Where(p => p is Autodesk.Revit.DB.Solid).Cast<Autodesk.Revit.DB.Solid>(),
                                otherconn.Origin);

                            if (_p2 != null && !_p2.FaceNormal.IsAlmostEqualTo(Autodesk.Revit.DB.XYZ.BasisZ, _doc.Application.AngleTolerance) &&
                               !_p2.FaceNormal.IsAlmostEqualTo(Autodesk.Revit.DB.XYZ.BasisZ.Negate(), _doc.Application.AngleTolerance))
                            {
                                Autodesk.Revit.DB.XYZ v2vector = new Autodesk.Revit.DB.XYZ(_p2.FaceNormal.X, _p2.FaceNormal.Y, 0).Normalize();

                                isParallel = v1vectorWithoutZ != null && (v1vector.IsAlmostEqualTo(v1vectorWithoutZ) || v1vector.IsAlmostEqualTo(v1vectorWithoutZ.Negate()));

                                if (isParallel)
                                    break;

                                if (!isParallel && v2vectorWithoutZ == null)
                                {
                                    v2vectorWithoutZ = v1vector;
                                    break;
                                }
                            }
                        }
                    }
                }

                // Worked tee: normals (1,0,0), (-1,0,0), (0,1,0) give v1 = (1,0,0) and v2 =
                // (0,1,0). v1 x Z = (0,-1,0), whose negation equals v2, so the result is (0,1,0),
                // (1,0,0) and (-1,0,0).
                if (v1vectorWithoutZ != null && v2vectorWithoutZ != null)
                {
                    Autodesk.Revit.DB.XYZ v1v2Perp = v1vectorWithoutZ.CrossProduct(Autodesk.Revit.DB.XYZ.BasisZ);

                    // A branch at right angles to the run gives the branch direction and both
                    // directions across it.
                    if (v1v2Perp.IsAlmostEqualTo(v2vectorWithoutZ, _doc.Application.AngleTolerance) ||
                        v1v2Perp.Negate().IsAlmostEqualTo(v2vectorWithoutZ, _doc.Application.AngleTolerance))
                    {
                        probables.Add(v2vectorWithoutZ);
                        Autodesk.Revit.DB.XYZ perpV2 = v2vectorWithoutZ.CrossProduct(Autodesk.Revit.DB.XYZ.BasisZ);
                        probables.Add(perpV2);
                        probables.Add(perpV2.Negate());
                    }
                    else if (v2vectorWithoutZ is object)
                    {
                        // An oblique branch, as on a wye, gives both run directions plus the one
                        // perpendicular to the run that lies on the branch's side.
                        probables.Add(v1vectorWithoutZ);
                        probables.Add(v1vectorWithoutZ.Negate());
                        Autodesk.Revit.DB.XYZ perpV1 = v1vectorWithoutZ.CrossProduct(Autodesk.Revit.DB.XYZ.BasisZ);
                        //Orient perp1 toward the side V2 points to
                        Autodesk.Revit.DB.XYZ whereVectorIspointing = perpV1.DotProduct(v2vectorWithoutZ) < 0 ? perpV1.Negate() : perpV1;
                        probables.Add(whereVectorIspointing.Normalize());
                    }
                }
                else if (v2vectorWithoutZ is object)
                {
                    probables.Add(v2vectorWithoutZ);
                    Autodesk.Revit.DB.XYZ perpV2 = v2vectorWithoutZ.CrossProduct(Autodesk.Revit.DB.XYZ.BasisZ);
                    probables.Add(perpV2);
                    probables.Add(perpV2.Negate());
                }
                else if (v1vectorWithoutZ is object)
                {
                    Autodesk.Revit.DB.XYZ perpV1 = v1vectorWithoutZ.CrossProduct(Autodesk.Revit.DB.XYZ.BasisZ);
                    probables.Add(perpV1);
                    probables.Add(perpV1.Negate());
                }
            }

            // Replaces each candidate within the angle tolerance of a world axis by that exact
            // axis and keeps the rest unchanged. Order and repeats are preserved.
            List<Autodesk.Revit.DB.XYZ> _probables = new List<Autodesk.Revit.DB.XYZ>();
            foreach (var probable in probables)
            {
                if (probable.IsAlmostEqualTo(Autodesk.Revit.DB.XYZ.BasisX, _doc.Application.AngleTolerance))
                    _probables.Add(Autodesk.Revit.DB.XYZ.BasisX);
                else if (probable.IsAlmostEqualTo(Autodesk.Revit.DB.XYZ.BasisY, _doc.Application.AngleTolerance))
                    _probables.Add(Autodesk.Revit.DB.XYZ.BasisY);
                else if (probable.IsAlmostEqualTo(Autodesk.Revit.DB.XYZ.BasisZ, _doc.Application.AngleTolerance))
                    _probables.Add(Autodesk.Revit.DB.XYZ.BasisZ);
                else if (probable.IsAlmostEqualTo(Autodesk.Revit.DB.XYZ.BasisX.Negate(), _doc.Application.AngleTolerance))
                    _probables.Add(Autodesk.Revit.DB.XYZ.BasisX.Negate());
                else if (probable.IsAlmostEqualTo(Autodesk.Revit.DB.XYZ.BasisY.Negate(), _doc.Application.AngleTolerance))
                    _probables.Add(Autodesk.Revit.DB.XYZ.BasisY.Negate());
                else if (probable.IsAlmostEqualTo(Autodesk.Revit.DB.XYZ.BasisZ.Negate(), _doc.Application.AngleTolerance))
                    _probables.Add(Autodesk.Revit.DB.XYZ.BasisZ.Negate());
                else
                    _probables.Add(probable);
            }

            return _probables;
        }

        /// <summary>
        /// Collects the views shown on a sheet, in the order its viewports are returned, by
        /// resolving each viewport's ViewId.
        /// </summary>
        internal static List<Autodesk.Revit.DB.View> GetViewsOnSheet(Autodesk.Revit.DB.ViewSheet viewSheet)
        {
            var views = new List<Autodesk.Revit.DB.View>();
            var doc = viewSheet.Document;
            // Passing the sheet id scopes the collector to elements in that sheet view, so only
            // its viewports are found.
            var viewPorts = new Autodesk.Revit.DB.FilteredElementCollector(doc, viewSheet.Id).OfClass(typeof(Autodesk.Revit.DB.Viewport)).Cast<Autodesk.Revit.DB.Viewport>().ToList();
            foreach (var viewPort in viewPorts)
            {
                var view = doc.GetElement(viewPort.ViewId) as Autodesk.Revit.DB.View;
                views.Add(view);
            }
            return views;
        }


        /// <summary>
        /// Assigns the viewport one of two named types, creating the type when it is missing. It
        /// duplicates types, changes parameters and retypes the viewport, so it has to run inside
        /// an open Revit transaction.
        /// </summary>
        public static void SetBimProViewportType(Autodesk.Revit.DB.Viewport viewport, bool showTitle)
        {
            var doc = viewport.Document;
            // Candidate types are ElementTypes whose family name is "Viewport". First() below
            // throws when the document has none.
            var viewportTypes = new Autodesk.Revit.DB.FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.ElementType)).Cast<Autodesk.Revit.DB.ElementType>()
                .Where(p => p.FamilyName == "Viewport").ToList();

            if (showTitle)
            {
                Autodesk.Revit.DB.ElementType vpType = null;
                vpType = viewportTypes.FirstOrDefault(p => p.Name == "FP Viewport");
                if (vpType == null)
                {
                    // A missing type is made by duplicating the first viewport type found. Its
                    // show-label setting is changed only on that new type; an existing type of the
                    // same name keeps whatever setting it has.
                    vpType = viewportTypes.First().Duplicate("FP Viewport");

                    var vpTypeParam = vpType.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.VIEWPORT_ATTR_SHOW_LABEL);
                    if (vpTypeParam != null && !vpTypeParam.IsReadOnly && vpTypeParam.AsInteger() != 1)
                        vpTypeParam.Set(1);
                }
                // The extension-line setting is turned off on every call, for existing and new
                // types alike.
                Autodesk.Revit.DB.Parameter vpType_showNum = vpType.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.VIEWPORT_ATTR_SHOW_EXTENSION_LINE);
                if (vpType_showNum != null && !vpType_showNum.IsReadOnly && vpType_showNum.AsInteger() != 0)
                    vpType_showNum.Set(0);

                string viewTitleFamilyName = "FabPro_ViewTitle";
                // The title family symbol comes from FamilyUtils by file and family name. It is
                // activated before use because an inactive symbol is not ready to be referenced.
                var viewTitleFS = FamilyUtils.GetFamilySymbol(doc, viewTitleFamilyName + ".rfa", viewTitleFamilyName);
                if (!viewTitleFS.IsActive)
                    viewTitleFS.Activate();

                Autodesk.Revit.DB.Parameter vpType_titleTypeId = vpType.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.VIEWPORT_ATTR_LABEL_TAG);
                // Points the type's title label at that symbol only when it points elsewhere,
                // which avoids a needless parameter write.
                if (vpType_titleTypeId != null && !vpType_titleTypeId.IsReadOnly && vpType_titleTypeId.AsElementId() != viewTitleFS.Id)
                    vpType_titleTypeId.Set(viewTitleFS.Id);
                viewport.ChangeTypeId(vpType.Id);
            }
            else
            {
                // The no-title branch repeats the same steps under a different type name and sets
                // show-label to 0 on a newly created type. It also assigns the title symbol even
                // though the label is hidden.
                Autodesk.Revit.DB.ElementType vpType = null;
                vpType = viewportTypes.FirstOrDefault(p => p.Name == "FP Viewport - No Title");
                if (vpType == null)
                {
                    vpType = viewportTypes.First().Duplicate("FP Viewport - No Title");
                    Autodesk.Revit.DB.Parameter vpTypeParam = vpType.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.VIEWPORT_ATTR_SHOW_LABEL);
                    if (vpTypeParam != null && !vpTypeParam.IsReadOnly && vpTypeParam.AsInteger() != 0)
                        vpTypeParam.Set(0);
                }

                Autodesk.Revit.DB.Parameter vpType_showNum = vpType.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.VIEWPORT_ATTR_SHOW_EXTENSION_LINE);
                if (vpType_showNum != null && !vpType_showNum.IsReadOnly && vpType_showNum.AsInteger() != 0)
                    vpType_showNum.Set(0);

                string viewTitleFamilyName = "FabPro_ViewTitle";
                var viewTitleFS = FamilyUtils.GetFamilySymbol(doc, viewTitleFamilyName + ".rfa", viewTitleFamilyName);
                if (!viewTitleFS.IsActive)
                    viewTitleFS.Activate();

                Autodesk.Revit.DB.Parameter vpType_titleTypeId = vpType.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.VIEWPORT_ATTR_LABEL_TAG);
                if (vpType_titleTypeId != null && !vpType_titleTypeId.IsReadOnly && vpType_titleTypeId.AsElementId() != viewTitleFS.Id)
                    vpType_titleTypeId.Set(viewTitleFS.Id);
                viewport.ChangeTypeId(vpType.Id);
            }
        }

        /// <summary>
        /// Drops p onto the plane along the normal. Origin (0,0,0), normal Z and p = (2,3,5) give d
        /// = 5 and the point (2,3,0).
        /// </summary>
        public static Autodesk.Revit.DB.XYZ ProjectOnto(Autodesk.Revit.DB.Plane plane, Autodesk.Revit.DB.XYZ p)
        {
            var d = SignedDistanceTo(plane, p);
            return p - d * plane.Normal;
        }

        /// <summary>
        /// Expresses the projected point in the plane's own 2D axes by dotting its offset from the
        /// origin with XVec and YVec. The example above gives (2,3) when XVec is X and YVec is Y.
        /// </summary>
        public static Autodesk.Revit.DB.UV ProjectInto(Autodesk.Revit.DB.Plane plane, Autodesk.Revit.DB.XYZ p)
        {
            var q = ProjectOnto(plane, p);
            var o = plane.Origin;
            var oq = q - o; var x = plane.XVec;
            var y = plane.YVec;
            var px = oq.DotProduct(x); var py = oq.DotProduct(y);
            return new Autodesk.Revit.DB.UV(px, py);
        }

        /// <summary>
        /// Positive on the side the normal points to, negative on the other side. The result is a
        /// true distance because Revit plane normals are unit vectors.
        /// </summary>
        public static double SignedDistanceTo(Autodesk.Revit.DB.Plane plane, Autodesk.Revit.DB.XYZ p)
        {
            var v = p - plane.Origin;
            return plane.Normal.DotProduct(v);
        }
    }
}
