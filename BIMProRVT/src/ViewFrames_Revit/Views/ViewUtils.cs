/*
 * Provides the view helpers for framing spool assemblies in Revit: lookups for views, templates
 * and scale labels, direction tables for standard orientations, and routines that turn section
 * viewer markers and 3D views to follow an assembly's dominant horizontal direction. For sections,
 * GetElementDirections turns each spool element into plan directions from its connectors.
 * getPrimaryDirection buckets those directions and picks a winner, getPerpendicularAngle turns it
 * into a signed angle, and RotateView turns the viewer element about a vertical axis. The
 * isometric path buckets the same directions but reorients the 3D view with OrientTo instead.
 * Methods that change the document, such as rotations, category hiding and viewport type setup,
 * need an open transaction from the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Families;
using ObroLix.Spools;
using BradeLia.Common.Enumerations;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;

namespace ViewFrames_Revit.Views
{
    /// <summary>
    /// Holds no state apart from the three static tables below, which are built when the class is
    /// first used and shared by every caller; none of the methods here change them.
    /// </summary>
    internal class ViewUtils
    {
        /// <summary>
        /// Maps each standard orientation to the up vector of an up/right pair; ViewRightDirections
        /// holds the matching right vector under the same key.
        /// </summary>
        public static Dictionary<ViewFrames.ViewOrientation, XYZ> ViewUpDirections =
            getViewUpDirections();

        /// <summary>
        /// Right vectors matching ViewUpDirections entry by entry; both tables cover the same ten
        /// orientations.
        /// </summary>
        public static Dictionary<ViewFrames.ViewOrientation, XYZ> ViewRightDirections =
            getViewRightDirections();

        /// <summary>
        /// Keyed by the integer scale denominator stored in View.Scale (for example 48) and valued
        /// with the imperial label for that scale; the scale-stepping methods below search these
        /// keys.
        /// </summary>
        public static Dictionary<int, string> ScaleDisplayNames = getScaleDisplayNames();

        /// <summary>
        /// Returns currentName unchanged when NamingUtils accepts it. Otherwise it strips the
        /// characters the validator reports and appends numbers while the result still matches
        /// another view's name, for at most 100 attempts.
        /// </summary>
        public static string GetNextValidViewName(Document doc, string currentName)
        {
            string retValue = currentName;

            if (!NamingUtils.IsValidName(currentName))
            {
                // Collects every view name in the document, templates included, because the
                // collector filters only by class; Distinct just trims the input before the set is
                // built.
                HashSet<string> existingNames = new HashSet<string>(
                    new FilteredElementCollector(doc)
                        .OfClass(typeof(View))
                        .Cast<View>()
                        .Select(p => p.Name)
                        .Distinct()
                );

                // Taking the current name out of the set means the stripped name is compared only
                // against names other than the one being replaced.
                if (existingNames.Contains(currentName))
                {
                    existingNames.Remove(currentName);
                }

                int maxLoop = 100;
                int loopCount = 0;

                // Remove here is an extension that takes the validator's invalid characters for
                // this name; the do-loop below works on this stripped string.
                retValue = currentName.Remove(
                    BradeLia.Net.Utilities.StringValidators.BradeLiaFabClient_NameValidator.GetInvalidChars(
                        currentName
                    )
                );

                // The first pass adds no suffix and only tests the stripped name. Each later pass
                // appends the counter to the current result rather than to the stripped base, so
                // "Pipe" clashing twice becomes "Pipe 1" and then "Pipe 1 2". The loop stops at
                // the first name not in the set, or after 100 passes even if the last name still
                // clashes.
                do
                {
                    if (loopCount != 0)
                    {
                        retValue = retValue + " " + loopCount.ToString();
                    }

                    loopCount++;
                } while (loopCount < maxLoop && existingNames.Contains(retValue));
            }

            return retValue;
        }

        /// <summary>
        /// Name wins over id: a non-blank name is tried first with an exact, case-sensitive match,
        /// and the id lookup runs only when no view had that name. Ids of zero or below count as
        /// not given, and null is returned when neither lookup matches.
        /// </summary>
        public static View GetView(IEnumerable<View> views, string viewName, int viewId)
        {
            View retVal = null;

            if (!string.IsNullOrWhiteSpace(viewName))
            {
                retVal = views.FirstOrDefault(p => p.Name == viewName);
            }

            if (retVal == null && viewId > 0)
            {
                retVal = views.FirstOrDefault(p => p.Id.GetValue_Integer() == viewId);
            }

            return retVal;
        }

        /// <summary>
        /// Filters to View3D before searching, so a name or id that belongs to a view of another
        /// type yields null instead of that view.
        /// </summary>
        public static View3D GetView3D(IEnumerable<View> views, string viewName, int viewId)
        {
            return GetView(views.Where(p => p is View3D).Cast<View3D>(), viewName, viewId)
                as View3D;
        }

        /// <summary>
        /// Same filtering as GetView3D, restricted to ViewSection instances.
        /// </summary>
        public static ViewSection GetViewSection(IEnumerable<View> views, string viewName, int viewId)
        {
            return GetView(views.Where(p => p is ViewSection).Cast<ViewSection>(), viewName, viewId)
                as ViewSection;
        }

        /// <summary>
        /// Isometric up vectors tilt upward and are unit length: each has horizontal components of
        /// ±√6/6 ≈ 0.408 and a vertical component of √6/3 ≈ 0.816, and 1/6 + 1/6 + 4/6 = 1.
        /// Elevations use world Z as up, while Top and Bottom use world Y.
        /// </summary>
        static Dictionary<ViewFrames.ViewOrientation, XYZ> getViewUpDirections()
        {
            return new Dictionary<ViewFrames.ViewOrientation, XYZ>()
            {
                { ViewFrames.ViewOrientation.IsoSE, new XYZ(-Math.Sqrt(6) / 6, Math.Sqrt(6) / 6, Math.Sqrt(6) / 3) },
                { ViewFrames.ViewOrientation.IsoSW, new XYZ(Math.Sqrt(6) / 6, Math.Sqrt(6) / 6, Math.Sqrt(6) / 3) },
                { ViewFrames.ViewOrientation.IsoNW, new XYZ(Math.Sqrt(6) / 6, -Math.Sqrt(6) / 6, Math.Sqrt(6) / 3) },
                { ViewFrames.ViewOrientation.IsoNE, new XYZ(-Math.Sqrt(6) / 6, -Math.Sqrt(6) / 6, Math.Sqrt(6) / 3) },
                { ViewFrames.ViewOrientation.Front, XYZ.BasisZ },
                { ViewFrames.ViewOrientation.Right, XYZ.BasisZ },
                { ViewFrames.ViewOrientation.Back, XYZ.BasisZ },
                { ViewFrames.ViewOrientation.Left, XYZ.BasisZ },
                { ViewFrames.ViewOrientation.Top, XYZ.BasisY },
                { ViewFrames.ViewOrientation.Bottom, XYZ.BasisY }
            };
        }

        /// <summary>
        /// Every right vector here is perpendicular to its matching up vector. For IsoSE, with a =
        /// √6/6 and b = √2/2, (−a, a, 2a)·(b, b, 0) = −ab + ab = 0, and the other isometric pairs
        /// cancel the same way. Bottom uses −X against Top's +X.
        /// </summary>
        static Dictionary<ViewFrames.ViewOrientation, XYZ> getViewRightDirections()
        {
            return new Dictionary<ViewFrames.ViewOrientation, XYZ>()
            {
                { ViewFrames.ViewOrientation.IsoSE, new XYZ(Math.Sqrt(2) / 2, Math.Sqrt(2) / 2, 0) },
                { ViewFrames.ViewOrientation.IsoSW, new XYZ(Math.Sqrt(2) / 2, -Math.Sqrt(2) / 2, 0) },
                { ViewFrames.ViewOrientation.IsoNW, new XYZ(-Math.Sqrt(2) / 2, -Math.Sqrt(2) / 2, 0) },
                { ViewFrames.ViewOrientation.IsoNE, new XYZ(-Math.Sqrt(2) / 2, Math.Sqrt(2) / 2, 0) },
                { ViewFrames.ViewOrientation.Front, XYZ.BasisX },
                { ViewFrames.ViewOrientation.Right, XYZ.BasisY },
                { ViewFrames.ViewOrientation.Back, -XYZ.BasisX },
                { ViewFrames.ViewOrientation.Left, -XYZ.BasisY },
                { ViewFrames.ViewOrientation.Top, XYZ.BasisX },
                { ViewFrames.ViewOrientation.Bottom, -XYZ.BasisX }
            };
        }

        /// <summary>
        /// Keys are written in ascending order from 1 to 4800, and the next-scale lookups scan Keys
        /// in enumeration order, relying on it matching this order. Each key is model inches per
        /// paper inch: 48 is 1/4" per foot because 12 × 4 = 48, and 120 is 1" per 10 feet.
        /// </summary>
        static Dictionary<int, string> getScaleDisplayNames()
        {
            return new Dictionary<int, string>()
            {
                { 1, "12\" = 1'-0\"" },
                { 2, "6\" = 1'-0\"" },
                { 4, "3\" = 1'-0\"" },
                { 8, "1 1/2\" = 1'-0\"" },
                { 12, "1\" = 1'-0\"" },
                { 16, "3/4\" = 1'-0\"" },
                { 24, "1/2\" = 1'-0\"" },
                { 32, "3/8\" = 1'-0\"" },
                { 48, "1/4\" = 1'-0\"" },
                { 64, "3/16\" = 1'-0\"" },
                { 96, "1/8\" = 1'-0\"" },
                { 120, "1\" = 10'-0\"" },
                { 128, "3/32\" = 1'-0\"" },
                { 192, "1/16\" = 1'-0\"" },
                { 240, "1\" = 20'-0\"" },
                { 256, "3/64\" = 1'-0\"" },
                { 360, "1\" = 30'-0\"" },
                { 384, "1/32\" = 1'-0\"" },
                { 480, "1\" = 40'-0\"" },
                { 600, "1\" = 50'-0\"" },
                { 720, "1\" = 60'-0\"" },
                { 768, "1/64\" = 1'-0\"" },
                { 960, "1\" = 80'-0\"" },
                { 1200, "1\" = 100'-0\"" },
                { 1920, "1\" = 160'-0\"" },
                { 2400, "1\" = 200'-0\"" },
                { 3600, "1\" = 300'-0\"" },
                { 4800, "1\" = 400'-0\"" }
            };
        }

        /// <summary>
        /// Multiplies the outline's width and height by the scale denominator to get the extent at
        /// model size, with Z always zero. For example, an outline 0.5 wide at scale 48 gives 24 in
        /// the same length units.
        /// </summary>
        public static XYZ CalculateSizeOnView(View view)
        {
            return new XYZ(
                (view.Outline.Max.U - view.Outline.Min.U) * view.Scale,
                (view.Outline.Max.V - view.Outline.Min.V) * view.Scale,
                0
            );
        }

        /// <summary>
        /// Returns every View element, including templates and derived classes such as sheets and
        /// schedules; GetViewTemplates gives only templates.
        /// </summary>
        public static List<View> GetAllViews(Document doc)
        {
            return new FilteredElementCollector(doc)
                .OfClass(typeof(View))
                .OfType<View>()
                .ToList();
        }

        /// <summary>
        /// ViewDirection points toward the viewer, so its negation is the direction the view looks.
        /// AngleTo is unsigned, from 0 to π: looking along +Y gives 0 and along −Y gives π, while
        /// looking along +X or −X both give π/2. Project Y is used as north, and
        /// GetPlanTrueNorthAngle is not consulted.
        /// </summary>
        public static double GetElevationTrueNorthAngle(View view)
        {
            XYZ trueNorthDirection = XYZ.BasisY;
            XYZ viewOrientation = view.ViewDirection.Negate();

            return trueNorthDirection.AngleTo(viewOrientation);
        }

        /// <summary>
        /// Returns the first key larger than scale, which is the next smaller drawing size: 50
        /// gives 64, and 48 also gives 64 because an exact match is skipped. When no key is larger,
        /// FirstOrDefault on the int list yields 0 rather than null.
        /// </summary>
        public static int? GetNextLowestScale(int scale)
        {
            return ScaleDisplayNames
                .Keys.ToList()
                .FirstOrDefault(standardScale => standardScale > scale);
        }

        public static string GetNextLowestScaleDisplayName(int scale)
        {
            int? nextScale = GetNextLowestScale(scale);
            // Value never throws because GetNextLowestScale never returns null; its 0 result is
            // not a key, which is how the no-lower-scale case is detected.
            if (ScaleDisplayNames.ContainsKey(nextScale.Value))
            {
                return ScaleDisplayNames[nextScale.Value];
            }
            else
            {
                return "No lower scale exists!";
            }
        }

        /// <summary>
        /// Scans the keys from largest to smallest and returns the first one below scale, which is
        /// the next larger drawing size: 50 gives 48 and 48 gives 32. For a scale of 1 or less
        /// nothing qualifies and the result is 0.
        /// </summary>
        public static int? GetNextHighestScale(int scale)
        {
            return ScaleDisplayNames
                .Keys.Reverse()
                .ToList()
                .FirstOrDefault(standardScale => standardScale < scale);
        }

        public static string GetNextHighestScaleDisplayName(int scale)
        {
            int? nextScale = GetNextHighestScale(scale);
            // Uses the same 0 result as the lower-scale lookup: 0 is not a key, so the fallback
            // message is returned.
            if (ScaleDisplayNames.ContainsKey(nextScale.Value))
            {
                return ScaleDisplayNames[nextScale.Value];
            }
            else
            {
                return "No higher scale exists!";
            }
        }

        /// <summary>
        /// Reads the "Angle to True North" parameter of the first project base point as Revit's
        /// internal angle value in radians; if no parameter of that name is found, the result is 0.
        /// </summary>
        public static double GetPlanTrueNorthAngle(Document doc)
        {
            double retVal = 0;

            var point = new FilteredElementCollector(doc)
                .OfCategory(BuiltInCategory.OST_ProjectBasePoint)
                .Cast<BasePoint>()
                .FirstOrDefault();
            double? trueAngle = point.LookupParameter("Angle to True North")?.AsDouble();

            return trueAngle ?? retVal;
        }
        /// <summary>
        /// Each of these template helpers narrows GetViewTemplates to one view class and runs a
        /// fresh collector on every call.
        /// </summary>
        public static List<View3D> GetView3DTemplates(Document doc)
        {
            return GetViewTemplates(doc).Where(p => p is View3D).Cast<View3D>().ToList();
        }
        public static List<ViewSection> GetViewSectionTemplates(Document doc)
        {
            return GetViewTemplates(doc)
                .Where(p => p is ViewSection)
                .Cast<ViewSection>()
                .ToList();
        }
        public static List<ViewPlan> GetViewPlanTemplates(Document doc)
        {
            return GetViewTemplates(doc).Where(p => p is ViewPlan).Cast<ViewPlan>().ToList();
        }
        public static List<ViewSchedule> GetViewScheduleTemplates(Document doc)
        {
            return GetViewTemplates(doc)
                .Where(p => p is ViewSchedule)
                .Cast<ViewSchedule>()
                .ToList();
        }
        /// <summary>
        /// Returns a deferred sequence: the collector and the IsTemplate filter run each time the
        /// result is enumerated, so enumerating it twice queries the document twice.
        /// </summary>
        public static IEnumerable<View> GetViewTemplates(Document doc)
        {
            return new FilteredElementCollector(doc)
                .OfClass(typeof(View))
                .Cast<View>()
                .Where(p => p.IsTemplate);
        }

        /// <summary>
        /// Rotates a section whose viewer marker is collected from another view. A view-scoped
        /// collector only returns what that view shows, so elevation marks are first shown in
        /// referenceView before its OST_Viewers elements are collected. After rotation, elevation
        /// marks and the category cast from −2000537 are hidden there. If no marker matches, the
        /// method returns before either hiding step.
        /// </summary>
        public static void RotateSectionToAssemblyLength(ViewSection viewToRotate,
                                                         ViewSection referenceView,
                                                         SpoolAssembly spool,
                                                         ViewOrientationOptions orientation)
        {
            var doc = spool.Assembly.Document;
            referenceView.SetCategoryHidden(new ElementId(BuiltInCategory.OST_ElevationMarks), false);

            // The marker is taken to be the viewer whose Name and type id equal the section's own;
            // when several match, the first is used.
            var element = new FilteredElementCollector(doc, referenceView.Id)
                .OfCategory(BuiltInCategory.OST_Viewers)
                .ToList()
                .FirstOrDefault(
                    elt =>
                        elt.Name == viewToRotate.Name
                        && elt.GetTypeId() == viewToRotate.GetTypeId()
                );

            if (element == null)
            {
                return;
            }
            RotateSectionToAssemblyLength(viewToRotate, element, spool, orientation);
            referenceView.SetCategoryHidden(new ElementId(BuiltInCategory.OST_ElevationMarks), true);
            referenceView.SetCategoryHidden(new ElementId((BuiltInCategory)(-2000537)), true);
        }

        /// <summary>
        /// Finds the marker in the section's own view instead. The crop box is shown and the
        /// document regenerated before the view-scoped collector runs, because that collector only
        /// sees what the view currently displays. Afterwards the crop box is hidden again and the
        /// category cast from −2000537 is hidden in the section.
        /// </summary>
        public static void RotateSectionToAssemblyLength(ViewSection viewToRotate,
                                                         SpoolAssembly spool,
                                                         ViewOrientationOptions orientation)
        {
            var doc = spool.Assembly.Document;
            viewToRotate.CropBoxVisible = true;
            doc.Regenerate();
            var element = new FilteredElementCollector(doc, viewToRotate.Id)
                .OfCategory(BuiltInCategory.OST_Viewers)
                .ToList()
                .FirstOrDefault(
                    elt =>
                        elt.Name == viewToRotate.Name
                        && elt.GetTypeId() == viewToRotate.GetTypeId()
                );

            // element may be null here; the core overload's guard then returns without rotating,
            // and the crop box is still hidden afterwards.
            RotateSectionToAssemblyLength(viewToRotate, element, spool, orientation);
            viewToRotate.CropBoxVisible = false;
            viewToRotate.SetCategoryHidden(new ElementId((BuiltInCategory)(-2000537)), true);
        }

        /// <summary>
        /// Regenerates first so the geometry read by the orientation code is current, then orients
        /// the 3D view and recentres the camera target where Revit allows it.
        /// </summary>
        public static void RotateIsometricToAssemblyLength(View3D viewToRotate,
                                                           SpoolAssembly spool,
                                                           ViewOrientationOptions orientation)
        {
            var doc = spool.Assembly.Document;
            doc.Regenerate();
            RotateIsometricToAssemblyLengthWithOrientation(viewToRotate, spool, orientation);
            if (viewToRotate.CanResetCameraTarget())
            {
                viewToRotate.ResetCameraTarget();
            }
        }

        /// <summary>
        /// Turns a section's marker about a vertical axis through spool.Center relative to a given
        /// direction, without using the element-direction buckets. Crop box handling and category
        /// hiding match the single-view RotateSectionToAssemblyLength overload.
        /// </summary>
        public static void RotateSectionToViewDirection(ViewSection viewToRotate,
                                                        SpoolAssembly spool,
                                                        XYZ direction)
        {
            var doc = spool.Assembly.Document;
            viewToRotate.CropBoxVisible = true;
            doc.Regenerate();
            var element = new FilteredElementCollector(doc, viewToRotate.Id)
                .OfCategory(BuiltInCategory.OST_Viewers)
                .ToList()
                .FirstOrDefault(
                    elt =>
                        elt.Name == viewToRotate.Name
                        && elt.GetTypeId() == viewToRotate.GetTypeId()
                );

            // A vertical unbound axis through the spool center, so only plan rotation happens
            // here.
            Line line = Line.CreateUnbound(spool.Center, XYZ.BasisZ);
            // AngleTo is unsigned, from 0 to π, so angle lies between π and 2π and pct between 1
            // and 2. pct is whole only when the view already points along direction or exactly
            // against it.
            double angle = viewToRotate.ViewDirection.AngleTo(direction) + Math.PI;
            double pct = Math.Abs(angle / Math.PI);
            int pctWhole = Convert.ToInt32(pct);
            // The tolerance keeps float noise from rotating a view that is already aligned. With no
            // matching viewer element there is nothing to rotate, and the crop box is still hidden.
            if (element != null && Math.Abs(pct - pctWhole) > 0.000000001)
            {
                // Convert.ToInt32 rounds half to even, so a pct of 1.5 or more rotates by the bare
                // AngleTo, while a lower pct rotates by AngleTo plus π. For example, AngleTo = π/2
                // gives pct 1.5, pctWhole 2 and a rotation of π/2, and AngleTo = π/4 gives pct
                // 1.25, pctWhole 1 and a rotation of 5π/4.
                if (pctWhole > 1)
                {
                    element.Location.Rotate(line, angle - Math.PI);
                }
                else
                {
                    element.Location.Rotate(line, angle);
                }
            }
            viewToRotate.CropBoxVisible = false;
            viewToRotate.SetCategoryHidden(new ElementId((BuiltInCategory)(-2000537)), true);
        }

        /// <summary>
        /// Core section rotation. It returns without change when the viewer is missing, has no
        /// category, is not in OST_Viewers, or when orientation is NoOrientation. Otherwise it
        /// takes the spool's primary plan direction, converts it to an angle for this view and
        /// option, and rotates the viewer about the assembly's bounding-box center.
        /// </summary>
        public static void RotateSectionToAssemblyLength(ViewSection viewToRotate,
                                                         Element viewer,
                                                         SpoolAssembly spool,
                                                         ViewOrientationOptions orientation)
        {
            if (viewer == null
                || viewer.Category == null
                || viewer.Category.Id.GetValue_Integer()
                    != (int)BuiltInCategory.OST_Viewers
                || orientation == ViewOrientationOptions.NoOrientation)
            {
                return;
            }

            var doc = spool.Assembly.Document;
            var primaryDirection = getPrimaryDirection(spool.SpoolElements.ToList(), doc);
            // With no usable element directions the primary direction comes back as BasisX, so
            // such a spool is still aligned against X.
            if (primaryDirection != null)
            {
                var angle = getPerpendicularAngle(
                    primaryDirection,
                    viewToRotate.ViewDirection,
                    orientation
                );
                RotateView(viewer, spool, angle);
            }
        }

        /// <summary>
        /// Public wrapper over getPrimaryDirection for the whole spool; it never returns null.
        /// </summary>
        public static XYZ GetPrimaryDirection(SpoolAssembly spool)
        {
            var doc = spool.Assembly.Document;
            return getPrimaryDirection(spool.SpoolElements.ToList(), doc);
        }

        /// <summary>
        /// Buckets every direction from GetElementDirections: a direction joins each existing
        /// bucket whose key is within the application's AngleTolerance, or starts a new bucket
        /// keyed by itself. The winner is the bucket whose elements have the largest summed
        /// bounding-box diagonal, and ties go to the bucket with fewer elements. BasisX is returned
        /// when no element gave a direction.
        /// </summary>
        static XYZ getPrimaryDirection(List<ObroLix.HELPERS.BIMProElement_Revit> elements,
                                       Document doc)
        {
            var directionSort = new List<Tuple<XYZ, List<ObroLix.HELPERS.BIMProElement_Revit>>>();
            foreach (ObroLix.HELPERS.BIMProElement_Revit elt in elements)
            {
                var eltDirections = GetElementDirections(elt);
                foreach (var direction in eltDirections)
                {
                    var addedToSort = false;
                    foreach (var dirInSort in directionSort)
                    {
                        // There is no break, so a direction close to two bucket keys joins both; a
                        // key never moves from the first direction that created it.
                        if (dirInSort.Item1.IsAlmostEqualTo(direction, doc.Application.AngleTolerance))
                        {
                            dirInSort.Item2.Add(elt);
                            addedToSort = true;
                        }
                    }

                    if (!addedToSort)
                    {
                        directionSort.Add(
                            new Tuple<XYZ, List<ObroLix.HELPERS.BIMProElement_Revit>>(
                                direction,
                                new List<ObroLix.HELPERS.BIMProElement_Revit>() { elt }
                            )
                        );
                    }
                }
            }

            XYZ result = null;
            if (directionSort != null && directionSort.Count > 0)
            {
                // Example: a pipe about 10 ft long running along X reports −Y and +Y. If three
                // fittings each report −Y with box diagonals of 1 ft, −Y scores about 13 against
                // about 10 for +Y, and −Y wins.
                result = directionSort
                    .OrderByDescending(
                        p =>
                            p.Item2.Sum(
                                a =>
                                    a.Bounds.AsBradeLiaBBox().Size.Length()
                            )
                    )
                    .ThenBy(p => p.Item2.Count)
                    .First()
                    .Item1;
            }

            return result ?? XYZ.BasisX;
        }

        /// <summary>
        /// Computes the signed plan rotation for the viewer, and a view whose direction is +Z is
        /// treated like a plan. The target axis normally comes from getNearestAxis. Only when that
        /// is null does the fallback apply: the nearer of ±Y for plan-like views, otherwise the
        /// view direction itself.
        /// </summary>
        static double getPerpendicularAngle(XYZ primaryDirection,
                                            XYZ viewDirection,
                                            ViewOrientationOptions orientation)
        {
            var isPlanViewAlike = viewDirection.IsAlmostEqualTo(XYZ.BasisZ);
            XYZ idealVectorForMainPerpendicular = null;
            // The ±Y choice is also computed for VerticalOnSheet, but only plan-like views use it
            // as the fallback.
            if ((isPlanViewAlike || orientation == ViewOrientationOptions.VerticalOnSheet))
            {
                idealVectorForMainPerpendicular = primaryDirection
                    .GetNearestDirection(new List<XYZ>() { XYZ.BasisY, -XYZ.BasisY });
            }
            XYZ type = isPlanViewAlike
                ? idealVectorForMainPerpendicular
                : (viewDirection);


            // getNearestAxis returns null only for plan-like views whose option
            // getPlanViewNearestAxis does not handle.
            XYZ planViewType = getNearestAxis(primaryDirection, orientation, isPlanViewAlike) ?? type;

            // AngleOnPlaneTo measures counterclockwise about Z from 0 to 2π, and the result is
            // negated. For a primary direction 30° from +X with target +X it gives 330°, returned
            // as −330°, which as a rotation equals +30°. A primary direction already on its target
            // gives 0.
            return -primaryDirection.AngleOnPlaneTo(planViewType, XYZ.BasisZ);
        }

        /// <summary>
        /// Angles no larger than the application's AngleTolerance are skipped. The axis is vertical
        /// through the center of the assembly's element bounding box, which may differ from the
        /// spool.Center used by RotateSectionToViewDirection.
        /// </summary>
        static void RotateView(Element viewer, SpoolAssembly spool, double angleToRotate)
        {
            if (Math.Abs(angleToRotate) > spool.Assembly.Document.Application.AngleTolerance)
            {
                var rotationAxis = Line.CreateUnbound(
                    GeometryUtils_4_4_2_2.GetBBoxCenter(spool.Assembly.GetAssemblyElementsBBox()),
                    XYZ.BasisZ
                );
                viewer.Location.Rotate(rotationAxis, angleToRotate);
            }
        }

        /// <summary>
        /// Plan-like views follow the orientation option; all other views snap to the nearest of ±X
        /// and ±Y.
        /// </summary>
        static XYZ getNearestAxis(XYZ primaryDirection,
                                  ViewOrientationOptions orientation,
                                  bool isPlanViewAlike)

        {
            if (isPlanViewAlike)
            {
                return getPlanViewNearestAxis(primaryDirection, orientation);
            }
            else
            {
                return getNearestAxisDirection(primaryDirection);
            }
        }

        static XYZ getNearestAxisDirection(XYZ vector)
        {
            return vector.GetNearestDirection(
                new List<XYZ>()
                {
                    XYZ.BasisX,
                    -XYZ.BasisX,
                    XYZ.BasisY,
                    -XYZ.BasisY
                }
            );
        }

        /// <summary>
        /// HorizontalFlat and PerpendicularElevation allow any of the four plan axes, while
        /// VerticalOnSheet allows only ±X. Any other option returns null, and getPerpendicularAngle
        /// then uses its ±Y fallback.
        /// </summary>
        static XYZ getPlanViewNearestAxis(XYZ primaryDirection,
                                          ViewOrientationOptions orientation)
        {
            switch (orientation)
            {
                case ViewOrientationOptions.HorizontalFlat:
                case ViewOrientationOptions.PerpendicularElevation:
                    return getNearestAxisDirection(primaryDirection);

                case ViewOrientationOptions.VerticalOnSheet:
                    return primaryDirection
                        .GetNearestDirection(new List<XYZ>() { XYZ.BasisX, -XYZ.BasisX });
            }

            return null; //should never get here
        }

        /// <summary>
        /// Picks the bucketed direction with the most element entries, counted rather than weighted
        /// by size as in getPrimaryDirection. It builds a basis from that direction at the spool
        /// center and hands OrientTo the negated result of BasisZ.GetNearestParallelDirection over
        /// the summed basis axes. With no directions at all the view is left untouched.
        /// </summary>
        public static void RotateIsometricToAssemblyLengthWithOrientation(View3D viewToRotate,
                                                                          SpoolAssembly spool,
                                                                          ViewOrientationOptions orientation)
        {
            var doc = spool.Assembly.Document;
            var directionSort = new List<Tuple<XYZ, List<ObroLix.HELPERS.BIMProElement_Revit>>>();
            foreach (ObroLix.HELPERS.BIMProElement_Revit elt in spool.SpoolElements)
            {
                var eltDirections = GetElementDirections(elt);
                foreach (var direction in eltDirections)
                {
                    var addedToSort = false;
                    foreach (var dirInSort in directionSort)
                    {
                        // Uses the same bucketing as getPrimaryDirection: there is no break, so a
                        // direction can join several buckets.
                        if (dirInSort.Item1.IsAlmostEqualTo(direction, doc.Application.AngleTolerance))
                        {
                            dirInSort.Item2.Add(elt);
                            addedToSort = true;
                        }
                    }

                    if (!addedToSort)
                    {
                        directionSort.Add(
                            new Tuple<XYZ, List<ObroLix.HELPERS.BIMProElement_Revit>>(
                                direction,
                                new List<ObroLix.HELPERS.BIMProElement_Revit>() { elt }
                            )
                        );
                    }
                }
            }

            XYZ directionToUse = null;
            if (directionSort != null && directionSort.Count > 0)
            {
                // Ties keep the bucket created first, because OrderByDescending is a stable sort.
                directionToUse = directionSort
                    .OrderByDescending(p => p.Item2.Count)
                    .FirstOrDefault()
                    .Item1;
            }

            if (directionToUse != null)
            {
                VectorBasis_Revit newBasis = new VectorBasis_Revit(
                    directionToUse,
                    spool.Center
                );
                var xAxis = newBasis.X;
                // VerticalOnSheet and PerpendicularElevation flip the outward axis, which changes
                // the diagonal the summed vector points along and so the resulting view direction.
                var zAxis = orientation == ViewOrientationOptions.VerticalOnSheet
                            || orientation
                                == ViewOrientationOptions.PerpendicularElevation
                    ? newBasis.OutwardDirection.Negate()
                    : newBasis.OutwardDirection;
                var yAxis = newBasis.UpwardDirection;

                var newViewZDirection = -Autodesk.Revit.DB.XYZ.BasisZ
                            .GetNearestParallelDirection(xAxis + zAxis + yAxis);
                viewToRotate.OrientTo(newViewZDirection);
            }
        }
        /// <summary>
        /// A null view is left alone. A locked view is unlocked before it is reoriented and locked
        /// again afterwards with the resulting orientation.
        /// </summary>
        public static void ResetIsoViewOrientation(View3D _isoView)
        {
            if (_isoView != null)
            {
                var isLocked = _isoView.HasBeenLocked();
                if (isLocked)
                {
                    _isoView.Unlock();
                }
                // The two reversals end on the starting direction, so the net view direction is
                // unchanged while OrientTo still runs twice. CanResetCameraTarget guards the reset
                // because not every view permits it.
                _isoView.OrientTo(_isoView.ViewDirection.Negate());
                _isoView.OrientTo(_isoView.ViewDirection.Negate());
                if(_isoView.CanResetCameraTarget())
                {
                    _isoView.ResetCameraTarget();
                }
                if (isLocked)
                {
                    _isoView.SaveOrientationAndLock();
                }
            }
        }

        /// <summary>
        /// Reduces one spool element to horizontal directions from its connectors, with separate
        /// rules for straights, elbows, olets or taps, and tees or wyes; other form types give
        /// nothing. The result is empty for elements without connector data, ignorable elements,
        /// straights shorter than ShortCurveTolerance, vertical straights, and fittings whose
        /// connector faces are all missing or horizontal.
        /// </summary>
        internal static List<XYZ> GetElementDirections(BIMProElement_Revit elt)
        {
            var results = new List<XYZ>();
            Document _doc = elt.Element.Document;
            if (elt.ConnectorDatas != null && elt.ConnectorDatas.Count > 0)
            {
                if (elt.IsIgnorable)
                {
                    return results;
                }
                var connectors = elt.ConnectorDatas
                    .OfType<ConnectorData_Revit>()
                    .Select(p => p.Connector)
                    .ToList();
                if (elt.IsStraight)
                {
                    // The first and last connectors define the run. When they are at most
                    // ShortCurveTolerance apart no bound line can be made, so nothing is reported.
                    if (connectors.First().Origin.DistanceTo(connectors.Last().Origin) <= _doc.Application.ShortCurveTolerance)
                    {
                        return results;
                    }
                    Line line = Line.CreateBound(
                        connectors.First().Origin,
                        connectors.Last().Origin
                    );
                    // Vertical runs have no plan direction and are dropped.
                    if (
                        line.Direction.IsAlmostEqualTo(
                            XYZ.BasisZ,
                            _doc.Application.AngleTolerance
                        )
                        || line.Direction.IsAlmostEqualTo(
                            XYZ.BasisZ.Negate(),
                            _doc.Application.AngleTolerance
                        )
                    )
                    {
                        return results;
                    }
                    else
                    {
                        // The run is flattened to XY, normalized and crossed with Z, so the
                        // element reports the plan perpendicular of its run in both senses: a run
                        // along +X gives (0, −1, 0) and (0, 1, 0).
                        var eltDirection = new XYZ(
                            line.Direction.X,
                            line.Direction.Y,
                            0
                        ).Normalize().CrossProduct(XYZ.BasisZ);
                        results.Add(eltDirection);
                        results.Add(eltDirection.Negate());
                    }
                }
                else if (elt.FormType == FormType.Elbow)
                {
                    // Each connector whose face, found by GetFaceByCoord at its origin, is not
                    // horizontal yields its flattened normal n and n × Z. The first such connector
                    // seeds foundDirections with both, and each later one adds whichever of its
                    // two vectors matches a seeded one. Normals +X then +Y seed {+X, −Y}, then
                    // give +Y and +X, so the result is [+X].
                    List<XYZ> foundDirections = new List<XYZ>();

                    XYZ _firstDirection = null;
                    XYZ _perpDirection = null;
                    foreach (var c in connectors)
                    {
                        PlanarFace connectorFace = GeometryUtils_4_4_2_2.GetFaceByCoord(
                            elt.Geometry.Where(p => p is Solid).Cast<Solid>(),
                            c.Origin
                        );
                        // A null or horizontal face makes that connector contribute nothing.
                        if (
                            connectorFace != null
                            && !connectorFace.FaceNormal.IsAlmostEqualTo(
                                XYZ.BasisZ,
                                _doc.Application.AngleTolerance
                            )
                            && !connectorFace.FaceNormal.IsAlmostEqualTo(
                                XYZ.BasisZ.Negate(),
                                _doc.Application.AngleTolerance
                            )
                        )
                        {
                            var newDirection = new XYZ(
                                connectorFace.FaceNormal.X,
                                connectorFace.FaceNormal.Y,
                                0
                            ).Normalize();
                            _firstDirection = newDirection;
                            _perpDirection = newDirection.CrossProduct(XYZ.BasisZ);
                            if (foundDirections.Count == 0)
                            {
                                foundDirections.Add(_firstDirection);
                                foundDirections.Add(_perpDirection);
                            }
                            else
                            {
                                if (
                                    foundDirections.Any(
                                        p => p.IsAlmostEqualTo(_firstDirection, _doc.Application.AngleTolerance)
                                    )
                                )
                                {
                                    results.Add(_firstDirection);
                                }
                                if (
                                    foundDirections.Any(
                                        p => p.IsAlmostEqualTo(_perpDirection, _doc.Application.AngleTolerance)
                                    )
                                )
                                {
                                    results.Add(_perpDirection);
                                }
                            }
                        }
                    }

                    //don't have the result, get the last found pair
                    if (results.Count == 0 && _perpDirection != null)
                    {
                        results.Add(_perpDirection);
                    }
                }
                else if (elt.IsOLetOrTap)
                {
                    // Olet or tap rule: each connector that is not skipped and has a
                    // non-horizontal face adds its flattened normal crossed with Z. A connector is
                    // skipped when its deciding connected reference, owned by an element outside
                    // InvalidCatsForCalcs, is a curve connector.
                    foreach (Connector c in connectors)
                    {
                        var skipForAcceptableCheck = false;
                        foreach (Connector connectedConnector in c.AllRefs)
                        {
                            if (
                                connectedConnector.Owner.Category != null
                                && !CategoryHelpers.InvalidCatsForCalcs.Contains(
                                    (BuiltInCategory)connectedConnector.Owner.Category.Id
                                        .GetValue_Integer()
                                )
                            )
                            {
                                // The flag is overwritten on each qualifying reference, so only
                                // the last such reference decides whether this connector is
                                // skipped.
                                skipForAcceptableCheck =
                                    connectedConnector.ConnectorType
                                    == ConnectorType.Curve;
                            }
                        }
                        if (!skipForAcceptableCheck)
                        {
                            PlanarFace connectorFace = GeometryUtils_4_4_2_2.GetFaceByCoord(
                                elt.Geometry.Where(p => p is Solid).Cast<Solid>(),
                                c.Origin
                            );
                            if (
                                connectorFace != null
                                && !connectorFace.FaceNormal.IsAlmostEqualTo(
                                    XYZ.BasisZ,
                                    _doc.Application.AngleTolerance
                                )
                                && !connectorFace.FaceNormal.IsAlmostEqualTo(
                                    XYZ.BasisZ.Negate(),
                                    _doc.Application.AngleTolerance
                                )
                            )
                            {
                                var direction = new XYZ(
                                    connectorFace.FaceNormal.X,
                                    connectorFace.FaceNormal.Y,
                                    0
                                ).Normalize();
                                // Only the perpendicular of each face normal is added, not the
                                // normal itself.
                                results.Add(
                                    direction.CrossProduct(XYZ.BasisZ)
                                );
                            }
                        }
                    }
                }
                else if (elt.IsTeeOrWye)
                {
                    // First pass of the tee or wye rule: the run axis is the first connector
                    // direction that has an identical or opposite partner among the other
                    // connectors. Here IsAlmostEqualTo uses its default tolerance rather than
                    // AngleTolerance.
                    XYZ primaryAxis = null;
                    foreach (Connector c in connectors)
                    {
                        PlanarFace tConnFace = GeometryUtils_4_4_2_2.GetFaceByCoord(
                            elt.Geometry.Where(p => p is Solid).Cast<Solid>(),
                            c.Origin
                        );
                        if (
                            tConnFace != null
                            && !tConnFace.FaceNormal.IsAlmostEqualTo(
                                XYZ.BasisZ,
                                _doc.Application.AngleTolerance
                            )
                            && !tConnFace.FaceNormal.IsAlmostEqualTo(
                                XYZ.BasisZ.Negate(),
                                _doc.Application.AngleTolerance
                            )
                        )
                        {
                            var tConnDirection = new XYZ(
                                tConnFace.FaceNormal.X,
                                tConnFace.FaceNormal.Y,
                                0
                            ).Normalize();
                            XYZ otherDirection = null;
                            foreach (Connector otherConn in connectors)
                            {
                                if (c.Id != otherConn.Id)
                                {
                                    PlanarFace otherConnFace =
                                        GeometryUtils_4_4_2_2.GetFaceByCoord(
                                            elt.Geometry
                                                .Where(p => p is Solid)
                                                .Cast<Solid>(),
                                            otherConn.Origin
                                        );
                                    if (
                                        otherConnFace != null
                                        && !otherConnFace.FaceNormal.IsAlmostEqualTo(
                                            XYZ.BasisZ,
                                            _doc.Application.AngleTolerance
                                        )
                                        && !otherConnFace.FaceNormal.IsAlmostEqualTo(
                                            XYZ.BasisZ.Negate(),
                                            _doc.Application.AngleTolerance
                                        )
                                    )
                                    {
                                        otherDirection = new XYZ(
                                            otherConnFace.FaceNormal.X,
                                            otherConnFace.FaceNormal.Y,
                                            0
                                        ).Normalize();
                                        // The primaryAxis == null test keeps the first match, so
                                        // later matching connectors leave it unchanged.
                                        if (
                                            (tConnDirection.IsAlmostEqualTo(otherDirection)
                                            || tConnDirection.IsAlmostEqualTo(
                                                otherDirection.Negate()
                                            ))
                                            && primaryAxis == null
                                        )
                                        {
                                            primaryAxis = tConnDirection;
                                            break;
                                        }
                                    }
                                }
                            }
                            // A connector whose other connectors all have missing or horizontal
                            // faces becomes the run axis if none is set yet.
                            if (otherDirection == null && primaryAxis == null)
                            {
                                primaryAxis = tConnDirection;
                            }
                        }
                    }
                    {
                        // Second pass: perpDirection becomes the first connector direction that is
                        // neither along nor against primaryAxis, provided some other connector has
                        // a usable face. Only this connector's own direction is compared, and
                        // finding the other connector just ends the inner loop.
                        XYZ perpDirection = null;
                        foreach (Connector c in connectors)
                        {
                            PlanarFace tConnFace = GeometryUtils_4_4_2_2.GetFaceByCoord(
                                elt.Geometry.Where(p => p is Solid).Cast<Solid>(),
                                c.Origin
                            );
                            if (
                                tConnFace != null
                                && !tConnFace.FaceNormal.IsAlmostEqualTo(
                                    XYZ.BasisZ,
                                    _doc.Application.AngleTolerance
                                )
                                && !tConnFace.FaceNormal.IsAlmostEqualTo(
                                    XYZ.BasisZ.Negate(),
                                    _doc.Application.AngleTolerance
                                )
                            )
                            {
                                var tConnDirection = new XYZ(
                                    tConnFace.FaceNormal.X,
                                    tConnFace.FaceNormal.Y,
                                    0
                                ).Normalize();
                                var alreadyAdded = false;
                                foreach (Connector otherConn in connectors)
                                {
                                    if (c.Id != otherConn.Id)
                                    {
                                        PlanarFace otherConnFace =
                                            GeometryUtils_4_4_2_2.GetFaceByCoord(
                                                elt.Geometry
                                                    .Where(p => p is Solid)
                                                    .Cast<Solid>(),
                                                otherConn.Origin
                                            );
                                        if (
                                            otherConnFace != null
                                            && !otherConnFace.FaceNormal.IsAlmostEqualTo(
                                                XYZ.BasisZ,
                                                _doc.Application.AngleTolerance
                                            )
                                            && !otherConnFace.FaceNormal.IsAlmostEqualTo(
                                                XYZ.BasisZ.Negate(),
                                                _doc.Application.AngleTolerance
                                            )
                                        )
                                        {
                                            alreadyAdded = primaryAxis != null
                                                       && (tConnDirection.IsAlmostEqualTo(primaryAxis)
                                                       || tConnDirection.IsAlmostEqualTo(
                                                           primaryAxis.Negate()
                                                       ));
                                            if (alreadyAdded)
                                            {
                                                break;
                                            }
                                            if (!alreadyAdded && perpDirection == null)
                                            {
                                                perpDirection = tConnDirection;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Example tee with run normals +X and −X and a branch at +Y: primaryAxis
                        // is +X and perpDirection is +Y. Since +X × Z = −Y and its negation
                        // matches +Y, the result is +Y, then +Y × Z = +X, then −X.
                        if (primaryAxis != null && perpDirection != null)
                        {
                            var otherCross = primaryAxis.CrossProduct(XYZ.BasisZ);
                            // A branch square to the run reports the branch direction and the run
                            // in both senses.
                            if (
                                otherCross.IsAlmostEqualTo(
                                    perpDirection,
                                    _doc.Application.AngleTolerance
                                )
                                || otherCross.Negate()
                                    .IsAlmostEqualTo(perpDirection, _doc.Application.AngleTolerance)
                            )
                            {
                                results.Add(perpDirection);
                                var secondaryAxis = perpDirection.CrossProduct(XYZ.BasisZ);
                                results.Add(secondaryAxis);
                                results.Add(secondaryAxis.Negate());
                            }
                            //Any direction along the plane
                            else if (perpDirection != null)
                            {
                                //axis at primary conn
                                results.Add(primaryAxis);
                                results.Add(primaryAxis.Negate());
                                var secondaryCross = primaryAxis.CrossProduct(XYZ.BasisZ);
                                // The run perpendicular is turned toward the side the angled
                                // branch points to.
                                var planarAngle = secondaryCross.DotProduct(perpDirection) < 0
                                    ? secondaryCross.Negate()
                                    : secondaryCross;
                                results.Add(planarAngle.Normalize());
                            }
                        }
                        else if (perpDirection != null)
                        {
                            // When only a branch direction was found, it is reported with the line
                            // across it in both senses.
                            results.Add(perpDirection);
                            var secondaryAxis = perpDirection.CrossProduct(XYZ.BasisZ);
                            results.Add(secondaryAxis);
                            results.Add(secondaryAxis.Negate());
                        }
                        else if (primaryAxis != null)
                        {
                            // When only the run was found, its two plan perpendiculars are
                            // reported, as for a straight.
                            var secondaryAxis = primaryAxis.CrossProduct(XYZ.BasisZ);
                            results.Add(secondaryAxis);
                            results.Add(secondaryAxis.Negate());
                        }
                    }
                }
            }

            // Vectors within AngleTolerance of ±X, ±Y or ±Z are replaced by the exact basis
            // vector, which keeps bucket keys in getPrimaryDirection exact. All others pass
            // through unchanged, and order and duplicates are kept.
            List<XYZ> retVal = new List<XYZ>();
            foreach (XYZ direction in results)
            {
                if (
                    direction.IsAlmostEqualTo(
                        XYZ.BasisX,
                        _doc.Application.AngleTolerance
                    )
                )
                {
                    retVal.Add(XYZ.BasisX);
                }
                else if (
                    direction.IsAlmostEqualTo(
                        XYZ.BasisY,
                        _doc.Application.AngleTolerance
                    )
                )
                {
                    retVal.Add(XYZ.BasisY);
                }
                else if (
                    direction.IsAlmostEqualTo(
                        XYZ.BasisZ,
                        _doc.Application.AngleTolerance
                    )
                )
                {
                    retVal.Add(XYZ.BasisZ);
                }
                else if (
                    direction.IsAlmostEqualTo(
                        XYZ.BasisX.Negate(),
                        _doc.Application.AngleTolerance
                    )
                )
                {
                    retVal.Add(XYZ.BasisX.Negate());
                }
                else if (
                    direction.IsAlmostEqualTo(
                        XYZ.BasisY.Negate(),
                        _doc.Application.AngleTolerance
                    )
                )
                {
                    retVal.Add(XYZ.BasisY.Negate());
                }
                else if (
                    direction.IsAlmostEqualTo(
                        XYZ.BasisZ.Negate(),
                        _doc.Application.AngleTolerance
                    )
                )
                {
                    retVal.Add(XYZ.BasisZ.Negate());
                }
                else
                {
                    retVal.Add(direction);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Lists the views placed on the sheet through its viewports, in collector order.
        /// </summary>
        internal static List<View> GetViewsOnSheet(ViewSheet viewSheet)
        {
            List<View> results = new List<View>();
            var doc = viewSheet.Document;
            var viewports = new FilteredElementCollector(doc, viewSheet.Id)
                .OfClass(typeof(Viewport))
                .Cast<Viewport>()
                .ToList();
            foreach (var viewport in viewports)
            {
                var view = doc.GetElement(viewport.ViewId) as View;
                results.Add(view);
            }

            return results;
        }

        /// <summary>
        /// Gives the viewport one of two managed types, titled or untitled, duplicating the first
        /// element type whose family name is "Viewport" when the managed type does not exist yet.
        /// The show-label value is written only at creation. The label line weight and the title
        /// family symbol are reapplied on every call, and both branches assign the same title
        /// family.
        /// </summary>
        public static void SetBimProViewportType(Viewport viewport, bool showTitle)
        {
            var doc = viewport.Document;
            // Types are matched by family name; First() below needs at least one such type
            // whenever a managed type must be created.
            var viewportTypes = new FilteredElementCollector(doc)
                .OfClass(typeof(ElementType))
                .Cast<ElementType>()
                .Where(p => p.FamilyName == "Viewport")
                .ToList();

            if (showTitle)
            {
                ElementType bimProVType = null;
                bimProVType = viewportTypes
                    .FirstOrDefault(p => p.Name == "FP Viewport");
                // Only a freshly duplicated type has its label switched on; an existing "FP
                // Viewport" keeps its current setting.
                if (bimProVType == null)
                {
                    bimProVType = viewportTypes.First().Duplicate("FP Viewport");
                    var showLineParam = bimProVType.get_Parameter(
                        BuiltInParameter.VIEWPORT_ATTR_SHOW_LABEL
                    );
                    if (
                        showLineParam != null
                        && !showLineParam.IsReadOnly
                        && showLineParam.AsInteger() != 1
                    )
                    {
                        showLineParam.Set(1);
                    }
                }

                // Each parameter write is guarded by null, read-only and current-value checks, so
                // repeated calls leave an already configured type unchanged.
                var lineStyleParam = bimProVType.get_Parameter(
                    BuiltInParameter.VIEWPORT_ATTR_LABEL_LINE_WEIGHT
                );
                if (
                    lineStyleParam != null
                    && !lineStyleParam.IsReadOnly
                    && lineStyleParam.AsInteger() != 0
                )
                {
                    lineStyleParam.Set(0);
                }

                var titleFamilyName = "FabPro_ViewTitle";
                // FamilyUtils resolves the title symbol from the file and family name, and it is
                // activated if needed before its id is written to the type.
                var fs = FamilyUtils.GetFamilySymbol(
                    doc,
                    titleFamilyName + ".rfa",
                    titleFamilyName
                );
                if (!fs.IsActive)
                {
                    fs.Activate();
                }

                var typeParam = bimProVType.get_Parameter(BuiltInParameter.SYMBOL_ID_PARAM);
                if (
                    typeParam != null
                    && !typeParam.IsReadOnly
                    && typeParam.AsElementId() != fs.Id
                )
                {
                    typeParam.Set(fs.Id);
                }

                // The viewport takes the managed type only after the type has been configured.
                viewport.ChangeTypeId(bimProVType.Id);

            }
            else
            {
                // The untitled branch mirrors the titled one, except that a new type gets its
                // label turned off.
                ElementType bimProVTypeTitleLess = null;
                bimProVTypeTitleLess = viewportTypes
                    .FirstOrDefault(p => p.Name == "FP Viewport - No Title");
                if (bimProVTypeTitleLess == null)
                {
                    bimProVTypeTitleLess = viewportTypes.First().Duplicate("FP Viewport - No Title");
                    var showLineParamTL = bimProVTypeTitleLess.get_Parameter(
                        BuiltInParameter.VIEWPORT_ATTR_SHOW_LABEL
                    );
                    if (
                        showLineParamTL != null
                        && !showLineParamTL.IsReadOnly
                        && showLineParamTL.AsInteger() != 0
                    )
                    {
                        showLineParamTL.Set(0);
                    }
                }


                var lineStyleParamTL = bimProVTypeTitleLess.get_Parameter(
                    BuiltInParameter.VIEWPORT_ATTR_LABEL_LINE_WEIGHT
                );
                if (
                    lineStyleParamTL != null
                    && !lineStyleParamTL.IsReadOnly
                    && lineStyleParamTL.AsInteger() != 0
                )
                {
                    lineStyleParamTL.Set(0);
                }

                var titleFamilyName = "FabPro_ViewTitle";
                var fs = FamilyUtils.GetFamilySymbol(
                    doc,
                    titleFamilyName + ".rfa",
                    titleFamilyName
                );
                if (!fs.IsActive)
                {
                    fs.Activate();
                }

                var typeParamTL = bimProVTypeTitleLess.get_Parameter(BuiltInParameter.SYMBOL_ID_PARAM);
                if (
                    typeParamTL != null
                    && !typeParamTL.IsReadOnly
                    && typeParamTL.AsElementId() != fs.Id
                )
                {
                    typeParamTL.Set(fs.Id);
                }

                viewport.ChangeTypeId(bimProVTypeTitleLess.Id);
            }
        }

        /// <summary>
        /// Removes the component of p along the normal, treating the normal as unit length. With
        /// origin (0,0,0), normal +Z and p = (3,4,5), the distance is 5 and the result is (3,4,0).
        /// </summary>
        public static XYZ ProjectOnto(Autodesk.Revit.DB.Plane plane, XYZ p)
        {
            double distance = SignedDistanceTo(plane, p);
            return p - (distance * plane.Normal);
        }

        /// <summary>
        /// Expresses the projected point in the plane's own axes by dotting its offset from the
        /// origin with XVec and YVec; the example above gives UV (3, 4) when XVec is X and YVec is
        /// Y.
        /// </summary>
        public static UV ProjectInto(Autodesk.Revit.DB.Plane plane, XYZ p)
        {
            XYZ q = ProjectOnto(plane, p);
            XYZ o = plane.Origin;
            XYZ oq = q - o;
            double x = oq.DotProduct(plane.XVec);
            double y = oq.DotProduct(plane.YVec);
            return new UV(x, y);
        }

        /// <summary>
        /// The result is positive on the side the normal points to, negative on the other side and
        /// zero on the plane, scaled by the normal's length.
        /// </summary>
        public static double SignedDistanceTo(Autodesk.Revit.DB.Plane plane, XYZ p)
        {
            XYZ v = p - plane.Origin;
            return plane.Normal.DotProduct(v);
        }
    }
}
