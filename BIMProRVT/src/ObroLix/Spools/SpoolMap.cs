/*
 * Builds a sheet that maps a set of spool assemblies. It stamps each assembly and its elements
 * with the settings name, creates a sheet with a titleblock, one or two plan or isometric views
 * cropped to the spools, and an assembly schedule filtered to that name. Each step stores its
 * Revit result in a private field that later steps read, so the order is fixed. CreateSheet must
 * run before PlaceViewOnSheet, MoveViewport and PlaceScheduleOnSheet, because they read the
 * titleblock and sheet. CreateView must run before placement, and CreateSchedule before
 * PlaceScheduleOnSheet. The shared spool-map parameter value written here is what the view filter
 * and the schedule filter compare against.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Dimensions_Revit;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Extensions;
using ObroLix.HELPERS.Families;
using BradeLia;
using BradeLia.Data;
using BradeLia.Extensions;
using BradeLia.Logging;
using BradeLia.Revit.Application;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using BradeLia.XMLSettings;
using ZalraVel;
using EvteRex.DataModels.Colors;
using Newtonsoft.Json;
using Revit_Core.Controllers;
using System;
using System.Collections.Generic;
using System.Linq;
using ViewFrames_Revit;
using ViewFrames_Revit.Sheets;
using ViewFrames_Revit.Views;
using ViewUtils = ViewFrames_Revit.Views.ViewUtils;

namespace ObroLix.Spools
{
    /// <summary>
    /// Holds one spool map's inputs, the spools and the settings, and the sheet, views, viewports
    /// and schedule its methods create inside a Revit document; the callers drive the steps in
    /// order, and the document changes need an open transaction.
    /// </summary>
    internal class SpoolMap
    {
        /// <summary>
        /// The spools shown on the map; their assemblies give the model bounding box and tag
        /// targets, and their elements get the spool-map parameter.
        /// </summary>
        private List<SpoolAssembly> _spools;
        /// <summary>
        /// Supplies the map name, used as sheet name and number, view name, parameter value and
        /// filter key, plus the titleblock size, view settings and the second-view switch.
        /// </summary>
        private SpoolMapSettings _settings;

        #region Resultant Variables
        /// <summary>
        /// Each field below stays null until its creating step runs: CreateSheet sets the sheet and
        /// titleblock, CreateView the bounding box and one of the sketchable views,
        /// PlaceViewOnSheet the viewports, and CreateSchedule and PlaceScheduleOnSheet the schedule
        /// and its sheet instance.
        /// </summary>
        private ViewSheet _sheet;
        private FamilyInstance _titleblock;
        /// <summary>
        /// Box around all spool assemblies; it drives the plan levels, view range and crop, and the
        /// 3D section box.
        /// </summary>
        private BoundingBoxXYZ _modelBoundingBox;
        /// <summary>
        /// Filled only by a CreateView call with defaultView true; the second one below only when
        /// defaultView is false.
        /// </summary>
        private SketchableView_Revit _sketchableView;
        private SketchableView_Revit _secondSketchableView;
        private Viewport _viewPort;
        private Viewport _SecondViewPort;
        private ViewSchedule _schedule;
        private ScheduleSheetInstance _scheduleInstance;
        #endregion
        #region Public Properties
        public List<SpoolAssembly> Spools
        {
            get { return _spools; }
        }

        public SpoolMapSettings Settings
        {
            get { return _settings; }
        }

        public ViewSheet Sheet
        {
            get { return _sheet; }
        }

        public FamilyInstance Titleblock
        {
            get { return _titleblock; }
        }
        internal SketchableView_Revit SketchableView
        {
            get { return _sketchableView; }
        }

        internal SketchableView_Revit SecondSketchableView
        {
            get { return _secondSketchableView; }
        }

        public Viewport ViewPort
        {
            get { return _viewPort; }
        }

        public Viewport SecondViewPort
        {
            get { return _SecondViewPort; }
        }

        public ViewSchedule Schedule
        {
            get { return _schedule; }
        }

        public ScheduleSheetInstance ScheduleInstance
        {
            get { return _scheduleInstance; }
        }

        #endregion

        public SpoolMap(SpoolMapSettings settings, List<SpoolAssembly> spools)
        {
            _settings = settings;
            _spools = spools;
        }

        /// <summary>
        /// Checks only this object's own inputs; a null list and an empty list give different
        /// messages, and an empty list reports nothing about Settings contents.
        /// </summary>
        public List<string> GetValidationErrors()
        {
            var errors = new List<string>();
            if (this.Spools == null)
            {
                errors.Add("Spools not specified.");
            }
            if (this.Spools != null && this.Spools.Count == 0)
            {
                errors.Add("0 Spools.");
            }
            if (Settings == null)
            {
                errors.Add("Settings not specified.");
            }
            return errors;
        }

        /// <summary>
        /// Merges this object's errors with the settings' own errors and shows them together in one
        /// dialog, one per line. Returns false when there is at least one error so the caller can
        /// stop before creating anything.
        /// </summary>
        public bool IsValid()
        {
            var argumentErrors = GetValidationErrors();
            argumentErrors.AddRange(Settings.GetValidationErrors());
            if (argumentErrors.Count > 0)
            {
                TaskDialog.Show("Error", "Argument Errors: " + string.Join(Environment.NewLine, argumentErrors));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the map name into the spool-map shared parameter of every spool assembly.
        /// Assemblies without that parameter are skipped silently through the null-conditional
        /// call.
        /// </summary>
        internal void SetAssemblyParameters()
        {
            foreach (SpoolAssembly spool in this.Spools)
            {
                var p = spool.Assembly.get_Parameter(KeyDefs.BIMPro.FpSpoolMap.GUID);
                p?.Set(this.Settings.Name);
            }
        }
        /// <summary>
        /// Writes the map name into each spool element's spool-map parameter so the schedule filter
        /// and the "Not_" view filter can tell these elements apart. Elements whose category is in
        /// the excluded calculation set are skipped, as are elements lacking the parameter.
        /// </summary>
        internal void SetElementParameters()
        {
            foreach (SpoolAssembly spool in this.Spools)
            {

                foreach (var element in spool.SpoolElements)
                {
                    if (CategoryHelpers.InvalidCatsForCalcs.Contains((BuiltInCategory)element.Element.Category.Id.GetValue_Integer()))
                        continue;
                    var p = element.Element.get_Parameter(KeyDefs.BIMPro.FpSpoolMap.GUID);
                    p?.Set(this.Settings.Name);
                }
            }
        }
        /// <summary>
        /// Creates the sheet from the settings' titleblock symbol, detaches any default template,
        /// and uses the map name for both sheet name and number. A second map with the same name
        /// would clash on the sheet number.
        /// </summary>
        internal void CreateSheet(Document doc)
        {
            _sheet = ViewSheet.Create(doc, Settings.TitleblockSize.Symbol.Id);
            if (_sheet.ViewTemplateId != ElementId.InvalidElementId)
            {
                _sheet.ViewTemplateId = ElementId.InvalidElementId;
            }

            _sheet.Name = _sheet.SheetNumber = this.Settings.Name;
            // Finds the titleblock instance placed on the new sheet by scoping the collector to
            // the sheet; the first match is kept, or null if none is found, and later placement
            // code reads its bounding box.
            _titleblock = new FilteredElementCollector(doc, _sheet.Id).OfClass(typeof(FamilyInstance)).OfCategory(BuiltInCategory.OST_TitleBlocks).Cast<FamilyInstance>().FirstOrDefault();
        }
        /// <summary>
        /// Creates one view of the spools, either plan or one of eight locked isometric directions,
        /// and stores it as the default or second sketchable view. It then names the view, applies
        /// or assigns a template, hides categories and shows worksets when no template is assigned,
        /// and adds the "Not_" filter that treats non-map elements. 3D views get a section box from
        /// the spools' bounding box. Returns early, leaving the fields unchanged, when the view
        /// type is None or unknown.
        /// </summary>
        internal void CreateView(Document doc, SpoolMapViewCreationSettings spoolMapView, bool defaultView)
        {
            #region Setup
            // Categories hidden in the new view; the list is applied only when the view ends up
            // with no view template assigned.
            var hiddenCategories = new List<BuiltInCategory>()
            {
                (BuiltInCategory)(-2000535),
                BuiltInCategory.OST_Lines,
                (BuiltInCategory)(-2005200),
                BuiltInCategory.OST_Mass,
                (BuiltInCategory)(-2009532),
                (BuiltInCategory)(-2003411),
                (BuiltInCategory)(-2008160),
                (BuiltInCategory)(-2008161),
                (BuiltInCategory)(-2000711),
                BuiltInCategory.OST_Sections,
                BuiltInCategory.OST_SectionBox,
                (BuiltInCategory)(-2000996),
                (BuiltInCategory)(-2000278),
                BuiltInCategory.OST_VolumeOfInterest,
                BuiltInCategory.OST_Levels,
                (BuiltInCategory)(-2006020),
                BuiltInCategory.OST_DuctInsulations,
                (BuiltInCategory)(-2008067),
                (BuiltInCategory)(-2008063),
                (BuiltInCategory)(-2008198),
                (BuiltInCategory)(-2008221),
                BuiltInCategory.OST_PipeInsulations,
                (BuiltInCategory)(-2008073),
                (BuiltInCategory)(-2008070),
                BuiltInCategory.OST_DuctLinings,
                (BuiltInCategory)(-2008068),
                (BuiltInCategory)(-2008064),
                (BuiltInCategory)(-2008220)
            };

            // Shared parameters are looked up by name later to find the spool-map parameter for
            // the view filter rule.
            var sharedParameters = new FilteredElementCollector(doc).OfClass(typeof(SharedParameterElement)).Cast<SharedParameterElement>().ToList();
            // The bounding box is computed from all spool assemblies and kept in a field; it is
            // reused for the plan levels, the crop box and the 3D section box.
            _modelBoundingBox = GeometryUtils_4_4_2_2.GetElementsBBox(this.Spools.Select(spool => spool.Assembly));

            Autodesk.Revit.DB.View view = null;
            Autodesk.Revit.DB.View3D view3d = view as Autodesk.Revit.DB.View3D;
            switch (spoolMapView.ViewType)
            {
                case SpoolMapViewTypeOption.None:
                    break;
                case SpoolMapViewTypeOption.Plan:
                    // Plan case: picks the levels that bracket the spools and sets the view range
                    // to the spools' height span.
                    var viewFamilyPlan = new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().FirstOrDefault(vft => vft.ViewFamily == ViewFamily.FloorPlan);
                    // Levels are sorted from highest to lowest, so FirstOrDefault below returns
                    // the highest level at or below the spools' bottom.
                    var levels = new FilteredElementCollector(doc).OfClass(typeof(Level)).OfType<Level>().OrderByDescending(p => p.ProjectElevation).ToList();
                    // Example: levels at 0, 12 and 24 with Min.Z 10 and Max.Z 22 give bottomLevel
                    // 0; the ascending search below gives topLevel 24, the lowest level at or
                    // above the top. A new level is created at the box height when no level
                    // qualifies.
                    var bottomLevel = levels.FirstOrDefault(p => p.ProjectElevation <= _modelBoundingBox.Min.Z);
                    if (bottomLevel == null)
                        bottomLevel = Autodesk.Revit.DB.Level.Create(doc, _modelBoundingBox.Min.Z);
                    var topLevel = levels.OrderBy(p => p.ProjectElevation).FirstOrDefault(p => p.ProjectElevation >= _modelBoundingBox.Max.Z);
                    if (topLevel == null)
                        topLevel = Autodesk.Revit.DB.Level.Create(doc, _modelBoundingBox.Max.Z);
                    var planView = ViewPlan.Create(doc, viewFamilyPlan.Id, bottomLevel.Id);
                    var planViewRange = planView.GetViewRange();
                    // Both offsets are measured from their level to the box: with the example, cut
                    // offset is 22 - 24 = -2 and bottom offset is 10 - 0 = 10, so cut and top sit
                    // at 22 and bottom and depth at 10.
                    var cutOffsetFromTopLevel = -(topLevel.ProjectElevation - _modelBoundingBox.Max.Z);
                    var bottomOffsetFromBottomLevel = -(bottomLevel.ProjectElevation - _modelBoundingBox.Min.Z);
                    planViewRange.SetLevelId(PlanViewPlane.CutPlane, topLevel.Id);
                    planViewRange.SetOffset(PlanViewPlane.CutPlane, cutOffsetFromTopLevel);
                    planViewRange.SetLevelId(PlanViewPlane.BottomClipPlane, bottomLevel.Id);
                    planViewRange.SetOffset(PlanViewPlane.BottomClipPlane, bottomOffsetFromBottomLevel);
                    // The bottom clip and view depth planes sit at Min.Z on the bottom level.
                    // The cut and top clip planes are taken from the top level.
                    planViewRange.SetLevelId(PlanViewPlane.TopClipPlane, topLevel.Id);
                    planViewRange.SetOffset(PlanViewPlane.TopClipPlane, cutOffsetFromTopLevel);
                    planViewRange.SetLevelId(PlanViewPlane.ViewDepthPlane, bottomLevel.Id);
                    planViewRange.SetOffset(PlanViewPlane.ViewDepthPlane, bottomOffsetFromBottomLevel);
                    planView.SetViewRange(planViewRange);
                    // The crop is set to the full spool bounding box and then hidden so the crop
                    // frame does not print on the sheet.
                    planView.CropBoxActive = true;
                    planView.CropBox = _modelBoundingBox;
                    planView.CropBoxVisible = false;
                    view = planView;
                    break;
                // Each isometric case creates a 3D view from the first 3D view family type and
                // sets a fixed orientation. The second vector is the up direction and the third is
                // the forward direction, both relative to the view origin. SaveOrientationAndLock
                // then fixes that orientation.
                case SpoolMapViewTypeOption.SEIsometric:
                    var viewFamilyIsometric = new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().FirstOrDefault(vft => vft.ViewFamily == ViewFamily.ThreeDimensional);
                    ViewOrientation3D orientationSE = null;
                    view = View3D.CreateIsometric(doc, viewFamilyIsometric.Id);
                    view3d = view as Autodesk.Revit.DB.View3D;
                    orientationSE = new ViewOrientation3D(view3d.Origin, new Autodesk.Revit.DB.XYZ(-0.408248290463863, 0.408248290463863, 0.816496580927726), new Autodesk.Revit.DB.XYZ(-0.577350269189626, 0.577350269189626, -0.577350269189626));
                    if (orientationSE != null)
                    {
                        view3d.SetOrientation(orientationSE);
                    }
                    view3d.SaveOrientationAndLock();
                    break;
                case SpoolMapViewTypeOption.SWIsometric:
                    var viewFamilyIsometricSW = new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().FirstOrDefault(vft => vft.ViewFamily == ViewFamily.ThreeDimensional);
                    view = View3D.CreateIsometric(doc, viewFamilyIsometricSW.Id);
                    view3d = view as Autodesk.Revit.DB.View3D;
                    var orientationSW = new ViewOrientation3D(view3d.Origin, new Autodesk.Revit.DB.XYZ(0.408248290463861, 0.408248290463861, 0.816496580927728), new Autodesk.Revit.DB.XYZ(0.577350269189627, 0.577350269189627, -0.577350269189623));
                    if (orientationSW != null)
                    {
                        view3d.SetOrientation(orientationSW);
                    }
                    view3d.SaveOrientationAndLock();
                    break;
                case SpoolMapViewTypeOption.NEIsometric:
                    var viewFamilyIsometricNE = new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().FirstOrDefault(vft => vft.ViewFamily == ViewFamily.ThreeDimensional);
                    ViewOrientation3D orientationNE = null;
                    view = View3D.CreateIsometric(doc, viewFamilyIsometricNE.Id);
                    view3d = view as Autodesk.Revit.DB.View3D;
                    orientationNE = new ViewOrientation3D(view3d.Origin, new Autodesk.Revit.DB.XYZ(-0.408248290463861, -0.408248290463861, 0.816496580927728), new Autodesk.Revit.DB.XYZ(-0.577350269189627, -0.577350269189627, -0.577350269189623));
                    if (orientationNE != null)
                    {
                        view3d.SetOrientation(orientationNE);
                    }
                    view3d.SaveOrientationAndLock();
                    break;
                case SpoolMapViewTypeOption.NWIsometric:
                    var viewFamilyIsometricNW = new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().FirstOrDefault(vft => vft.ViewFamily == ViewFamily.ThreeDimensional);
                    ViewOrientation3D orientationNW = null;
                    view = View3D.CreateIsometric(doc, viewFamilyIsometricNW.Id);
                    view3d = view as Autodesk.Revit.DB.View3D;
                    orientationNW = new ViewOrientation3D(view3d.Origin, new Autodesk.Revit.DB.XYZ(0.408248290463861, -0.408248290463861, 0.816496580927728), new Autodesk.Revit.DB.XYZ(0.577350269189627, -0.577350269189627, -0.577350269189623));
                    if (orientationNW != null)
                    {
                        view3d.SetOrientation(orientationNW);
                    }
                    view3d.SaveOrientationAndLock();
                    break;
                case SpoolMapViewTypeOption.NIsometric:
                    var viewFamilyIsometricN = new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().FirstOrDefault(vft => vft.ViewFamily == ViewFamily.ThreeDimensional);
                    ViewOrientation3D orientationN = null;
                    view = View3D.CreateIsometric(doc, viewFamilyIsometricN.Id);
                    view3d = view as Autodesk.Revit.DB.View3D;
                    orientationN = new ViewOrientation3D(view3d.Origin, new Autodesk.Revit.DB.XYZ(0.0000, -0.816496580927726, 0.816496580927726), new Autodesk.Revit.DB.XYZ(0.0000, -0.577350269189626, -0.577350269189626));
                    if (orientationN != null)
                    {
                        view3d.SetOrientation(orientationN);
                    }
                    view3d.SaveOrientationAndLock();
                    break;
                case SpoolMapViewTypeOption.EIsometric:
                    var viewFamilyIsometricE = new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().FirstOrDefault(vft => vft.ViewFamily == ViewFamily.ThreeDimensional);
                    ViewOrientation3D orientationE = null;
                    view = View3D.CreateIsometric(doc, viewFamilyIsometricE.Id);
                    view3d = view as Autodesk.Revit.DB.View3D;
                    orientationE = new ViewOrientation3D(view3d.Origin, new Autodesk.Revit.DB.XYZ(-0.816496580927726, 0.0000, 0.816496580927726), new Autodesk.Revit.DB.XYZ(-0.577350269189626, 0.0000, -0.577350269189626));
                    if (orientationE != null)
                    {
                        view3d.SetOrientation(orientationE);
                    }
                    view3d.SaveOrientationAndLock();
                    break;
                case SpoolMapViewTypeOption.WIsometric:
                    var viewFamilyIsometricW = new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().FirstOrDefault(vft => vft.ViewFamily == ViewFamily.ThreeDimensional);
                    ViewOrientation3D orientationW = null;
                    view = View3D.CreateIsometric(doc, viewFamilyIsometricW.Id);
                    view3d = view as Autodesk.Revit.DB.View3D;
                    orientationW = new ViewOrientation3D(view3d.Origin, new Autodesk.Revit.DB.XYZ(0.816496580927726, 0.0000, 0.816496580927726), new Autodesk.Revit.DB.XYZ(0.577350269189626, 0.0000, -0.577350269189626));
                    if (orientationW != null)
                    {
                        view3d.SetOrientation(orientationW);
                    }
                    view3d.SaveOrientationAndLock();
                    break;
                case SpoolMapViewTypeOption.SIsometric:
                    var viewFamilyIsometricS = new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().FirstOrDefault(vft => vft.ViewFamily == ViewFamily.ThreeDimensional);
                    ViewOrientation3D orientationS = null;
                    view = View3D.CreateIsometric(doc, viewFamilyIsometricS.Id);
                    view3d = view as Autodesk.Revit.DB.View3D;
                    orientationS = new ViewOrientation3D(view3d.Origin, new Autodesk.Revit.DB.XYZ(0.0000, 0.816496580927726, 0.816496580927726), new Autodesk.Revit.DB.XYZ(0.0000, 0.577350269189626, -0.577350269189626));
                    if (orientationS != null)
                    {
                        view3d.SetOrientation(orientationS);
                    }
                    view3d.SaveOrientationAndLock();
                    break;
                default:
                    break;
            }

            // A None or unknown view type creates nothing, so neither sketchable view is set and
            // the later steps have nothing to name or place.
            if (view == null)
            {
                return;
            }
            #endregion
            // The sketchable view is centred on the merged bounds of all spools, which may differ
            // from the assembly bounding box used for the crop.
            var viewCenter = GeometryUtils_4_4_2_2.GetBBoxCenter(GeometryUtils_4_4_2_2.MergeBBoxes(this.Spools.Select(p => p.Bounds)));
            
            if (defaultView)
            {
                _sketchableView = new SketchableView_Revit(view, viewCenter);
            }
            else
            {
                _secondSketchableView = new SketchableView_Revit(view, viewCenter);
            }
            

            // A template carried over by the view type is removed first so the view's name, detail
            // level and category settings can be set directly.
            if (view.ViewTemplateId != ElementId.InvalidElementId)
            {
                view.ViewTemplateId = ElementId.InvalidElementId;
            }

            // The default view takes the bare map name; the second view appends a suffix so the
            // two view names stay distinct.
            if (defaultView)
            {
                view.Name = this.Settings.Name;
            }
            else
            {
                view.Name = this.Settings.Name + "Second View";
            }
            
            view.DetailLevel = ViewDetailLevel.Fine;
            // Looks up the template by name, ignoring case, among all views; no match gives
            // InvalidElementId. When ApplyViewTemplate is true the template's settings are copied
            // once and the view stays editable; when it is false the template is assigned and
            // keeps controlling the view.
            var viewTemplateId = (new FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.View)).Cast<Autodesk.Revit.DB.View>().ToList().FirstOrDefault(p => p.Name.Equals(spoolMapView.ViewTemplateName, StringComparison.InvariantCultureIgnoreCase)))?.Id;
            if (viewTemplateId == null)
            {
                viewTemplateId = ElementId.InvalidElementId;
            }
            if (viewTemplateId != ElementId.InvalidElementId && spoolMapView.ApplyViewTemplate)
            {
                if (doc.GetElement(viewTemplateId) is Autodesk.Revit.DB.View viewtemplate)
                {
                    view.ApplyViewTemplateParameters(viewtemplate);
                }
            }
            else if (viewTemplateId != ElementId.InvalidElementId && !spoolMapView.ApplyViewTemplate)
            {
                view.ViewTemplateId = viewTemplateId;
            }
            
            // This branch runs only when the view has no template assigned: either none was found
            // or its settings were only copied.
            if (viewTemplateId == ElementId.InvalidElementId || (viewTemplateId != ElementId.InvalidElementId && spoolMapView.ApplyViewTemplate))
            {
                foreach (var hiddenCategory in hiddenCategories)
                {
                    var hiddenId = new ElementId(hiddenCategory);
                    if (view.CanCategoryBeHidden(hiddenId))
                    {
                        view.SetCategoryHidden(hiddenId, true);
                    }
                }
                // Every valid workset is made visible in this view so spool elements on any
                // workset still show.
                var worksets = new FilteredWorksetCollector(doc).ToList();
                foreach (var workset in worksets)
                {
                    if (workset != null && workset.IsValidObject && workset.Id != WorksetId.InvalidWorksetId)
                    {
                        view.SetWorksetVisibility(workset.Id, WorksetVisibility.Visible);
                    }
                }
            }
            view.AreCoordinationModelHandlesHidden = true;
            // One filter per map name, reused when it already exists in the document; it matches
            // elements whose spool-map parameter is not equal to this map's name, so it selects
            // everything outside the map.
            var _notSpoolMapAssembliesFilterName = "Not_" + Settings.Name;

            var filter = new FilteredElementCollector(doc).OfClass(typeof(ParameterFilterElement)).Cast<ParameterFilterElement>().FirstOrDefault((pfe) => pfe.Name == _notSpoolMapAssembliesFilterName);
            // The filter rule needs this shared parameter to exist in the document; the lookup is
            // by its parameter name.
            var spoolMapParameter = sharedParameters.FirstOrDefault(p => p.Name == KeyDefs.BIMPro.FpSpoolMap.ParameterName);
            if (filter == null)
            {
                // The filter's categories are the assembly categories minus those excluded for
                // colouring and for the assembly-name view filter.
                var categoryIds = CategoryHelpers.AssemblyCategories.Except(CategoryHelpers.InvalidCatsForColors).Except(CategoryHelpers.InvalidCatsForAssemblyNameViewFilter).Select(bic => new ElementId(bic)).ToList();
                var spoolMapParameterRule = ParameterFilterRuleFactory.CreateNotEqualsRule(spoolMapParameter.Id, this.Settings.Name, false);
                var rules = new List<FilterRule>(){spoolMapParameterRule};
                var parameterFilter = new ElementParameterFilter(rules);
                filter = ParameterFilterElement.Create(doc, _notSpoolMapAssembliesFilterName, categoryIds, parameterFilter);
            }
            view.AddFilter(filter.Id);
            var black = new Color(0, 0, 0);
            var solidPattern = new FilteredElementCollector(doc).OfClass(typeof(FillPatternElement)).Cast<FillPatternElement>().FirstOrDefault(fpe => fpe.GetFillPattern().IsSolidFill);
            var overridesettings = new OverrideGraphicSettings();
            // Chooses how the non-map elements look: removed from view, halftoned, or drawn black
            // with a solid fill at transparency 10. Any other option leaves the filter added
            // without overrides.
            switch (spoolMapView.SpoolMapVisibilityOption)
            {
                case SpoolMapVisibilityOptions.Hide:
                    view.SetFilterVisibility(filter.Id, false);
                    break;
                case SpoolMapVisibilityOptions.Halftone:
                    overridesettings.SetHalftone(true);
                    view.SetFilterOverrides(filter.Id, overridesettings);
                    break;
                case SpoolMapVisibilityOptions.Black:
                    overridesettings.SetProjectionLineColor(black);
                    overridesettings.SetSurfaceForegroundPatternColor(black);
                    overridesettings.SetCutForegroundPatternColor(black);
                    overridesettings.SetSurfaceForegroundPatternId(solidPattern.Id);
                    overridesettings.SetCutForegroundPatternId(solidPattern.Id);
                    overridesettings.SetSurfaceForegroundPatternVisible(true);
                    overridesettings.SetCutForegroundPatternVisible(true);
                    overridesettings.SetSurfaceTransparency(10);
                    view.SetFilterOverrides(filter.Id, overridesettings);
                    break;
                default:
                    break;
            }
            // view3d is still null for plan views, so only isometric views get the section box,
            // sized to the spool bounding box.
            if (view3d is View3D _view3d)
            {
                _view3d.SetSectionBox(_modelBoundingBox);
            }
            // Grid-to-grid dimensions are added only when the option is set and the view is a
            // plan.
            if (spoolMapView.GridToGrid & view is ViewPlan)
            {
                DimensionHelpers_4_4_2_2.AddGridToGridDimension(doc, view);
            }
        }

        /// <summary>
        /// Colours the given spool elements in a view using the saved colour settings. Default
        /// settings are loaded when the settings file holds none, and they are converted to colour
        /// selections for the controller.
        /// </summary>
        internal void ApplyColorCode(UIDocument uidoc, Autodesk.Revit.DB.View view, List<ElementId> spoolIds)
        {
            List<ColorSelection> selections = new List<ColorSelection>();

            SettingsXML<ColorSpoolsSettings> helper = new SettingsXML<ColorSpoolsSettings>(RevitRunTime.SettingsFileLocation, string.Empty, null, true);
            if (!helper.XMLSettings.Settings.Any())
            {
                helper.XMLSettings.GetDefaultSettings();
            }
            ColorViewModelExtensions.convertSettingToSelection(selections, helper.XMLSettings.Settings);
            
            Color_Controller_Revit colorController = new Color_Controller_Revit(uidoc, ColorCommand.SpoolMap, selections, spoolIds, view);
            colorController.ApplyColor();
        }

        /// <summary>
        /// Places a spool name tag on each assembly in the view, with its head three units above
        /// the assembly centre and a free leader ending at the centre. A 3D view is locked first,
        /// since Revit tags in 3D views only on a locked view, and the document is regenerated so
        /// assembly geometry is current before the centres are read.
        /// </summary>
        internal void ApplySpoolTags(Document doc, Autodesk.Revit.DB.View view)
        {
            if (view is View3D v3d)
            {
                v3d.SaveOrientationAndLock();
            }
            doc.Regenerate();
            // The tag type is loaded by family file and type name; each spool then gets one tag.
            var spoolTag = FamilyUtils.GetFamilySymbol(doc, "RalriNo_SpoolNameTag.rfa", "RalriNo_SpoolNameTag");
            foreach (var spool in Spools)
            {
                var location = spool.Assembly.GetCenter(BradeLia.Common.Enumerations.FormType.None);
                IndependentTag tag = null;
                try
                {
                    
                    // A failed tag creation is logged and that spool is skipped, so one bad
                    // assembly does not stop the other tags.
                    tag = IndependentTag.Create(doc, spoolTag.Id, view.Id, new Reference(spool.Assembly), true, TagOrientation.Horizontal, location);
                }
                catch (Exception e)
                {
                    Log.Instance.Error(e);
                    continue;
                }
                if (tag == null)
                    continue;
                tag.ChangeTypeId(spoolTag.Id);
                tag.TagHeadPosition = location + XYZ.BasisZ.Multiply(3);
                tag.LeaderEndCondition = LeaderEndCondition.Free;
                // The leader end is attached to the reference of the tagged assembly, found among
                // the tag's references by the assembly's id.
                var temp = tag.GetTaggedReferences().FirstOrDefault(p => p.ElementId == spool.Assembly.Id);
                tag.SetLeaderEnd(temp, location);
            }
        }

        /// <summary>
        /// Collects the elements of the passed spools, not of the Spools field, and keeps those the
        /// helper finds colinear or parallel. It then adds layout dimensions for them in the view
        /// using the first linear dimension type.
        /// </summary>
        internal void ApplyLayoutDimensions(Document doc, Autodesk.Revit.DB.View view, List<SpoolAssembly> spools)
        {
            
            List<ObroLix.HELPERS.BIMProElement_Revit> valteZo = new List<ObroLix.HELPERS.BIMProElement_Revit>();
            List<ObroLix.HELPERS.BIMProElement_Revit> selectedElements = new List<HELPERS.BIMProElement_Revit>();

            foreach(SpoolAssembly spool in spools)
            {
                foreach(ObroLix.HELPERS.BIMProElement_Revit eleItem in spool.SpoolElements)
                {
                    selectedElements.Add(eleItem);
                }
            }

            valteZo = DimensionHelpers_4_4_2_2.GetColinearAndParallel(doc, selectedElements);
            DimensionType dimensionType = DimensionExtensions_4_4_2_2.GetFilteredDimensionTypes(doc).FirstOrDefault(p => p.StyleType == DimensionStyleType.Linear);
            
            DimensionHelpers_4_4_2_2.AddLayoutDimensions(view, valteZo.Select(p=> p.Element).ToList(), dimensionType);
        }
        /// <summary>
        /// Drops the default view, and the second view when enabled, onto the sheet at the
        /// titleblock's minimum corner, after resetting isometric orientation. MoveViewport does
        /// the final positioning once the viewport outlines exist. Needs CreateSheet and the
        /// matching CreateView calls to have run.
        /// </summary>
        internal void PlaceViewOnSheet(Document doc)
        {
            var titleblockBBox = Titleblock.get_BoundingBox(Sheet);
            var viewportPosition = titleblockBBox.Min;
            if (SketchableView.View is View3D v3d)
            {
                ViewUtils.ResetIsoViewOrientation(v3d);
            }
            _viewPort = Autodesk.Revit.DB.Viewport.Create(doc, this.Sheet.Id, SketchableView.View.Id, viewportPosition);
            ViewUtils.SetBimProViewportType(ViewPort, true);
            if (Settings.AddSecondView)
            {
                var secondViewportPosition = titleblockBBox.Min;
                if (SecondSketchableView.View is View3D v3d2)
                {
                    ViewUtils.ResetIsoViewOrientation(v3d2);
                }
                _SecondViewPort = Autodesk.Revit.DB.Viewport.Create(doc, this.Sheet.Id, SecondSketchableView.View.Id, secondViewportPosition);
                ViewUtils.SetBimProViewportType(SecondViewPort, true);
            }
        }

        /// <summary>
        /// Moves the viewports by the difference between each outline centre and its target. With
        /// one view the target is the titleblock's centre. With two, the targets are a quarter and
        /// three quarters of the titleblock width at half its height.
        /// </summary>
        internal void MoveViewport()
        {
            var titleblockBBox = this._titleblock.get_BoundingBox(this.Sheet);
            var viewportOutline = ViewPort.GetBoxOutline();
            var viewportWidth = viewportOutline.MaximumPoint.X - viewportOutline.MinimumPoint.X;
            var viewportHeight = viewportOutline.MaximumPoint.Y - viewportOutline.MinimumPoint.Y;
            var viewportCenter = new XYZ(viewportOutline.MinimumPoint.X + (0.5 * viewportWidth), viewportOutline.MinimumPoint.Y + (0.5 * viewportHeight), 0);
            
            if (Settings.AddSecondView)
            {
                var secondViewportOutline = SecondViewPort.GetBoxOutline();
                var secondViewportWidth = secondViewportOutline.MaximumPoint.X - secondViewportOutline.MinimumPoint.X;
                var secondViewportHeight = secondViewportOutline.MaximumPoint.Y - secondViewportOutline.MinimumPoint.Y;
                var secondViewportCenter = new XYZ(secondViewportOutline.MinimumPoint.X + (0.5 * secondViewportWidth), secondViewportOutline.MinimumPoint.Y + (0.5 * secondViewportHeight), 0);

                // These targets are measured from the sheet origin rather than from the
                // titleblock's minimum corner. Example: a titleblock 3 wide and 2 high gives
                // targets (0.75, 1) and (2.25, 1).
                var sheetHeigth = titleblockBBox.Max.Y - titleblockBBox.Min.Y;
                var sheetWidth = titleblockBBox.Max.X - titleblockBBox.Min.X;
                var targetLocationA = new XYZ(0.25 * sheetWidth, 0.5 * sheetHeigth, 0);
                var targetLocationB = new XYZ(0.75 * sheetWidth, 0.5 * sheetHeigth, 0);

                var moveVectorA = targetLocationA.Subtract(viewportCenter);
                var moveVectorB = targetLocationB.Subtract(secondViewportCenter);

                ViewPort.Location.Move(moveVectorA);
                SecondViewPort.Location.Move(moveVectorB);
            }
            else
            {
                var targetLocation = GeometryUtils_4_4_2_2.GetBBoxCenter(titleblockBBox);
                var moveVector = targetLocation.Subtract(viewportCenter);
                this.ViewPort.Location.Move(moveVector);
            }
        }

        /// <summary>
        /// Builds an assembly schedule that lists only assemblies whose spool-map parameter equals
        /// the map name. It has no headers or title and is sorted by Mark. It needs the spool-map
        /// shared parameter to exist and SetAssemblyParameters to have run for rows to appear.
        /// </summary>
        internal void CreateSchedule(Document doc)
        {
            var sharedParameters = new FilteredElementCollector(doc).OfClass(typeof(SharedParameterElement)).Cast<SharedParameterElement>().ToList();
            _schedule = ViewSchedule.CreateSchedule(doc, new ElementId(BuiltInCategory.OST_Assemblies));
            if (_schedule.ViewTemplateId != ElementId.InvalidElementId)
            {
                _schedule.ViewTemplateId = ElementId.InvalidElementId;
            }
            _schedule.Name = this.Settings.Name + " Spools";
            _schedule.Definition.ShowHeaders = false;
            _schedule.Definition.ShowTitle = false;
            var spoolMapParameter = sharedParameters.FirstOrDefault(p => p.Name == KeyDefs.BIMPro.FpSpoolMap.ParameterName);
            // The spool-map field exists only to carry the equality filter and is hidden
            // afterwards, so the visible column is Mark.
            var spoolMapField = _schedule.Definition.AddField(new SchedulableField(ScheduleFieldType.Instance, spoolMapParameter.Id));
            _schedule.Definition.AddFilter(new ScheduleFilter(spoolMapField.FieldId, ScheduleFilterType.Equal, Settings.Name));
            spoolMapField.IsHidden = true;
            var markField = _schedule.Definition.AddField(new SchedulableField(ScheduleFieldType.Instance, new ElementId(BuiltInParameter.ALL_MODEL_MARK)));
            markField.SheetColumnWidth = 0.14583333333333334;
            _schedule.Definition.AddSortGroupField(new ScheduleSortGroupField(markField.FieldId));
            // A narrow, unlabelled category column is added when either the default view or the
            // enabled second view is colour coded.
            if (Settings.DefaultView.ColorCodeView || (Settings.AddSecondView && Settings.SecondView.ColorCodeView))
            {
                var categoryField = _schedule.Definition.AddField(new SchedulableField(ScheduleFieldType.Instance, new ElementId(BuiltInParameter.ELEM_CATEGORY_PARAM_MT)));
                categoryField.SheetColumnWidth = 0.041666666666666664;
                categoryField.ColumnHeading = "";
            }
        }

        /// <summary>
        /// Returns the titleblock's top-left corner as the schedule's placement point on the sheet.
        /// </summary>
        private XYZ calculateScheduleLocation()
        {
            var titleblockBBox = Titleblock.get_BoundingBox(Sheet);
            return new XYZ(titleblockBBox.Min.X, titleblockBBox.Max.Y, 0);
        }

        internal void PlaceScheduleOnSheet(Document doc)
        {
            XYZ location = calculateScheduleLocation();
            this._scheduleInstance = ScheduleSheetInstance.Create(doc, Sheet.Id, Schedule.Id, location);
        }

        /// <summary>
        /// Sets the view's integer scale so the view fits the sheet grid area given by the
        /// definition. The area spans TopRight minus BottomLeft plus one cells in each direction,
        /// less the additional width or height. Example: columns 2 to 5 at width 0.1 with
        /// additional width 0.05 give 0.35; a view 10 wide gives ratio 28.57, rounded up to 29.
        /// </summary>
        internal void SetViewScaleByGridSize(SketchableView_Revit sketchableView, SheetElementDefinition sheetElementDefinition)
        {
            var viewSize = ViewUtils.CalculateSizeOnView(sketchableView.View);
            double totalSheetGridTilesWidth = ((sheetElementDefinition.TopRightCell.ColumnIndex + 1) - sheetElementDefinition.BottomLeftCell.ColumnIndex) * (sheetElementDefinition.SheetGrid.ColumnWidth);
            
            double totalSheetGridTilesHeight = ((sheetElementDefinition.TopRightCell.RowIndex + 1) - sheetElementDefinition.BottomLeftCell.RowIndex) * (sheetElementDefinition.SheetGrid.RowHeight);
            
            var widthScale = viewSize.X / (totalSheetGridTilesWidth - sheetElementDefinition.AdditionalWidth);
            var heightScale = viewSize.Y / (totalSheetGridTilesHeight - sheetElementDefinition.AdditionalHeight);
            var widthScaleInt = Convert.ToInt32(Math.Ceiling(widthScale));
            // A ratio at or just under a whole number gets one more step. Example: 30.0 or 29.995
            // both round to 30 and then become 31, keeping a margin.
            if (Math.Abs(widthScaleInt - widthScale) <= 0.01)
            {
                widthScaleInt += 1;
            }
            var heightScaleInt = Convert.ToInt32(Math.Ceiling(heightScale));
            if (Math.Abs(heightScaleInt - heightScale) <= 0.01)
            {
                heightScaleInt += 1;
            }
            if (widthScaleInt == 0)
            {
                widthScaleInt = 1;
            }
            if (heightScaleInt == 0)
            {
                heightScaleInt = 1;
            }
            int scaleToSet = 0;
            // The larger raw ratio decides which rounded scale is used, so the view fits in both
            // directions; the result is then held to at least 5.
            if (widthScale > heightScale)
            {
                scaleToSet = widthScaleInt;
            }
            else
            {
                scaleToSet = heightScaleInt;
            }
            if (scaleToSet < 5)
            {
                scaleToSet = 5;
            }
            sketchableView.View.Scale = scaleToSet;
        }
    }
}
