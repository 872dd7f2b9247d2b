/*
 * Places annotations on a spool sheet's views: size tags, dimensions and angle annotations,
 * dimensions to grids, node tags and north arrows, and reads plan-view annotations back. Each
 * public method walks the sheet's plan, elevation or isometric views, skips views whose settings
 * don't ask for that annotation or that lack a sketchable view, and stores what it creates on the
 * view objects. A failure in one view is logged and added to ErrorMessages, and the loop goes on
 * to the next view. Node tags lay themselves out around each view's DimensionDefinitions, SizeTags
 * and ContinuationTextNotes, so CreateDimensions and CreateSizeTags have to run before
 * CreateNodeTags for those to be taken into account.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Dimensions;
using Dimensions_Revit;
using Dimensions_Revit.Engine;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Annotations;
using ObroLix.ProjectManagement;
using ObroLix.Spools;
using BradeLia.Logging;
using BradeLia.Revit.ElementDistillation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Tags;
using Tags_Revit;
using ViewFrames;
using ViewFrames_Revit.Views;

namespace ViewFrames_Revit.Sheets
{
    internal partial class SpoolSheet
    {
        /// <summary>
        /// Tags one representative straight spool element per distinct size string in each plan and
        /// elevation view that asks for size tags, and stores the placed tags on that view's
        /// SizeTags.
        /// </summary>
        public void CreateSizeTags(SpoolSheetSettings settings)
        {
            try
            {
                #region validation
                // Because && binds tighter than ||, this reads (no plan view wants size tags AND
                // no elevation view wants them) OR there is no size tag symbol. So a missing
                // symbol always exits, even when views request size tags.
                if (
                    (settings.PlanViewSettings.Count == 0
                    || !settings.PlanViewSettings.Any(p => p.HasSizeTags))

                    && (settings.ElevationViewSettings.Count == 0
                    || !settings.ElevationViewSettings.Any(p => p.HasSizeTags))

                    || settings.SizeTagSymbol == null)
                {
                    return;
                }
                #endregion

                //get straight/mechanical spool elements only (straight/mechanical)
                List<BIMProElement_Revit> straightSpoolElts = SpoolAssembly.SpoolElements.Where(p => p.IsStraight).Select(spoolElt => spoolElt).ToList();

                //Groups the spoolelements by the lowest size on the element
                Dictionary<string, List<Autodesk.Revit.DB.Element>> tagAnnotations = new Dictionary<string, List<Autodesk.Revit.DB.Element>>();
                // Builds a map from size display string to the elements of that size. An element
                // with only Curve-type connectors gets no key and is never size-tagged.
                foreach (BIMProElement_Revit spoolElt in straightSpoolElts)
                {
                    // The size comes from the first connector that is not of Curve type. An
                    // element with both kinds of connector is keyed by that connector alone.
                    ConnectorData_Revit connData = spoolElt.ConnectorDatas.OfType<ConnectorData_Revit>().FirstOrDefault(p => p.Connector.ConnectorType != Autodesk.Revit.DB.ConnectorType.Curve);
                    if (connData != null)
                    {
                        // A repeated size appends to the existing list. The first element added
                        // stays at index 0, and that element is the one tagged later.
                        if (tagAnnotations.ContainsKey(connData.SizesDisplay))
                        {
                            tagAnnotations[connData.SizesDisplay].Add(spoolElt.Element);
                        }
                        else
                        {
                            tagAnnotations.Add(connData.SizesDisplay, new List<Element>() { spoolElt.Element });
                        }
                    }
                }

                // The same tag rule supplies the leader options for both plan and elevation views.
                Tags.Model.SpoolSheetTagRule rule = settings.SizeTagRule;
                //Plan View
                foreach (BIMProViewPlan planView in PlanViews)
                {
                    if (planView.Setting.HasSizeTags)
                    {
                        if (planView.SketchableView != null)
                        {
                            if (planView.SketchableView.View != null)
                            {
                                // The try is per view, so one failing view doesn't block size tags
                                // in the rest.
                                try
                                {
                                    List<Element> elements = new List<Element>();
                                    foreach (string key in tagAnnotations.Keys)
                                    {
                                        //Only to add 1 proxy element - failed getting tag to show up for other elements
                                        elements.Add(tagAnnotations[key].First());
                                    }
                                    // SizeTags is replaced rather than appended to, so it holds
                                    // only the tags placed by this call.
                                    planView.SizeTags = new List<IndependentTag>();
                                    // The position is always Top here, whatever the rule says.
                                    // Node tag creation later reads this list to keep clear of
                                    // these tags.
                                    planView.SizeTags.AddRange(TagUtils.PlaceElementRelativeTags(planView.SketchableView.View, elements, settings.SizeTagSymbol, rule.AddLeader, rule.AddLeaderElbow, rule.AddLeaderGap, AnnotationPositionType.Top));
                                }
                                catch (Exception e)
                                {
                                    Log.Instance.Error(e);
                                    ErrorMessages.Add("Failed to tag Sizes in Plan View");
                                }
                            }
                        }
                    }
                }
                //Elevation View
                foreach (BIMProViewElevation elevationView in ElevationViews)
                {
                    if (elevationView.Setting.HasSizeTags)
                    {
                        if (elevationView.SketchableView != null)
                        {
                            if (elevationView.SketchableView.View != null)
                            {
                                try
                                {
                                    List<Element> elements = new List<Element>();
                                    foreach (string key in tagAnnotations.Keys)
                                    {
                                        //Only to add 1 proxy element - failed getting tag to show up for other elements
                                        elements.Add(tagAnnotations[key].First());
                                    }
                                    // Mirrors the plan-view branch: a fresh list, one element per
                                    // size, and the position fixed to Top.
                                    elevationView.SizeTags = new List<IndependentTag>();
                                    elevationView.SizeTags.AddRange(TagUtils.PlaceElementRelativeTags(elevationView.SketchableView.View, elements, settings.SizeTagSymbol, rule.AddLeader, rule.AddLeaderElbow, rule.AddLeaderGap, AnnotationPositionType.Top));
                                }
                                catch (Exception e)
                                {
                                    Log.Instance.Error(e);
                                    ErrorMessages.Add("Failed to tag Sizes in Elevation View");
                                }

                            }
                        }
                    }
                }
            }
            catch(Exception e)
            {
                // This outer catch also covers the grouping step. An exception there means no view
                // gets size tags.
                Log.Instance.Error(e);
                ErrorMessages.Add("Failed to tag Sizes");
            }
        }

        /// <summary>
        /// Builds one dimension director and one angle annotation factory for the whole sheet. They
        /// are reused across every view: elevations first, then plans, then isometrics.
        /// </summary>
        public void CreateDimensions(SpoolSheetSettings settings)
        {
            #region validation
            // Returns only when no view settings exist at all. Each view is still checked against
            // its own HasDimensions flag below.
            if (settings.PlanViewSettings.Count == 0
                 && settings.ElevationViewSettings.Count == 0
                 && settings.IsometricViewSettings.Count == 0)
            {
                return;
            }
            #endregion

            //Get settings
            Document doc = Sheet.Document;

            // The rules come from the Beta dimension settings. The director and the angle factory
            // share the same rule collection.
            ObservableCollection<IDimensionRule_4_4_2_2> dimensionRules = settings.Beta_DimensionSettings.DimensionRules;

            //Create dimension director
            ObroLix.HELPERS.Creation.BIMProElementPool elementPool = new ObroLix.HELPERS.Creation.BIMProElementPool(doc);

            // The director gets all spool elements, not just straight ones, and the shared element
            // pool. The two trailing flags are passed as true.
            DimensionBuild_Director_4_4_2_2 director = new DimensionBuild_Director_4_4_2_2(
                SpoolAssembly.SpoolElements,
                dimensionRules,
                doc,
                elementPool, true, true);

            // The angle factory shares the director's element pool, so both work from the same
            // pooled element wrappers.
            AngleAnnotation_Factory_4_4_2_2 factory_Angles = new AngleAnnotation_Factory_4_4_2_2(SpoolAssembly.SpoolElements, dimensionRules, doc, elementPool);

            foreach (BIMProViewElevation view in ElevationViews)
            {
                if (view.Setting.HasDimensions)
                {
                    if (view.SketchableView != null)
                    {
                        if (view.SketchableView.View != null)
                        {
                            try
                            {
                                // Angle annotations are placed before the linear dimensions in
                                // each view.
                                List<Element> angle_AnnotationElements = factory_Angles.PlaceAnnotations(view.SketchableView.View);
                                List<Dimension> dimensions_New = director.PlaceDimensions(view.SketchableView);
                                // Only the angle annotation elements that are Dimension instances
                                // are kept. Union drops any dimension present in both lists.
                                view.Dimensions = angle_AnnotationElements.OfType<Dimension>().Union(dimensions_New).ToList();
                                // The director is shared, so this reads its DimensionDefinitions
                                // as they stand after this view's placement. Definitions that
                                // produced no Dimension are filtered out. Node tags later use this
                                // list.
                                view.DimensionDefinitions = director.DimensionDefinitions.Where(x => x.Dimension != null).ToList();
                            }
                            catch (Exception e)
                            {
                                Log.Instance.Error(e);
                                ErrorMessages.Add("Failed to add Dimensions to Elevation View.");
                            }
                        }
                    }
                }
            }

            foreach (BIMProViewPlan view in PlanViews)
            {
                if (view.Setting.HasDimensions)
                {
                    if (view.SketchableView != null)
                    {
                        if (view.SketchableView.View != null)
                        {
                            try
                            {
                                List<Element> angle_AnnotationElements = factory_Angles.PlaceAnnotations(view.SketchableView.View);
                                List<Dimension> dimensions_New = director.PlaceDimensions(view.SketchableView);
                                view.Dimensions = angle_AnnotationElements.OfType<Dimension>().Union(dimensions_New).ToList();
                                view.DimensionDefinitions = director.DimensionDefinitions.Where(x => x.Dimension != null).ToList();
                            }
                            catch (Exception e)
                            {
                                Log.Instance.Error(e);
                                ErrorMessages.Add("Failed to add Dimensions to Plan View.");
                            }
                        }
                    }
                }
            }

            foreach (BIMProViewIsometric view in IsometricViews)
            {
                if (view.Setting.HasDimensions)
                {
                    if (view.SketchableView != null)
                    {
                        if (view.SketchableView.View != null)
                        {
                            try
                            {
                                List<Element> angle_AnnotationElements = factory_Angles.PlaceAnnotations(view.SketchableView.View);
                                List<Dimension> dimensions_New = director.PlaceDimensions(view.SketchableView);
                                view.Dimensions = angle_AnnotationElements.OfType<Dimension>().Union(dimensions_New).ToList();
                                view.DimensionDefinitions = director.DimensionDefinitions.Where(x => x.Dimension != null).ToList();
                            }
                            catch (Exception e)
                            {
                                Log.Instance.Error(e);
                                ErrorMessages.Add("Failed to add Dimensions to Isometric View.");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Dimensions the spool to the document's linear grids in each plan view whose settings ask
        /// for column dimensions. It returns every placed family instance, or an empty list, never
        /// null, when any precondition fails.
        /// </summary>
        public List<FamilyInstance> CreateDimensionToGrids(SpoolSheetSettings settings)
        {
            List<FamilyInstance> dimensions = new List<FamilyInstance>();

            //All the plan views are in a common document
            List<BIMProViewPlan> planViews = PlanViews.Where(x => x.Setting.HasColumnDimensions && x.SketchableView?.View != null).ToList();
            // No qualifying plan view means nothing to dimension; the empty list is returned.
            if (planViews.Count == 0)
            {
                return dimensions;
            }
            // The document is taken from the first qualifying plan view and used for the grid
            // lookup for all of them.
            Document document = planViews.FirstOrDefault()?.View?.Document;
            if (document == null)
            {
                return dimensions;
            }
            // The grids are read once from that document and reused for every plan view.
            List<Grid> grids = DimensionHelpers_4_4_2_2.GetLinearGrids(document);
            if (grids == null || grids.Count == 0)
            {
                return dimensions;
            }

            //cast to elements in order to call methods
            Element centerCutElementTest = GenericAnnotations.getFirstElementParallelToGrid(grids, SpoolAssembly.SpoolElements.Select(p => p.Element));
            // A single spool element parallel to one of the grids serves as the reference for
            // every view. If none is parallel, no grid dimensions are made.
            if (centerCutElementTest == null)
            {
                return dimensions;
            }

            //Work on the plan views
            foreach (BIMProViewPlan view in planViews)
            {
                try
                {
                    // Each view gets its own dimensions, built with the DistanceToGridSymbol
                    // family from settings.
                    List<FamilyInstance> gridDimensions = GenericAnnotations.AddDimensionToGrids(grids, view.View, centerCutElementTest, settings.DistanceToGridSymbol);

                    // Results are collected across views. A view that throws adds nothing, while
                    // earlier views' dimensions stay in the list.
                    dimensions.AddRange(gridDimensions);
                }
                catch (Exception e)
                {
                    Log.Instance.Error(e);
                    ErrorMessages.Add("Failed to add Dimensions to Grids.");
                }
            }
            return dimensions;
        }

        /// <summary>
        /// Creates node tags in every view that supports them and has them enabled. It passes each
        /// view's own dimensions, size tags and continuation notes so the tag layout can work
        /// around them.
        /// </summary>
        public void CreateNodeTags(SpoolSheetSettings settings)
        {
            try
            {
                //validation - any annotations to create?
                if (settings.PlanViewSettings.Count == 0
                    && settings.ElevationViewSettings.Count == 0
                    && settings.IsometricViewSettings.Count == 0)
                {
                    return;
                }

                //Get tag symbol sizes ------------------------

                List<ObroLix.HELPERS.Families.FamilySymbolSize> familySymbolSizes = new List<ObroLix.HELPERS.Families.FamilySymbolSize>();
                // Only the tag symbols that are set contribute to the layout cell size. If all
                // three are null, the list is empty and the cell is just the padding.
                if (settings.MaterialTagSymbol != null)
                {
                    familySymbolSizes.Add(settings.MaterialTagSymbol);
                }
                if (settings.JointTagSymbol != null)
                {
                    familySymbolSizes.Add(settings.JointTagSymbol);
                }
                if (settings.CutTagSymbol != null)
                {
                    familySymbolSizes.Add(settings.CutTagSymbol);
                }

                //Create the same node tags for every view ------------------
                foreach (IBIMProNodeTagView view in Views.Where(x => x is IBIMProNodeTagView p && p.HasNodeTags && p.View != null))
                {
                    try
                    {
                        // The view's NodeTags is overwritten with the result of the static
                        // overload. A failure leaves the previous value and records the view's
                        // name.
                        view.NodeTags = CreateNodeTags(_uiDoc, view.View, SpoolAssembly, FabProJoints, FabProMaterials, FabProCuts, FabProHangers, view.DimensionDefinitions, view.SizeTags, view.ContinuationTextNotes, familySymbolSizes, settings);
                    }
                    catch (Exception e)
                    {
                        Log.Instance.Error(e);
                        ErrorMessages.Add($"Failed to create Tags for View: {view.View.Name}");
                    }
                }
            }
            catch (Exception e)
            {
                Log.Instance.Error(e);
                ErrorMessages.Add($"Failed to create Tags.");
            }
        }

        /// <summary>
        /// Sizes a layout grid to fit the largest tag symbol at this view's scale and fills it with
        /// the spool elements and any existing annotations. It then places the built-in node tags
        /// through the grid, and after that runs each selected quick tag rule.
        /// </summary>
        public static List<IndependentTag> CreateNodeTags(UIDocument uiDoc,  View view, SpoolAssembly spoolAssembly, List<FabProObject_Revit> joints, List<FabProObject_Revit> materials, List<FabProObject_Revit> cuts, List<FabProObject_Revit> hangers, List<DimensionDefinition_4_4_2_2> dimensionDefinitions, List<IndependentTag> tags, List<TextNote> textNotes, List<ObroLix.HELPERS.Families.FamilySymbolSize> familySymbolSizes, SpoolSheetSettings settings)
        {
            //CULTURE: SIZE - scaled tag sizes
            double height = 0;
            double width = 0;
            // Height and width are maximised independently. For example, symbols scaled to 0.1 x
            // 0.3 and 0.2 x 0.1 give height 0.2 and width 0.3, and after padding the cell is 0.25
            // x 0.35.
            foreach (ObroLix.HELPERS.Families.FamilySymbolSize size in familySymbolSizes)
            {
                //Height
                double newHeight = size.GetScaledHeight(view.Scale);
                if (newHeight > height)
                {
                    height = newHeight;
                }
                //Width
                double newWidth = size.GetScaledWidth(view.Scale);
                if (newWidth > width)
                {
                    width = newWidth;
                }
            }
            //Padding
            height = height + 0.05;
            // The same 0.05 padding is added to each axis after the maximum is found.
            width = width + 0.05;

            //create a sketchedviewgrid
            ViewFrames_Revit.Views.BIMProViewGrid sketchedViewGrid = new ViewFrames_Revit.Views.BIMProViewGrid(view, spoolAssembly.Center, width, height);
            // Spool elements are always assigned. Dimensions, tags and text notes are assigned
            // only when non-null and non-empty, so null inputs are accepted.
            sketchedViewGrid.AssignContents(spoolAssembly.SpoolElements);

            if (dimensionDefinitions != null
                && dimensionDefinitions.Count > 0)
            {
                sketchedViewGrid.AssignContents(dimensionDefinitions);
            }
            if (tags != null
                && tags.Count > 0)
            {
                sketchedViewGrid.AssignContents(tags);
            }
            if (textNotes != null
                && textNotes.Count > 0)
            {
                sketchedViewGrid.AssignContents(textNotes);
            }

            //Node Tags
            List<IndependentTag> nodeTags = TagUtils.AddDIYNodeTags(joints, cuts, materials, hangers, sketchedViewGrid, settings);

            //Add Rule Based Node Tags
            Tags_Revit.QuickTag_RevitController tagController = new Tags_Revit.QuickTag_RevitController(uiDoc, settings.QuickTagRules.Where(x => x.IsSelected).ToList(), new List<SelectAllLike.Model.Search>());
            // Selection mode is switched on once. ElementSelection is then replaced for each rule
            // below, so every rule sees only its own elements.
            tagController.HasElementSelection = true;
            // Only selected rules are run, the same filtered set that was given to the controller.
            foreach (Tags.Model.QuickTagRule rule in settings.QuickTagRules.Where(x => x.IsSelected))
            {
                //Get the tag
                string familyName = rule.TagName.Split(':').FirstOrDefault();
                // The tag name splits at the first colon into family and type. For example, "Pipe
                // Tag:Size" gives family "Pipe Tag" and type "Size". With no colon the type is
                // null, and the first symbol of that family is taken.
                string typeName = rule.TagName.Split(new[] { ':' }, 2).Skip(1).FirstOrDefault()?.Trim();
                // Takes the first FamilySymbol in the view's document that matches. It is null
                // when nothing matches, and that null is passed on to the placement calls.
                FamilySymbol familySymbol = new FilteredElementCollector(view.Document).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().FirstOrDefault(x => x.FamilyName == familyName && (typeName == null || x.Name == typeName));

                //Get the applicable elements from the rule
                List<BIMProElement_Revit> foundElements = tagController.GetTaggableBIMProElementsFromRule(rule);
                //Inject the found elements into the tag controller
                tagController.ElementSelection = foundElements.Select(x => x.Element).ToList();
                //Place as Relative placement
                //If relative placement, place on the minimum size node
                switch (rule.AnnotationPlacementType)
                {
                    // Avoid-overlaps placement goes through the shared layout grid, so these tags
                    // compete for free cells with the built-in node tags placed above.
                    case AnnotationPlacementType.AvoidOverlaps:
                        {
                            TagUtils.AddQuickTagNodeTags(foundElements, sketchedViewGrid, familySymbol, rule);
                            break;
                        }
                    // Relative placement ignores the grid and uses the rule's own position type
                    // and leader options.
                    case AnnotationPlacementType.RelativeToElement:
                        {
                            TagUtils.PlaceElementRelativeTags(view, foundElements.Select(x => x.Element), familySymbol, rule.AddLeader, rule.AddLeaderElbow, rule.AddLeaderGap, rule.AnnotationPositionType);
                            break;
                        }
                }
            }
            // The returned list holds the tags from AddDIYNodeTags only. Tags placed by the quick
            // tag rules are not added to it.
            return nodeTags;
        }

        /// <summary>
        /// Places a north arrow family instance on the sheet next to each plan viewport that asks
        /// for one, and sets its angle to the project's true north.
        /// </summary>
        public void CreateNorthArrows(SpoolSheetSettings settings)
        {
            //Get the project model's true north angle
            Document doc = Sheet.Document;
            // The true north angle is read once from the sheet's document and applied to every
            // arrow.
            double angle_RadInit = ViewUtils.GetPlanTrueNorthAngle(doc);

            foreach (BIMProViewPlan view in PlanViews)
            {
                // The try is per view, so a failure on one viewport doesn't stop arrows on the
                // others.
                try
                {
                    if (view.Setting.HasNorthArrows)
                    {
                        if (view.SketchableView != null)
                        {
                            if (view.SketchableView.View != null)
                            {
                                //Find whether the title is visible - Create north arrow accordingly
                                XYZ location = view.Viewport.GetBoxOutline().MinimumPoint;
                                // The default location is the lower-left corner of the viewport's
                                // box outline.
                                Outline titleOutline = null;
                                ElementType type = doc.GetElement(view.Viewport.GetTypeId()) as ElementType;
                                // The title position is used only when the viewport type can be
                                // resolved and the view's settings show a title.
                                if (type != null && view.Setting.ShowTitle)
                                {
                                    // The viewport type's Title parameter names the title family.
                                    // A label outline is read only when that id is valid.
                                    ElementId titleLineId = type.LookupParameter("Title")?.AsElementId();
                                    if (titleLineId != null && titleLineId != ElementId.InvalidElementId)
                                    {
                                        titleOutline = view.Viewport.GetLabelOutline();
                                    }
                                    if (titleOutline != null)
                                    {
                                        // Puts the arrow at the title's left edge, centred
                                        // vertically on the title, then moves it left by a fixed
                                        // offset in sheet units. For example, a title spanning Y
                                        // 0.1 to 0.2 gives Y 0.15.
                                        location = new XYZ(titleOutline.MinimumPoint.X, (titleOutline.MaximumPoint.Y + titleOutline.MinimumPoint.Y) / 2, 0) - new XYZ(0.0520833335, 0, 0);
                                    }
                                }
                                // The arrow is created on the Sheet itself, not inside the view,
                                // using the symbol from the NorthArrowSize setting.
                                view.NorthArrow = doc.Create.NewFamilyInstance(location, settings.NorthArrowSize.Symbol, Sheet);
                                // The angle is set only if the placed family has a "True North
                                // Angle" parameter; otherwise nothing is set.
                                view.NorthArrow.LookupParameter("True North Angle")?.Set(angle_RadInit);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Instance.Error(e);
                    ErrorMessages.Add("Unable to create north arrows");
                }
            }

        }

        /// <summary>
        /// Reads annotations for every plan view by calling the per-view overload with this sheet.
        /// </summary>
        public void ReadPlanViewAnnotations()
        {
            foreach (BIMProViewPlan view in PlanViews)
            {
                ReadPlanViewAnnotations(Sheet, view);
            }
        }
    }
}
