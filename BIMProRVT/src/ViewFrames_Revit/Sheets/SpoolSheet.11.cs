/*
 * Reads the annotations placed in a spool sheet's plan, elevation and isometric views into their
 * view wrapper objects. It also works out sheet coordinates for a logo, and collects, places and
 * positions schedules on the sheet. Each annotation reader collects the view's dimensions and
 * wraps each one in a definition. It then picks the sheet-level north arrow whose bounding box
 * touches the view's viewport, and finally gathers text notes and tags, keeping only the tags
 * whose name matches a fixed list. For schedules, (position, name) pairs are appended to
 * ScheduleTypes, and each placed schedule is created at the origin, measured, recorded in the
 * sheet grid and then moved to its computed point.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using ViewFrames.Enumerables;
using ViewFrames.Sheets;
using ViewFrames.Revit;
using ViewFrames.Bill_of_Materials;
using ViewFrames.Revit.Sheets;
using ViewFrames.Revit.Bill_of_Material;
using ViewFrames.Views;
using ViewFrames.Revit.Views;
using ViewFrames.Revit.Schedules;
using ViewFrames.Revit.Sheets.Settings;
using ViewFrames.Bill_of_Materials.TabSettings.Structures;
using ViewFrames.Schedules;
using ValteZo_Base.Settings;
using Dimensions_Revit.Annotations;
using ObroLix.Schedules;
using ViewFrames_Revit;
using ViewFrames_Revit.Views;
using ViewFrames_Revit.Enumerables;
using ViewFrames_Revit.Utility;
using ObroLix.HELPERS.Geometry;
using ObroLix.HELPERS.Families;
using ViewFrames_Revit.Schedules;
using ViewFrames_Revit.Sheets.Settings;
using Dimensions_Revit;

namespace ViewFrames_Revit.Sheets
{
    /// <summary>
    /// This is the Spool Sheet Class.
    /// </summary>
    internal partial class SpoolSheet
    {
        #region Plan Annotation Methods
        /// <summary>
        /// Fills the plan view's Dimensions, DimensionDefinitions, NorthArrow,
        /// DimensionToGridAnnotations, ContinuationTextNotes, SizeTags and NodeTags. When
        /// SketchableView or its View is null, none of these are assigned and earlier values stay
        /// as they were, but the sheet-level north arrow collector still runs.
        /// </summary>
        public static void ReadPlanViewAnnotations(ViewSheet viewSheet, ValteZoViewPlan planView)
        {
            #region String Definitions
            var _doc = viewSheet.Document;
            var _eIgnoreCase = StringComparison.InvariantCultureIgnoreCase;
            // Tags are matched on IndependentTag.Name with InvariantCultureIgnoreCase, so
            // "fabpro_meptag_jointmark" also matches. A tag whose name is in neither list lands in
            // neither SizeTags nor NodeTags.
            var _nodeTagFamilyNames = new List<string>() { "FabPro_MepTag_FittingMark", "FabPro_MepTag_JointMark", "FabPro_MepTag_StraightMark" };
            var _diameterTagFamilyNames = new List<string>() { "FabPro_MepTag_Size" };
            #endregion String Defintions

            #region Read Annotations
            //Get Dimensions
            if (planView.SketchableView != null && planView.SketchableView.View != null)
            {
                // A collector given a view id returns only elements visible in that view, so
                // dimensions from other views on the same sheet are not picked up.
                planView.Dimensions = new FilteredElementCollector(_doc, planView.SketchableView.View.Id)
                    .OfClass(typeof(Autodesk.Revit.DB.Dimension)).Cast<Autodesk.Revit.DB.Dimension>().ToList();
                // A new list replaces any earlier definitions, so a repeated call yields one
                // definition per current dimension, in collector order, instead of appending
                // duplicates.
                planView.DimensionDefinitions = new List<Dimensions_Revit.DimensionDefinition_4_4_2_2>();
                foreach (Autodesk.Revit.DB.Dimension currentDimension in planView.Dimensions)
                {
                    Dimensions_Revit.DimensionDefinition_4_4_2_2 dimDef = new Dimensions_Revit.DimensionDefinition_4_4_2_2(planView.SketchableView, currentDimension);
                    planView.DimensionDefinitions.Add(dimDef);
                }
            }


            //Get Top Level North Arrow           
            List<FamilyInstance> fInstPlan = new FilteredElementCollector(_doc, viewSheet.Id)
                .OfClass(typeof(FamilyInstance)).OfCategory(BuiltInCategory.OST_GenericAnnotation)
                .Cast<FamilyInstance>()
                .Where(inst => inst.Symbol.Name.Equals("FabPro_NorthArrow", _eIgnoreCase)).ToList();

            // The north arrow candidates come from the sheet, not from the view, so an arrow is
            // linked to a view only by position on the sheet. Candidates are matched on the type
            // name (Symbol.Name).
            if (planView.SketchableView != null && planView.SketchableView.View != null)
            {
                // With no matching instance on the sheet, NorthArrow keeps whatever value it
                // already had.
                if (fInstPlan.Count > 0)
                {
                    // The same tolerance is passed to all three outline tests below.
                    double tolerance = 0.08333333333333333;
                    Outline outline1 = planView.Viewport.GetBoxOutline();
                    foreach (FamilyInstance inst in fInstPlan)
                    {
                        // Both this bounding box and the viewport's box outline are in sheet
                        // coordinates, so the two outlines can be compared directly.
                        var boundingBox = inst.get_BoundingBox(viewSheet);
                        Outline outline2 = new Outline(boundingBox.Min, boundingBox.Max);

                        // An arrow counts if it overlaps the viewport or if either box contains
                        // the other. The first match in collector order wins, and break skips the
                        // rest, so with two arrows over one viewport only one is kept.
                        if (outline1.Intersects(outline2, tolerance) || outline1.ContainsOtherOutline(outline2, tolerance) || outline2.ContainsOtherOutline(outline1, tolerance))
                        {
                            planView.NorthArrow = inst;
                            break;
                        }
                    }
                }


                //Get Dimension to Grid Annotations
                var planViewAnnotations = new FilteredElementCollector(_doc, planView.SketchableView.View.Id)
                            .OfClass(typeof(FamilyInstance)).OfCategory(BuiltInCategory.OST_GenericAnnotation).Cast<FamilyInstance>().ToList();
                // This filter compares the family name (Symbol.FamilyName), unlike the north arrow
                // filter, which compares the type name.
                planView.DimensionToGridAnnotations = planViewAnnotations.Where(anno => anno.Symbol.FamilyName.Equals("FabPro_DistanceToGrid", _eIgnoreCase)).ToList();
                //Get Text Notes
                var textNotes = new FilteredElementCollector(_doc, planView.SketchableView.View.Id).OfClass(typeof(TextNote)).Cast<TextNote>().ToList();
                // Every text note in the view is taken as a continuation note; no filter on
                // content or type is applied.
                planView.ContinuationTextNotes = textNotes;
                //Get All Tags
                var planTags = new FilteredElementCollector(_doc, planView.SketchableView.View.Id)
                            .OfClass(typeof(IndependentTag)).Cast<IndependentTag>().ToList();
                //Diameter Tags
                planView.SizeTags = planTags.Where(tag => _diameterTagFamilyNames.Any(tagName => tag.Name.Equals(tagName, _eIgnoreCase))).ToList();
                //Node Tags List
                planView.NodeTags = planTags.Where(tag => _nodeTagFamilyNames.Any(tagName => tag.Name.Equals(tagName, _eIgnoreCase))).ToList();
            }
            #endregion Read Annotations
        }
        /// <summary>
        /// Runs the static reader for each elevation view of this sheet, passing this instance's
        /// Sheet as the sheet to search for north arrows.
        /// </summary>
        public void ReadElevViewAnnotations()
        {
            foreach (ValteZoViewElevation elevationView in this.ElevationViews)
            {
                ReadElevViewAnnotations(Sheet, elevationView);
            }
        }
        /// <summary>
        /// Does the same as the plan reader, except that no distance-to-grid annotations are
        /// collected. The same null guard decides whether anything is assigned.
        /// </summary>
        public static void ReadElevViewAnnotations(ViewSheet viewSheet, ValteZoViewElevation elevationView)
        {
            #region String Definitions
            var _doc = viewSheet.Document;
            var _eIgnoreCase = StringComparison.InvariantCultureIgnoreCase;
            var _nodeTagFamilyNames = new List<string>() { "FabPro_MepTag_FittingMark", "FabPro_MepTag_JointMark", "FabPro_MepTag_StraightMark" };
            var _diameterTagFamilyNames = new List<string>() { "FabPro_MepTag_Size" };
            #endregion String Defintions

            #region Read Annotations
            //Get Dimensions
            if (elevationView.SketchableView != null && elevationView.SketchableView.View != null)
            {

                // Only dimensions visible in this elevation's own view are collected; each one
                // becomes one DimensionDefinition_4_4_2_2 built against the elevation's
                // SketchableView.
                elevationView.Dimensions = new FilteredElementCollector(_doc, elevationView.SketchableView.View.Id)
                            .OfClass(typeof(Autodesk.Revit.DB.Dimension)).Cast<Autodesk.Revit.DB.Dimension>().ToList();
                elevationView.DimensionDefinitions = new List<Dimensions_Revit.DimensionDefinition_4_4_2_2>();
                foreach (Autodesk.Revit.DB.Dimension currentDimension in elevationView.Dimensions)
                {
                    Dimensions_Revit.DimensionDefinition_4_4_2_2 dimDef = new Dimensions_Revit.DimensionDefinition_4_4_2_2(elevationView.SketchableView, currentDimension);
                    elevationView.DimensionDefinitions.Add(dimDef);
                }
            }

            //Get Top Level North Arrow           
            var fInstPlan = new FilteredElementCollector(_doc, viewSheet.Id)
                            .OfClass(typeof(FamilyInstance)).OfCategory(BuiltInCategory.OST_GenericAnnotation)
                            .Cast<FamilyInstance>()
                            .Where(inst => inst.Symbol.Name.Equals("FabPro_NorthArrow", _eIgnoreCase)).ToList();
            // The north arrow test uses this elevation's viewport outline, so an arrow over a plan
            // viewport is not assigned here unless the two viewports' boxes touch it as well.
            if (elevationView.SketchableView != null && elevationView.SketchableView.View != null)
            {
                if (fInstPlan.Count > 0)
                {
                    double tolerance = 0.08333333333333333;
                    Outline outline1 = elevationView.Viewport.GetBoxOutline();
                    foreach (FamilyInstance inst in fInstPlan)
                    {
                        var boundingBox = inst.get_BoundingBox(viewSheet);
                        Outline outline2 = new Outline(boundingBox.Min, boundingBox.Max);

                        if (outline1.Intersects(outline2, tolerance) || outline1.ContainsOtherOutline(outline2, tolerance) || outline2.ContainsOtherOutline(outline1, tolerance))
                        {
                            elevationView.NorthArrow = inst;
                            break;
                        }
                    }
                }


                //Get Text Notes
                var textNotes = new FilteredElementCollector(_doc, elevationView.SketchableView.View.Id).OfClass(typeof(TextNote)).Cast<TextNote>().ToList();
                // All text notes in the elevation are stored unfiltered as continuation notes.
                elevationView.ContinuationTextNotes = textNotes;
                //Get All Tags
                var planTags = new FilteredElementCollector(_doc, elevationView.SketchableView.View.Id)
                            .OfClass(typeof(IndependentTag)).Cast<IndependentTag>().ToList();
                //Diameter Tags
                elevationView.SizeTags = planTags.Where(tag => _diameterTagFamilyNames.Any(tagName => tag.Name.Equals(tagName, _eIgnoreCase))).ToList();
                //Node Tags List
                elevationView.NodeTags = planTags.Where(tag => _nodeTagFamilyNames.Any(tagName => tag.Name.Equals(tagName, _eIgnoreCase))).ToList();
            }
            #endregion Read Annotations
        }
        /// <summary>
        /// Runs the static isometric reader for each isometric view of this sheet, using this
        /// instance's Sheet.
        /// </summary>
        public void ReadIsoViewAnnotations()
        {
            foreach (ValteZoViewIsometric isometricView in this.IsometricViews)
            {
                ReadIsoViewAnnotations(Sheet, isometricView);
            }
        }
        /// <summary>
        /// Reads less than the plan and elevation readers: only dimensions, text notes and node
        /// tags. NorthArrow and SizeTags are never assigned here.
        /// </summary>
        public static void ReadIsoViewAnnotations(ViewSheet viewSheet, ValteZoViewIsometric isometricView)
        {
            #region String Definitions
            var _doc = viewSheet.Document;
            var _eIgnoreCase = StringComparison.InvariantCultureIgnoreCase;
            // Only the node tag name list is defined, so size tags in an isometric view are
            // ignored.
            var _nodeTagFamilyNames = new List<string>() { "FabPro_MepTag_FittingMark", "FabPro_MepTag_JointMark", "FabPro_MepTag_StraightMark" };
            #endregion String Defintions

            #region Read Annotations
            //Get Dimensions
            if (isometricView.SketchableView != null && isometricView.SketchableView.View != null)
            {
                isometricView.Dimensions = new FilteredElementCollector(_doc, isometricView.SketchableView.View.Id)
                            .OfClass(typeof(Autodesk.Revit.DB.Dimension)).Cast<Autodesk.Revit.DB.Dimension>().ToList();
                isometricView.DimensionDefinitions = new List<Dimensions_Revit.DimensionDefinition_4_4_2_2>();
                foreach (Autodesk.Revit.DB.Dimension currentDimension in isometricView.Dimensions)
                {
                    Dimensions_Revit.DimensionDefinition_4_4_2_2 dimDef = new Dimensions_Revit.DimensionDefinition_4_4_2_2(isometricView.SketchableView, currentDimension);
                    isometricView.DimensionDefinitions.Add(dimDef);
                }
            }
            // This is the same null guard as the dimension block; when it fails,
            // ContinuationTextNotes and NodeTags keep their earlier values.
            if (isometricView.SketchableView != null && isometricView.SketchableView.View != null)
            {
                //Get Text Notes
                var textNotes = new FilteredElementCollector(_doc, isometricView.SketchableView.View.Id).OfClass(typeof(TextNote)).Cast<TextNote>().ToList();
                // Every text note in the isometric view is stored as a continuation note.
                isometricView.ContinuationTextNotes = textNotes;

                //Get All Tags
                //Take MEP Tags and parse out JointMarks
                var mepTags = new FilteredElementCollector(_doc, isometricView.SketchableView.View.Id)
                    .OfClass(typeof(IndependentTag)).Cast<IndependentTag>().ToList();

                //Node Tags List
                isometricView.NodeTags = mepTags.Where(tag => _nodeTagFamilyNames.Any(tagName => tag.Name.Equals(tagName, _eIgnoreCase))).ToList();
            }

            #endregion Read Annotations
        }
        /// <summary>
        /// Builds a sheet element record for an existing viewport. Its grid position comes from the
        /// settings' lookup on the viewport, and its view is resolved through viewport.ViewId. The
        /// cast yields null if that element is not a View, and the last constructor argument is
        /// always passed as null.
        /// </summary>
        public static SheetElementDefinition ReadViewDefinition(ViewSheet viewSheet, ValteZoSheetGrid sheetGrid, Viewport viewport)
        {
            // The position is read from the viewport itself and not passed in by the caller, so
            // the same viewport always maps to the same grid cell.
            ViewFrames.Sheets.SheetPositionType position = SpoolSheetSettings.GetViewPosition(viewport);
            Autodesk.Revit.DB.View thisView = viewSheet.Document.GetElement(viewport.ViewId) as Autodesk.Revit.DB.View;
            return new SheetElementDefinition(viewSheet, sheetGrid, position, thisView, null);
        }
        /// <summary>
        /// Returns the centre point at which the logo's box sits against the titleblock edge or
        /// corner named by position. A null logo returns null, None returns the origin, and any
        /// other enum value throws. For example, TopLeft with Bounds.Min.X = 0, Bounds.Max.Y = 2
        /// and a logo 1 wide and 0.5 tall gives (0.5, 1.75, 0).
        /// </summary>
        private XYZ getCustomLogoCoordinate(SheetPositionType position, Element logo)
        {
            XYZ point = null;
            if (logo is null) return point;
            // The sheet is found from the logo's owner view, so the bounding box is measured in
            // that sheet's coordinates.
            ViewSheet sheet = logo.Document.GetElement(logo.OwnerViewId) as ViewSheet;
            var bb = logo.get_BoundingBox(sheet);
            var halfWidth = (bb.Max.X - bb.Min.X) / 2;
            var halfHeight = (bb.Max.Y - bb.Min.Y) / 2;
            // The middle positions use 1.5 thirds, which is half the titleblock size measured from
            // zero, not from Bounds.Min. For example, Width 3 gives widthIncrement 1 and X = 1.5.
            var heightIncrement = Titleblock.Height / 3;
            var widthIncrement = Titleblock.Width / 3;
            switch (position)
            {
                case SheetPositionType.TopLeft:
                    point = new XYZ(Titleblock.Bounds.Min.X + halfWidth, Titleblock.Bounds.Max.Y - halfHeight, 0);
                    break;
                case SheetPositionType.Top:
                    point = new XYZ(1.5 * widthIncrement, Titleblock.Bounds.Max.Y - halfHeight, 0);
                    break;
                case SheetPositionType.TopRight:
                    point = new XYZ(Titleblock.Bounds.Max.X - halfWidth, Titleblock.Bounds.Max.Y - halfHeight, 0);
                    break;
                case SheetPositionType.Left:
                    point = new XYZ(Titleblock.Bounds.Min.X + halfHeight, 1.5 * heightIncrement, 0);
                    break;
                case SheetPositionType.Center:
                    point = new XYZ(1.5 * widthIncrement, 1.5 * heightIncrement, 0);
                    break;
                case SheetPositionType.Right:
                    point = new XYZ(Titleblock.Bounds.Max.X - halfWidth, 1.5 * heightIncrement, 0);
                    break;
                case SheetPositionType.BottomLeft:
                    point = new XYZ(Titleblock.Bounds.Min.X + halfWidth, Titleblock.Bounds.Min.Y + halfHeight, 0);
                    break;
                case SheetPositionType.Bottom:
                    point = new XYZ(1.5 * widthIncrement, Titleblock.Bounds.Min.Y + halfHeight, 0);
                    break;
                case SheetPositionType.BottomRight:
                    point = new XYZ(Titleblock.Bounds.Max.X - halfWidth, Titleblock.Bounds.Min.Y + halfHeight, 0);
                    break;
                // None places the logo at the sheet origin rather than at a titleblock position.
                case SheetPositionType.None:
                    point = XYZ.Zero;
                    break;
                default:
                    throw new Exception("Sheet Position Not accounted for.");
            }
            return point;
        }
        #endregion Plan Annotation Methods

        #region Methods

        #region Schedule Creation

        /// <summary>
        /// Appends one (position, name) pair with no check for an existing entry, so adding the
        /// same definition twice lists it twice.
        /// </summary>
        private void addOtherSchedules(OtherScheduleDefinition scheduleDefiniton)
        {
            this.ScheduleTypes.Add((scheduleDefiniton.Position, scheduleDefiniton.Name));
        }

        /// <summary>
        /// A null settings object adds nothing. Otherwise each of the six bend types is added only
        /// when PlaceOnSheet is set, always in the order Angled, four-point saddle, Kick 90,
        /// Offset, Stub 90, three-point saddle, and each pair carries the template name and its
        /// position.
        /// </summary>
        private void addConduitBendSchedules(ConduitScheduleSettings conduitScheduleSettings)
        {
            if (conduitScheduleSettings == null) return;

            if (conduitScheduleSettings.Angled.PlaceOnSheet)
            {
                this.ScheduleTypes.Add((conduitScheduleSettings.Angled.Postition, conduitScheduleSettings.Angled.TemplateName));
            }

            if (conduitScheduleSettings.FourPointSaddle.PlaceOnSheet)
            {
                this.ScheduleTypes.Add((conduitScheduleSettings.FourPointSaddle.Postition, conduitScheduleSettings.FourPointSaddle.TemplateName));
            }

            if (conduitScheduleSettings.Kick90.PlaceOnSheet)
            {
                this.ScheduleTypes.Add((conduitScheduleSettings.Kick90.Postition, conduitScheduleSettings.Kick90.TemplateName));
            }

            if (conduitScheduleSettings.Offset.PlaceOnSheet)
            {
                this.ScheduleTypes.Add((conduitScheduleSettings.Offset.Postition, conduitScheduleSettings.Offset.TemplateName));
            }

            if (conduitScheduleSettings.Stub90.PlaceOnSheet)
            {
                this.ScheduleTypes.Add((conduitScheduleSettings.Stub90.Postition, conduitScheduleSettings.Stub90.TemplateName));
            }

            if (conduitScheduleSettings.ThreePointSaddle.PlaceOnSheet)
            {
                this.ScheduleTypes.Add((conduitScheduleSettings.ThreePointSaddle.Postition, conduitScheduleSettings.ThreePointSaddle.TemplateName));
            }
        }

        /// <summary>
        /// Creates the schedule instance at the origin first, because its size must be known before
        /// its final point can be worked out. It then computes that point, records the element in
        /// the grid and moves the instance there.
        /// </summary>
        private static void PlaceScheduleOnSheet(Document _doc, ViewSchedule viewSchedule, SheetPositionType positionType, ViewSheet sheet, ValteZoSheetGrid sheetGrid)
        {
            var scheduleSheetInstance = ScheduleSheetInstance.Create(_doc, sheet.Id, viewSchedule.Id,
                XYZ.Zero);
            // The document is regenerated only for schedules that have a view template, before the
            // instance is measured below; schedules without a template skip the regeneration.
            if (viewSchedule.ViewTemplateId != ElementId.InvalidElementId)
            {
                _doc.Regenerate();
            }
            //Create record as it will appear on the sheet
            SheetElementDefinition currentSheetElement = new SheetElementDefinition(sheet, sheetGrid,
                    positionType, scheduleSheetInstance);
            // The point is found in three steps: the base insertion point for the grid position, a
            // shift to avoid overlapping schedules, then alignment with the sheet element above.
            XYZ newInsertionPoint1 = XYZ.Zero;
            newInsertionPoint1 = currentSheetElement.GetInsertionPoint();
            newInsertionPoint1 = currentSheetElement.AdjustScheduleInsertionPointForOverlaps(newInsertionPoint1);
            var alignedPoint = currentSheetElement.AlignToSheetElementAbove(newInsertionPoint1);
            // The aligned point is treated as the top-left corner, so the bottom-left corner is
            // that point minus the height. For example, (2, 1.5) with a height of 0.3 gives (2,
            // 1.2).
            currentSheetElement.BottomLeft = alignedPoint.Subtract(new XYZ(0, currentSheetElement.Height, 0));
            // The definition is recorded in the grid before the instance is moved; the instance's
            // Point is set only on the next line.
            sheetGrid.AssignContents(currentSheetElement);
            scheduleSheetInstance.Point = alignedPoint;
        }

        /// <summary>
        /// Maps a schedule to its configured position. A null schedule or missing other-tab or
        /// conduit settings gives TopRight, so a missing ConduitScheduleSettings also sends every
        /// other schedule to TopRight. A null settings object throws on the first property access.
        /// </summary>
        private ViewFrames.Sheets.SheetPositionType GetSheetPosition(
            ViewSchedule viewSchedule, SpoolSheetSettings settings)
        {
            if (viewSchedule is null) return SheetPositionType.TopRight;
            if (settings.OtherTabSettings is null) return SheetPositionType.TopRight;
            if (settings.ConduitScheduleSettings is null) return SheetPositionType.TopRight;

            string name = viewSchedule.Name;


            // The switch compares names exactly and case-sensitively, so "kick 90" does not match
            // the Kick 90 case and falls through to the other-schedule lookup.
            switch (name)
            {
                case "Angled Bend":
                    return settings.ConduitScheduleSettings.Angled.Postition;
                case "4-Point Saddle":
                    return settings.ConduitScheduleSettings.FourPointSaddle.Postition;
                case "Kick 90":
                    return settings.ConduitScheduleSettings.Kick90.Postition;
                case "Offset":
                    return settings.ConduitScheduleSettings.Offset.Postition;
                case "Stub 90":
                    return settings.ConduitScheduleSettings.Stub90.Postition;
                case "3-Point Saddle":
                    return settings.ConduitScheduleSettings.ThreePointSaddle.Postition;
                default:
                    return setOtherSchedulePositions(settings, viewSchedule.Name);
            }

        }
        /// <summary>
        /// Returns the position of the first other-schedule definition whose Name equals viewName
        /// (case-sensitive ordinal comparison); later duplicates are ignored. When no definition
        /// matches, the result is TopRight.
        /// </summary>
        private SheetPositionType setOtherSchedulePositions(SpoolSheetSettings settings, string viewName)
        {
            var definition = settings.OtherTabSettings.OtherScheduleDefinitions.FirstOrDefault(
                x => x.Name.Equals(viewName));
            return definition?.Position ?? SheetPositionType.TopRight;
        }
        #endregion Schedule Creation
        #endregion Methods
    }
}
