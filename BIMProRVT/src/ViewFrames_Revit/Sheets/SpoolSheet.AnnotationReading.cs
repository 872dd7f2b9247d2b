/*
 * Reads the dimensions, north arrow, text notes and tags placed in a spool sheet's plan, elevation
 * and isometric views into their view wrapper objects, so later code can work from plain lists
 * instead of querying Revit again. Each static reader takes the sheet and one view wrapper, and
 * the instance overloads run it over every elevation or isometric view held by this sheet. The
 * same file also computes titleblock-relative points for a logo, collects the schedule types to
 * place, and places a schedule on the sheet. Placing a schedule registers it with the shared sheet
 * grid, so later placements can account for the space it takes.
 */
using Autodesk.Revit.DB;
using Dimensions_Revit;
using System;
using System.Collections.Generic;
using System.Linq;
using ViewFrames;
using ViewFrames.Schedules;
using ViewFrames.Sheets;
using ViewFrames_Revit.Views;

namespace ViewFrames_Revit.Sheets
{
    /// <summary>
    /// An object representing a Spool Drawings sheet in Revit.  Contains all
    /// items placed on the sheet.
    /// </summary>
    internal partial class SpoolSheet
    {
        #region Methods

        #region Static Methods
        /// <summary>
        /// Fills the plan wrapper in place and returns nothing. Each list is replaced, not appended
        /// to, only when the wrapped view and its Revit view both exist. If either is null, the
        /// wrapper keeps whatever values it already had.
        /// </summary>
        public static void ReadPlanViewAnnotations(ViewSheet viewSheet, BIMProViewPlan planView)
        {
            var _doc = viewSheet.Document;
            // Every family, type and tag name check below ignores case and culture.
            var _eIgnoreCase = StringComparison.InvariantCultureIgnoreCase;
            // The tag names that count as node tags. Tags are matched on their own Name, not their
            // family name.
            var _nodeTagFamilyNames = new List<string>
                {
                    "RalriNo_MepTag_FittingMark",
                    "RalriNo_MepTag_JointMark",
                    "RalriNo_MepTag_StraightMark"
                };
            // The size tag names. They share no entry with the node list, so a tag can land in
            // SizeTags or NodeTags but never in both.
            var _diameterTagFamilyNames = new List<string>
                {
                    "RalriNo_MepTag_Size"
                };
            //read Dimensions on View, then interpret as DimensionDefinitions
            if (planView.SketchableView != null &&
                planView.SketchableView.View != null)
            {
                // Collects only Dimension elements owned by or visible in this one view, not the
                // whole document.
                planView.Dimensions = new FilteredElementCollector(_doc, planView.SketchableView.View.Id)
                    .OfClass(typeof(Dimension))
                    .Cast<Dimension>()
                    .ToList();
                // A fresh list is created before the loop, so reading the same view twice does not
                // duplicate definitions. Each definition is built from the sketchable view and one
                // dimension, keeping the order the collector returned.
                planView.DimensionDefinitions = new List<DimensionDefinition_4_4_2_2>();
                foreach (var dim in planView.Dimensions)
                {
                    var dimensionDefinition = new DimensionDefinition_4_4_2_2(planView.SketchableView, dim);
                    planView.DimensionDefinitions.Add(dimensionDefinition);
                }
            }

            //read NorthArrow
            var northArrows = new FilteredElementCollector(_doc, viewSheet.Id)
                .OfClass(typeof(FamilyInstance))
                .OfCategory(BuiltInCategory.OST_Mechanical)
                .Cast<FamilyInstance>()
                .Where(inst => { return inst.Symbol.Name.Equals("RalriNo_NorthArrow", _eIgnoreCase); })
                .ToList();
            // North arrows are searched for on the whole sheet, not in the view, because they sit
            // on the sheet. This block decides which one belongs to this view's viewport.
            if (planView.SketchableView != null &&
                planView.SketchableView.View != null)
            {
                // With no north arrow on the sheet, NorthArrow is left unchanged rather than
                // cleared.
                if (northArrows.Count > 0)
                {
                    // Tolerance for the outline tests below. Revit lengths are in feet, so this is
                    // one inch on the sheet.
                    var scale = 1.0 / 12;
                    // The viewport's box outline in sheet coordinates. It is compared with each
                    // arrow's bounding box taken in the sheet view, so both use the same space.
                    var viewBounds = (planView.Viewport).GetBoxOutline();

                    foreach (var northArrow in northArrows)
                    {
                        var insertPointBBox = northArrow.get_BoundingBox(viewSheet);
                        var northArrowBounds = new Outline(insertPointBBox.Min, insertPointBBox.Max);

                        // An arrow matches if it touches the viewport outline, lies inside it, or
                        // encloses it, all within the one-inch tolerance. For example, an arrow a
                        // half inch outside the viewport edge still counts as touching.
                        if (viewBounds.Intersects(northArrowBounds, scale) ||
                            (viewBounds.ContainsOtherOutline(northArrowBounds, scale)) ||
                            (northArrowBounds.ContainsOtherOutline(viewBounds, scale)))
                        {
                            // Only the first matching arrow is kept, in collector order. Any later
                            // arrows that also overlap this viewport are ignored.
                            planView.NorthArrow = northArrow;
                            break;
                        }
                    }
                }

                // All mechanical-category family instances in the view. Of these, only instances
                // whose family name (not type name) matches the distance-to-grid family become
                // grid annotations. The north arrow search above matches on the type name instead.
                var allAnnotationsOnView = new FilteredElementCollector(_doc, planView.SketchableView.View.Id)
                    .OfClass(typeof(FamilyInstance))
                    .OfCategory(BuiltInCategory.OST_Mechanical)
                    .Cast<FamilyInstance>()
                    .ToList();

                //read DimensionToGridAnnotations
                planView.DimensionToGridAnnotations = (from anno in allAnnotationsOnView
                                                       where anno.Symbol.FamilyName.Equals("RalriNo_DistanceToGrid", _eIgnoreCase)
                                                       select anno).ToList();

                //read ContinuationTextNotes
                var allTextNotesOnView = new FilteredElementCollector(_doc, planView.SketchableView.View.Id)
                    .OfClass(typeof(TextNote))
                    .Cast<TextNote>()
                    .ToList();
                // Every text note in the view is taken as a continuation note. No filter is
                // applied on text or type.
                planView.ContinuationTextNotes = allTextNotesOnView;

                //read JointNodeTags and SizeTags
                var allTagsOnView = new FilteredElementCollector(_doc, planView.SketchableView.View.Id)
                    .OfClass(typeof(IndependentTag))
                    .Cast<IndependentTag>()
                    .ToList();
                // Tags are collected once and then split by name into size tags and node tags.
                // Tags matching neither list are dropped.
                planView.SizeTags = (from tag in allTagsOnView
                                     where _diameterTagFamilyNames
                                         .Any(tagName => { return tag.Name.Equals(tagName, _eIgnoreCase); })
                                     select tag).ToList();
                planView.NodeTags = (from tag in allTagsOnView
                                     where _nodeTagFamilyNames
                                         .Any(tagName => { return tag.Name.Equals(tagName, _eIgnoreCase); })
                                     select tag).ToList();
            }
        }
        /// <summary>
        /// Runs the static elevation reader for each elevation view on this sheet, using this
        /// sheet's ViewSheet.
        /// </summary>
        public void ReadElevViewAnnotations()
        {
            foreach (var elevationView in ElevationViews)
            {
                ReadElevViewAnnotations(this.Sheet, elevationView);
            }
        }
        /// <summary>
        /// Works the same way as the plan reader but reads no distance-to-grid annotations. North
        /// arrow matching also uses the elevation's own viewport outline.
        /// </summary>
        public static void ReadElevViewAnnotations(ViewSheet viewSheet, BIMProViewElevation elevationView)
        {
            var _doc = viewSheet.Document;
            var _eIgnoreCase = StringComparison.InvariantCultureIgnoreCase;
            var _nodeTagFamilyNames = new List<string>
                {
                    "RalriNo_MepTag_FittingMark",
                    "RalriNo_MepTag_JointMark",
                    "RalriNo_MepTag_StraightMark"
                };
            var _diameterTagFamilyNames = new List<string>
                {
                    "RalriNo_MepTag_Size"
                };
            //read Dimensions on View, then interpret as DimensionDefinitions
            if (elevationView.SketchableView != null &&
                elevationView.SketchableView.View != null)
            {
                elevationView.Dimensions = new FilteredElementCollector(_doc, elevationView.SketchableView.View.Id)
                    .OfClass(typeof(Dimension))
                    .Cast<Dimension>()
                    .ToList();
                elevationView.DimensionDefinitions = new List<DimensionDefinition_4_4_2_2>();
                foreach (var dim in elevationView.Dimensions)
                {
                    var dimensionDefinition = new DimensionDefinition_4_4_2_2(elevationView.SketchableView, dim);
                    elevationView.DimensionDefinitions.Add(dimensionDefinition);
                }
            }

            //read NorthArrow
            var northArrows = new FilteredElementCollector(_doc, viewSheet.Id)
                .OfClass(typeof(FamilyInstance))
                .OfCategory(BuiltInCategory.OST_Mechanical)
                .Cast<FamilyInstance>()
                .Where(inst => { return inst.Symbol.Name.Equals("RalriNo_NorthArrow", _eIgnoreCase); })
                .ToList();
            // Nothing below, including the north arrow match, runs unless the elevation's Revit
            // view exists.
            if (elevationView.SketchableView != null &&
                elevationView.SketchableView.View != null)
            {
                if (northArrows.Count > 0)
                {
                    var scale = 1.0 / 12;
                    var viewBounds = (elevationView.Viewport).GetBoxOutline();

                    foreach (var northArrow in northArrows)
                    {
                        var insertPointBBox = northArrow.get_BoundingBox(viewSheet);
                        var northArrowBounds = new Outline(insertPointBBox.Min, insertPointBBox.Max);

                        if (viewBounds.Intersects(northArrowBounds, scale) ||
                            (viewBounds.ContainsOtherOutline(northArrowBounds, scale)) ||
                            (northArrowBounds.ContainsOtherOutline(viewBounds, scale)))
                        {
                            elevationView.NorthArrow = northArrow;
                            break;
                        }
                    }
                }

                //read ContinuationTextNotes
                var allTextNotesOnView = new FilteredElementCollector(_doc, elevationView.SketchableView.View.Id)
                    .OfClass(typeof(TextNote))
                    .Cast<TextNote>()
                    .ToList();
                elevationView.ContinuationTextNotes = allTextNotesOnView;

                //read JointNodeTags and SizeTags
                var allTagsOnView = new FilteredElementCollector(_doc, elevationView.SketchableView.View.Id)
                    .OfClass(typeof(IndependentTag))
                    .Cast<IndependentTag>()
                    .ToList();
                elevationView.SizeTags = (from tag in allTagsOnView
                                          where _diameterTagFamilyNames
                                              .Any(tagName => { return tag.Name.Equals(tagName, _eIgnoreCase); })
                                          select tag).ToList();
                elevationView.NodeTags = (from tag in allTagsOnView
                                          where _nodeTagFamilyNames
                                              .Any(tagName => { return tag.Name.Equals(tagName, _eIgnoreCase); })
                                          select tag).ToList();
            }
        }

        /// <summary>
        /// Runs the static isometric reader for each isometric view on this sheet.
        /// </summary>
        public void ReadIsoViewAnnotations()
        {
            foreach (var v in IsometricViews)
            {
                ReadIsoViewAnnotations(this.Sheet, v);
            }
        }
        /// <summary>
        /// A reduced form of the plan reader. It reads dimensions, text notes and node tags only;
        /// it looks for no north arrow or size tags, and needs no size tag name list.
        /// </summary>
        public static void ReadIsoViewAnnotations(ViewSheet viewSheet, BIMProViewIsometric isometricView)
        {
            var _doc = viewSheet.Document;
            var _eIgnoreCase = StringComparison.InvariantCultureIgnoreCase;
            var _nodeTagFamilyNames = new List<string>
                {
                    "RalriNo_MepTag_FittingMark",
                    "RalriNo_MepTag_JointMark",
                    "RalriNo_MepTag_StraightMark"
                };
            //read Dimensions on View, then interpret as DimensionDefinitions
            if (isometricView.SketchableView != null &&
                isometricView.SketchableView.View != null)
            {
                isometricView.Dimensions = new FilteredElementCollector(_doc, isometricView.SketchableView.View.Id)
                    .OfClass(typeof(Dimension))
                    .Cast<Dimension>()
                    .ToList();
                isometricView.DimensionDefinitions = new List<DimensionDefinition_4_4_2_2>();
                foreach (var dim in isometricView.Dimensions)
                {
                    var dimensionDefinition = new DimensionDefinition_4_4_2_2(isometricView.SketchableView, dim);
                    isometricView.DimensionDefinitions.Add(dimensionDefinition);
                }
            }

            // The same null guard as the dimension block. A wrapper without a Revit view keeps its
            // earlier notes and tags.
            if (isometricView.SketchableView != null &&
                isometricView.SketchableView.View != null)
            {
                //read ContinuationTextNotes
                var allTextNotesOnView = new FilteredElementCollector(_doc, isometricView.SketchableView.View.Id)
                    .OfClass(typeof(TextNote))
                    .Cast<TextNote>()
                    .ToList();
                isometricView.ContinuationTextNotes = allTextNotesOnView;

                //read JointNodeTags
                var allTagsOnView = new FilteredElementCollector(_doc, isometricView.SketchableView.View.Id)
                    .OfClass(typeof(IndependentTag))
                    .Cast<IndependentTag>()
                    .ToList();
                // Only node tags are kept from the view's independent tags.
                isometricView.NodeTags = (from tag in allTagsOnView
                                          where _nodeTagFamilyNames
                                              .Any(tagName => { return tag.Name.Equals(tagName, _eIgnoreCase); })
                                          select tag).ToList();
            }
        }

        /// <summary>
        /// Builds a sheet element definition for an existing viewport from its view and the
        /// position the settings assign to it.
        /// </summary>
        public static SheetElementDefinition ReadViewDefinition(
            ViewSheet viewSheet, BIMProSheetGrid sheetGrid, Viewport viewport)
        {
            var _doc = viewSheet.Document;
            // Resolves the viewport's view through the sheet's document. The result is null if the
            // id does not resolve to a View.
            var view = _doc.GetElement(viewport.ViewId) as View;
            var position = SpoolSheetSettings.GetViewPosition(viewport);
            return new SheetElementDefinition(viewSheet, sheetGrid, position, view);
        }
        /// <summary>
        /// Returns the point where a logo's centre goes for a given sheet position, measured
        /// against this sheet's Titleblock, which must already be set. Returns null when no logo is
        /// given.
        /// </summary>
        private XYZ getCustomLogoCoordinate(SheetPositionType position, Element logo)
        {
            XYZ point = null;
            if(logo == null)
                return point;

            var doc = logo.Document;
            // The logo's bounding box is read in the sheet that owns it, so its size is in sheet
            // units.
            ViewSheet viewSheetLogo = (doc.GetElement(logo.OwnerViewId) as ViewSheet);

            BoundingBoxXYZ logoBounds = logo.get_BoundingBox(viewSheetLogo);

            // Half the logo's width and height. Adding these to a titleblock edge keeps the whole
            // logo inside the titleblock. For example, a logo 0.4 wide placed at the left edge
            // gets x = Min.X + 0.2.
            double logoWidth = (logoBounds.Max.X - logoBounds.Min.X) / 2;
            double logoHeight = (logoBounds.Max.Y - logoBounds.Min.Y) / 2;

            // One third of the titleblock's size. 1.5 times this equals half the width or height:
            // a titleblock 3 wide gives a centre x of 1.5. This is measured from the sheet origin,
            // not from Bounds.Min.
            double fractionHeight = Titleblock.Height / 3;
            double fractionWidth = Titleblock.Width / 3;

            switch (position)
            {
                case SheetPositionType.TopLeft:
                    point = new XYZ(Titleblock.Bounds.Min.X + logoWidth, Titleblock.Bounds.Max.Y - logoHeight, 0);
                    break;
                case SheetPositionType.Top:
                    // Top centre: x is half the titleblock width, and y is half a logo height
                    // below the top edge.
                    var pointAboveTitleblockCenter = new XYZ(1.5 * fractionWidth, Titleblock.Bounds.Max.Y - logoHeight, 0);
                    point = pointAboveTitleblockCenter;
                    break;
                case SheetPositionType.TopRight:
                    point = new XYZ(Titleblock.Bounds.Max.X - logoWidth, Titleblock.Bounds.Max.Y - logoHeight, 0);
                    break;
                case SheetPositionType.Left:
                    var pointLeftofTitleblockCenter = new XYZ(Titleblock.Bounds.Min.X + logoWidth, 1.5 * fractionHeight, 0);
                    point = pointLeftofTitleblockCenter;
                    break;
                case SheetPositionType.Center:
                // Boneyard uses the same point as Center.
                case SheetPositionType.Boneyard:
                    var pointAtTitleblockCenter = new XYZ(1.5 * fractionWidth, 1.5 * fractionHeight, 0);
                    point = pointAtTitleblockCenter;
                    break;
                case SheetPositionType.Right:
                    var pointRightofTitleblockCenter = new XYZ(Titleblock.Bounds.Max.X - logoWidth, 1.5 * fractionHeight, 0);
                    point = pointRightofTitleblockCenter;
                    break;
                case SheetPositionType.BottomLeft:
                    point = new XYZ(
                        Titleblock.Bounds.Min.X + logoWidth, Titleblock.Bounds.Min.Y + logoHeight, 0);
                    break;
                case SheetPositionType.Bottom:
                    var pointBelowTitleblockCenter = new XYZ(1.5 * fractionWidth, Titleblock.Bounds.Min.Y + logoHeight, 0);
                    point = pointBelowTitleblockCenter;
                    break;
                case SheetPositionType.BottomRight:
                    point = new XYZ(
                        Titleblock.Bounds.Max.X - logoWidth, Titleblock.Bounds.Min.Y + logoHeight, 0);
                    break;
                // A None position puts the logo at the sheet origin.
                case SheetPositionType.None:
                    point = XYZ.Zero;
                    break;
                // Any position value not listed above raises an exception instead of returning
                // null.
                default:
                    throw new Exception("Sheet Position Not accounted for.");
            }
            return point;
        }

        /// <summary>
        /// Records a schedule's position and name for later placement. Duplicates are not checked,
        /// so adding the same definition twice queues it twice.
        /// </summary>
        private void addOtherSchedules(OtherScheduleDefinition scheduleDefiniton)
        {
            ScheduleTypes.Add((scheduleDefiniton.Position, scheduleDefiniton.Name));
        }

        /// <summary>
        /// Queues each of the six conduit bend schedules whose setting asks to be placed, always in
        /// this fixed order. A null settings object queues none. Each non-null settings object must
        /// have all six sub-settings present.
        /// </summary>
        private void addConduitBendSchedules(ConduitScheduleSettings conduitScheduleSettings)
        {
            if (conduitScheduleSettings == null)
                return;
            if (conduitScheduleSettings.Angled.PlaceOnSheet)
                ScheduleTypes.Add((conduitScheduleSettings.Angled.Postition, conduitScheduleSettings.Angled.TemplateName));
            if (conduitScheduleSettings.FourPointSaddle.PlaceOnSheet)
                ScheduleTypes.Add((conduitScheduleSettings.FourPointSaddle.Postition, conduitScheduleSettings.FourPointSaddle.TemplateName));
            if (conduitScheduleSettings.Kick90.PlaceOnSheet)
                ScheduleTypes.Add((conduitScheduleSettings.Kick90.Postition, conduitScheduleSettings.Kick90.TemplateName));
            if (conduitScheduleSettings.Offset.PlaceOnSheet)
                ScheduleTypes.Add((conduitScheduleSettings.Offset.Postition, conduitScheduleSettings.Offset.TemplateName));
            if (conduitScheduleSettings.Stub90.PlaceOnSheet)
                ScheduleTypes.Add((conduitScheduleSettings.Stub90.Postition, conduitScheduleSettings.Stub90.TemplateName));
            if (conduitScheduleSettings.ThreePointSaddle.PlaceOnSheet)
                ScheduleTypes.Add((conduitScheduleSettings.ThreePointSaddle.Postition, conduitScheduleSettings.ThreePointSaddle.TemplateName));
        }

        /// <summary>
        /// Creates a schedule instance on the sheet, works out a non-overlapping position for it in
        /// the sheet grid, then moves it there.
        /// </summary>
        static void PlaceScheduleOnSheet(Document _doc,
            ViewSchedule viewSchedule, SheetPositionType positionType, ViewSheet sheet, BIMProSheetGrid sheetGrid)
        {
            // The schedule is first created at the sheet origin. It is only moved once its real
            // size is known and its final point has been worked out.
            var insertionPoint = XYZ.Zero;
            // Regeneration makes Revit apply the view template, so the height and width read by
            // the definition below are current. Without it, overlap and alignment would use the
            // size from before the template.
            var scheduleSheetInstance = ScheduleSheetInstance.Create(_doc, sheet.Id, viewSchedule.Id, insertionPoint);
            // regen for updated viewSchedule height/width after view template
            if (viewSchedule.ViewTemplateId != ElementId.InvalidElementId)
                _doc.Regenerate();

            // get actual SheetElementDefinition for this new annotation viewport
            var scheduleSheetElement = new SheetElementDefinition(sheet, sheetGrid, positionType, scheduleSheetInstance);

            // adjust insertion points for overlaps
            insertionPoint = scheduleSheetElement.GetInsertionPoint();

            // adjust insertion point if it is TooCloseAbove the insertion point of another element
            insertionPoint = scheduleSheetElement.AdjustScheduleInsertionPointForOverlaps(insertionPoint);

            // adjust insertion points to align with centerpoint with SheetElement above
            insertionPoint = scheduleSheetElement.AlignToSheetElementAbove(insertionPoint);

            // reset bottom-left based on adjusted initial point
            scheduleSheetElement.BottomLeft = insertionPoint.Subtract(new XYZ(0, scheduleSheetElement.Height, 0));

            // assign new contents to SheetGrid
            sheetGrid.AssignContents(scheduleSheetElement);

            // The instance is moved only after the grid holds its final bounds, so the grid and
            // the sheet agree.
            scheduleSheetInstance.Point = insertionPoint;
        }

        /// <summary>
        /// Chooses where a schedule goes from the sheet settings. The conduit bend names are
        /// compared exactly, with case counting, against the view name.
        /// </summary>
        private SheetPositionType GetSheetPosition(ViewSchedule viewSchedule, SpoolSheetSettings settings)
        {
            // A null schedule falls back to the top right.
            if (viewSchedule == null)
                return SheetPositionType.TopRight;
            // Without other-tab settings the result is TopRight, even when conduit settings exist.
            // This check also ensures OtherTabSettings is non-null before
            // setOtherSchedulePositions reads it.
            return settings.OtherTabSettings == null
                ? SheetPositionType.TopRight
                : settings.ConduitScheduleSettings == null
                            ? SheetPositionType.TopRight
                            : viewSchedule.Name switch
                            {
                                "Angled Bend" => settings.ConduitScheduleSettings.Angled.Postition,
                                "4-Point Saddle" => settings.ConduitScheduleSettings.FourPointSaddle.Postition,
                                "Kick 90" => settings.ConduitScheduleSettings.Kick90.Postition,
                                "Offset" => settings.ConduitScheduleSettings.Offset.Postition,
                                "Stub 90" => settings.ConduitScheduleSettings.Stub90.Postition,
                                "3-Point Saddle" => settings.ConduitScheduleSettings.ThreePointSaddle.Postition,
                                _ => setOtherSchedulePositions(settings, viewSchedule.Name),
                            };
        }
        /// <summary>
        /// Looks up a non-conduit schedule's position by its view name, defaulting to Right.
        /// </summary>
        private SheetPositionType setOtherSchedulePositions(SpoolSheetSettings settings, string viewName)
        {
            // Takes the first definition whose name equals the view name. The comparison is
            // ordinal and case-sensitive, unlike the ignore-case checks used for annotations.
            var scheduleDefinition = settings.OtherTabSettings.OtherScheduleDefinitions
                .FirstOrDefault(x => x.Name.Equals(viewName));

            // A schedule with no matching definition goes on the right side.
            return scheduleDefinition == null
                ? SheetPositionType.Right
                : scheduleDefinition.Position;
        }
        #endregion

        #endregion
    }
}
