/*
 * Wraps one SpoolSheetSettings for the spool sheet settings dialog; nearly every property reads or
 * writes the wrapped settings directly, so edits land there at once. The constructor reads the
 * model's view templates and titleblock types into sorted name lists, wraps each isometric,
 * elevation and plan setting in its own view, builds the titleblock parameter map views and
 * creates the conduit and other schedule tab view models. Titleblock choice switches between a
 * custom family mapping and a built-in size. The BOM sort radio buttons share one sort order plus
 * a grouping flag.
 */
using Autodesk.Revit.DB;
using BradeLia.Common.Enumerations;
using BradeLia.Net.Extensions.Primitives;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Families;
using ObroLix.HELPERS.Sheets;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Tags.UI.ViewModel;
using ViewFrames.Schedules;
using ViewFrames.Sheets;
using ViewFrames.UI.ViewModels;
using ViewFrames_Revit.Sheets;
using ViewFrames_Revit.Views;

namespace ObroLix.Spools.Views
{
    /// <summary>
    /// What the DIY spool sheet dialog shows of a SpoolSheetSettings: each property reads and
    /// writes the settings it was made with, so GetSettings always returns the edited values.
    /// </summary>
    internal class SpoolSheetSettingsView_4_4_2_2 : INotifyPropertyChanged
    {
        /// <summary>
        /// Placeholder put at index 0 of every template name list, standing for no template.
        /// </summary>
        private const string NoTemplate = "<None>";

        /// <summary>
        /// Shared with the caller and never copied, so GetSettings returns this same object with
        /// all the edits applied.
        /// </summary>
        private readonly SpoolSheetSettings _settings;
        private readonly Document _doc;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged so bound controls re-read the named property. Several setters
        /// call it for more than one name when one value drives several properties.
        /// </summary>
        private void onChanged(string prop) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop)); }

        /// <summary>
        /// The template lists start with "&lt;None&gt;", which the dialog takes to be index 0.
        /// </summary>
        public SpoolSheetSettingsView_4_4_2_2(SpoolSheetSettings settings, Document doc)
        {
            _settings = settings;
            _doc = doc;

            // The model's view templates are fetched once and then split by view class into the
            // name lists for the 3D, section, plan and schedule choices.
            var templates = ViewUtils.GetViewTemplates(doc).ToList();
            View3DTemplateNames = getTemplateNames(templates.OfType<View3D>());
            ViewSectionTemplateNames = getTemplateNames(templates.OfType<ViewSection>());
            ViewPlanTemplateNames = getTemplateNames(templates.OfType<ViewPlan>());
            ScheduleViewTemplates = getTemplateNames(templates.OfType<ViewSchedule>());

            // Fills the titleblock list before any binding needs it.
            RefreshTitleblockFullNames(doc);

            // Each setting gets its own view, and the views share the template name lists built
            // just above.
            IsometricViewSettingViews = new ObservableCollection<ViewCreationIsometricSettingView>(
                settings.IsometricViewSettings.Select(p => new ViewCreationIsometricSettingView(doc, p, View3DTemplateNames)));
            ElevationViewSettingViews = new ObservableCollection<ViewCreationElevationSettingView>(
                settings.ElevationViewSettings.Select(p => new ViewCreationElevationSettingView(doc, p, ViewSectionTemplateNames)));
            PlanViewSettingViews = new ObservableCollection<ViewCreationPlanSettingView>(
                settings.PlanViewSettings.Select(p => new ViewCreationPlanSettingView(doc, p, ViewPlanTemplateNames)));

            // Builds the parameter map rows from the current titleblock map, or an empty list when
            // there is none.
            setParameterMapViews();

            ConduitSchedule = new ConduitSchedule_VM(settings.ConduitScheduleSettings);
            OtherTab = new OtherTab_VM(settings.OtherTabSettings, new OtherTabModelData_Revit(doc));
        }

        internal SpoolSheetSettings GetSettings() => _settings;

        /// <summary>
        /// Removes duplicate names, sorts them and then puts the placeholder first. Example:
        /// templates named "B", "A" and "B" give "&lt;None&gt;", "A", "B".
        /// </summary>
        private static List<string> getTemplateNames(IEnumerable<View> templates)
        {
            var names = templates.Select(p => p.Name).Distinct().OrderBy(p => p).ToList();
            names.Insert(0, NoTemplate);
            return names;
        }

        #region Titleblock

        /// <summary>
        /// "Family: Type" of every titleblock type in the model, with the BIMPro titleblocks of
        /// every size, sorted.
        /// </summary>
        public List<string> TitleblockFamilyNames { get; private set; }

        /// <summary>
        /// Collects every titleblock family type in the model as a full name, then adds the
        /// built-in titleblock of each size, using the size's name as both family and type.
        /// Distinct keeps a built-in titleblock that is already loaded from appearing twice.
        /// SelectedTitleblock is notified as well, so the box re-finds its value in the new list.
        /// </summary>
        internal void RefreshTitleblockFullNames(Document doc)
        {
            var names = new FilteredElementCollector(doc)
                .OfClass(typeof(FamilySymbol))
                .OfCategory(BuiltInCategory.OST_TitleBlocks)
                .Cast<FamilySymbol>()
                .Select(p => BIMProFamilyName.GetFullName(p.FamilyName, p.Name))
                .ToList();
            foreach (TitleBlockSize size in Enum.GetValues(typeof(TitleBlockSize)))
            {
                var name = BIMProFamilyName.GetTitleblockName(size);
                names.Add(BIMProFamilyName.GetFullName(name, name));
            }

            TitleblockFamilyNames = names.Distinct().OrderBy(p => p).ToList();
            onChanged(nameof(TitleblockFamilyNames));
            onChanged(nameof(SelectedTitleblock));
        }

        /// <summary>
        /// Switching modes changes where SelectedTitleblock reads from, so that property is
        /// notified too.
        /// </summary>
        public bool LoadCustomTitleblock
        {
            get => _settings.UseCustomTitleblock;
            set
            {
                _settings.UseCustomTitleblock = value;
                onChanged(nameof(LoadCustomTitleblock));
                onChanged(nameof(SelectedTitleblock));
            }
        }

        public FamilySymbolMap TitleblockMap => _settings.TitleblockMap;

        /// <summary>
        /// With a custom titleblock, the mapped type (choosing one maps it anew); else the BIMPro
        /// titleblock of the chosen size (choosing one sets the size).
        /// </summary>
        public string SelectedTitleblock
        {
            get
            {
                // In custom mode the answer comes from the stored family map, and it is null when
                // no map exists yet.
                if (LoadCustomTitleblock)
                {
                    return TitleblockMap == null ? null : BIMProFamilyName.GetFullName(TitleblockMap.FamilyName, TitleblockMap.SymbolName);
                }

                // Otherwise the name is built the same way RefreshTitleblockFullNames builds the
                // built-in entries, so it matches an item in the list.
                var name = BIMProFamilyName.GetTitleblockName(_settings.UserSizeSelect);
                return BIMProFamilyName.GetFullName(name, name);
            }
            set
            {
                // Ignores blank text and the value already shown, so a binding that writes back
                // the current choice does not build a new map.
                if (string.IsNullOrWhiteSpace(value) || value == SelectedTitleblock)
                {
                    return;
                }

                BIMProFamilyName.GetSplitName(value, out string familyName, out string symbolName);
                if (LoadCustomTitleblock)
                {
                    // Choosing a custom type replaces the whole map, so the parameter rows are
                    // rebuilt against the new map.
                    _settings.TitleblockMap = new FamilySymbolMap(SymbolUsageType.Titleblock, SpoolSheetSettings.BimProParameters,
                        SpoolSheetSettings.TitleblockCategoryParameters, _doc, familyName, symbolName);
                    setParameterMapViews();
                }
                else
                {
                    // Finds the size whose titleblock name equals the chosen family. If none
                    // matches, the size is left as it was.
                    foreach (TitleBlockSize size in Enum.GetValues(typeof(TitleBlockSize)))
                    {
                        if (BIMProFamilyName.GetTitleblockName(size) == familyName)
                        {
                            _settings.UserSizeSelect = size;
                        }
                    }
                }

                onChanged(nameof(SelectedTitleblock));
            }
        }

        /// <summary>
        /// Reads null without a map, and a value written while there is no map is dropped, although
        /// the change is still announced.
        /// </summary>
        public string CustomTitleblockPath
        {
            get => TitleblockMap?.FullPath;
            set
            {
                if (TitleblockMap != null)
                {
                    TitleblockMap.FullPath = value;
                }
                onChanged(nameof(CustomTitleblockPath));
            }
        }

        /// <summary>
        /// The bounds as text; text that is not a number unsets the bound.
        /// </summary>
        public string TitleblockMinX
        {
            // The bounds are nullable numbers: "12.5" is stored as 12.5, while "" or "abc" clears
            // the bound, which then reads back as null.
            get => _settings.TitleblockMinX?.ToString();
            set { _settings.TitleblockMinX = parseBound(value); onChanged(nameof(TitleblockMinX)); }
        }

        public string TitleblockMaxX
        {
            get => _settings.TitleblockMaxX?.ToString();
            set { _settings.TitleblockMaxX = parseBound(value); onChanged(nameof(TitleblockMaxX)); }
        }

        public string TitleblockMinY
        {
            get => _settings.TitleblockMinY?.ToString();
            set { _settings.TitleblockMinY = parseBound(value); onChanged(nameof(TitleblockMinY)); }
        }

        public string TitleblockMaxY
        {
            get => _settings.TitleblockMaxY?.ToString();
            set { _settings.TitleblockMaxY = parseBound(value); onChanged(nameof(TitleblockMaxY)); }
        }

        /// <summary>
        /// double.TryParse without a culture argument parses with the current culture's number
        /// format.
        /// </summary>
        private static double? parseBound(string value) => double.TryParse(value, out double bound) ? bound : (double?)null;

        private ObservableCollection<SpoolSheetParameterMapView> _parameterMapViews;
        public ObservableCollection<SpoolSheetParameterMapView> ParameterMapViews
        {
            get => _parameterMapViews;
            set { _parameterMapViews = value; onChanged(nameof(ParameterMapViews)); }
        }

        /// <summary>
        /// Maps the BIMPro parameters anew on the titleblock, dropping the names chosen so far.
        /// </summary>
        internal void RefreshParameterMaps()
        {
            if (TitleblockMap != null)
            {
                // Clears the list before SetParameterMaps runs, so no earlier mappings remain
                // beside the new ones.
                TitleblockMap.ParameterMaps = new List<ParameterMap>();
                TitleblockMap.SetParameterMaps(SpoolSheetSettings.BimProParameters);
            }
            setParameterMapViews();
        }

        private void setParameterMapViews()
        {
            // Always makes a new collection, ordered by the row views' default comparison, and the
            // property setter announces it.
            ParameterMapViews = TitleblockMap?.ParameterMaps == null
                ? new ObservableCollection<SpoolSheetParameterMapView>()
                : new ObservableCollection<SpoolSheetParameterMapView>(TitleblockMap.ParameterMaps.Select(p => new SpoolSheetParameterMapView(p)).OrderBy(p => p));
        }

        /// <summary>
        /// Starts empty, and only callers assign it.
        /// </summary>
        private List<string> _titleblockParameterNamesDisplay = new List<string>();
        public List<string> TitleblockParameterNamesDisplay
        {
            get => _titleblockParameterNamesDisplay;
            set { _titleblockParameterNamesDisplay = value; onChanged(nameof(TitleblockParameterNamesDisplay)); }
        }

        #endregion

        #region General

        public SpoolSheetStorageOption SheetStorageOption => _settings.SheetStorageOption;

        public SpoolSheetStorageOption SelectedSheetStorage
        {
            get => _settings.SheetStorageOption;
            set { _settings.SheetStorageOption = value; onChanged(nameof(SelectedSheetStorage)); }
        }

        public bool CreateSheetsForSingleElementSpoolSheets
        {
            get => _settings.SingleElementSpoolSheets;
            set { _settings.SingleElementSpoolSheets = value; onChanged(nameof(CreateSheetsForSingleElementSpoolSheets)); }
        }

        public string LogoFilePath
        {
            get => _settings.Logo;
            set { _settings.Logo = value; onChanged(nameof(LogoFilePath)); }
        }

        /// <summary>
        /// The places the logo can take, for the placement list.
        /// </summary>
        public LogoPositions LogoPosition { get; } = new LogoPositions();

        /// <summary>
        /// FirstOrDefault returns the default pair, with a null description, when the stored
        /// location matches no entry.
        /// </summary>
        public KeyValuePair<SheetPositionType, string> SelectedLogoPosition
        {
            get => LogoPosition.TextImagePlacements.FirstOrDefault(p => p.Key == _settings.LogoLocation);
            set { _settings.LogoLocation = value.Key; onChanged(nameof(SelectedLogoPosition)); }
        }

        /// <summary>
        /// Pairs each sheet position with its description, in the order GetEnumValues gives them.
        /// </summary>
        internal class LogoPositions
        {
            public List<KeyValuePair<SheetPositionType, string>> TextImagePlacements { get; } = EnumExtensions.GetEnumValues<SheetPositionType>()
                .Select(p => new KeyValuePair<SheetPositionType, string>(p, p.GetDescription())).ToList();
        }

        #endregion

        #region Views

        public List<string> View3DTemplateNames { get; }
        public List<string> ViewSectionTemplateNames { get; }
        public List<string> ViewPlanTemplateNames { get; }

        /// <summary>
        /// Metric when the model's display unit system is metric, otherwise decimal, so exactly one
        /// of the two is ever true.
        /// </summary>
        public bool UnitsIsMetric => _doc.DisplayUnitSystem == DisplayUnit.METRIC;
        public bool UnitsIsDecimal => !UnitsIsMetric;

        public ObservableCollection<ViewCreationIsometricSettingView> IsometricViewSettingViews { get; }
        public ObservableCollection<ViewCreationElevationSettingView> ElevationViewSettingViews { get; }
        public ObservableCollection<ViewCreationPlanSettingView> PlanViewSettingViews { get; }

        internal void AddIsometricViewSettingView(ViewCreationIsometricSettingView view) => IsometricViewSettingViews.Add(view);
        internal void AddElevationViewSettingView(ViewCreationElevationSettingView view) => ElevationViewSettingViews.Add(view);
        internal void AddPlanViewSettingView(ViewCreationPlanSettingView view) => PlanViewSettingViews.Add(view);

        /// <summary>
        /// Each list of views to remove is copied first, so removal still works when the list comes
        /// from the collection being changed.
        /// </summary>
        internal void RemoveIsometricViewSettingViews(IEnumerable<ViewCreationIsometricSettingView> views) => views.ToList().ForEach(p => IsometricViewSettingViews.Remove(p));
        internal void RemoveElevationViewSettingViews(IEnumerable<ViewCreationElevationSettingView> views) => views.ToList().ForEach(p => ElevationViewSettingViews.Remove(p));
        internal void RemovePlanViewSettingViews(IEnumerable<ViewCreationPlanSettingView> views) => views.ToList().ForEach(p => PlanViewSettingViews.Remove(p));

        #endregion

        #region Tags

        /// <summary>
        /// The constructor sets none of these, so they stay null until a caller assigns them.
        /// </summary>
        public SpoolSheetTagRule_ViewModel CutTagRule { get; set; }
        public SpoolSheetTagRule_ViewModel MaterialTagRule { get; set; }
        public SpoolSheetTagRule_ViewModel JointTagRule { get; set; }
        public SpoolSheetTagRule_ViewModel SizeTagRule { get; set; }
        public SpoolSheetTagRule_ViewModel ContinuationTagRule { get; set; }
        public QuickTag_ViewModel QuickTagViewModel { get; set; }

        /// <summary>
        /// The tag tab's parameter selector: the BIMPro parameters a spool sheet fills, each
        /// listed under its own name.
        /// </summary>
        public Dictionary<string, string> BuiltInTagValues { get; } = SpoolSheetSettings.BimProParameters.Distinct().ToDictionary(p => p);

        public string BuiltInTagValue { get; set; }

        #endregion

        #region Schedules

        /// <summary>
        /// Schedule view template names, with the placeholder first like the other template lists.
        /// </summary>
        public List<string> ScheduleViewTemplates { get; }

        /// <summary>
        /// The Electrical and Other schedule tabs, over the settings' conduit bend and other schedules.
        /// </summary>
        public ConduitSchedule_VM ConduitSchedule { get; }
        public OtherTab_VM OtherTab { get; }

        /// <summary>
        /// Sheet positions by their descriptions, as the location lists offer them.
        /// </summary>
        public List<string> ListOfBOMLocations => EnumExtensions.GetEnumValues<SheetPositionType>().Select(p => p.GetDescription()).ToList();

        /// <summary>
        /// A description that matches no position keeps the current one. Example: "abc" leaves the
        /// BOM location unchanged.
        /// </summary>
        private static SheetPositionType getPosition(string description, SheetPositionType current) =>
            description.GetByDescription<SheetPositionType>() ?? current;

        public bool ShowBOM
        {
            get => _settings.ShowBom;
            set { _settings.ShowBom = value; onChanged(nameof(ShowBOM)); }
        }

        public string SelectedBOMLocation
        {
            get => _settings.BomLocation.GetDescription();
            set { _settings.BomLocation = getPosition(value, _settings.BomLocation); onChanged(nameof(SelectedBOMLocation)); }
        }

        public string BomViewTemplateName => _settings.BomViewTemplateName;

        /// <summary>
        /// The selected BOM, second BOM and hanger BOM templates are stored by name, exactly as
        /// chosen.
        /// </summary>
        public string SelectedBOMViewTemplate
        {
            get => _settings.BomViewTemplateName;
            set { _settings.BomViewTemplateName = value; onChanged(nameof(SelectedBOMViewTemplate)); }
        }

        public string SelectedSecondBOMViewTemplate
        {
            get => _settings.SecondBomViewTemplateName;
            set { _settings.SecondBomViewTemplateName = value; onChanged(nameof(SelectedSecondBOMViewTemplate)); }
        }

        public string SelectedHangerBOMViewTemplate
        {
            get => _settings.HangerBomViewTemplateName;
            set { _settings.HangerBomViewTemplateName = value; onChanged(nameof(SelectedHangerBOMViewTemplate)); }
        }

        public bool SortBOM
        {
            get => _settings.SortBom;
            set { _settings.SortBom = value; onChanged(nameof(SortBOM)); }
        }

        /// <summary>
        /// The four sorting radio buttons: tag number, size and category set the sort order,
        /// family sets grouping.
        /// </summary>
        public bool SortTakeOffTagAlphanumerically
        {
            // True only when the BOM is not grouped and the order is ByTag, so turning grouping on
            // makes all three sort buttons read false.
            get => !_settings.GroupBom && _settings.BomSortOrder == BomSortingOptions.ByTag;
            set { setBomSortOrder(value, BomSortingOptions.ByTag); }
        }

        public bool SortSizesAscending
        {
            get => !_settings.GroupBom && _settings.BomSortOrder == BomSortingOptions.BySize;
            set { setBomSortOrder(value, BomSortingOptions.BySize); }
        }

        public bool SortBOMByClassification
        {
            get => !_settings.GroupBom && _settings.BomSortOrder == BomSortingOptions.Alphabetically;
            set { setBomSortOrder(value, BomSortingOptions.Alphabetically); }
        }

        public bool GroupByTypeSizeFamily
        {
            get => _settings.GroupBom;
            set { _settings.GroupBom = value; onChanged(nameof(GroupByTypeSizeFamily)); }
        }

        /// <summary>
        /// A radio button that turns off writes false, and that write is ignored. Only the button
        /// that turns on sets the order and clears grouping. Example: choosing size sets BySize and
        /// GroupBom to false, so SortSizesAscending reads true and the other three read false; all
        /// four are announced so every button updates.
        /// </summary>
        private void setBomSortOrder(bool isChosen, BomSortingOptions sortOrder)
        {
            if (!isChosen)
            {
                return;
            }

            _settings.BomSortOrder = sortOrder;
            _settings.GroupBom = false;
            onChanged(nameof(SortTakeOffTagAlphanumerically));
            onChanged(nameof(SortSizesAscending));
            onChanged(nameof(SortBOMByClassification));
            onChanged(nameof(GroupByTypeSizeFamily));
        }

        public bool ShowCutList
        {
            get => _settings.ShowCutList;
            set { _settings.ShowCutList = value; onChanged(nameof(ShowCutList)); }
        }

        /// <summary>
        /// The cut list and joint tracking locations use the same description lookup, with the same
        /// fallback to the current position.
        /// </summary>
        public string SelectedCutListLocation
        {
            get => _settings.CutListLocation.GetDescription();
            set { _settings.CutListLocation = getPosition(value, _settings.CutListLocation); onChanged(nameof(SelectedCutListLocation)); }
        }

        public string CutListViewTemplateName => _settings.CutListViewTemplateName;

        public string SelectedCutListViewTemplate
        {
            get => _settings.CutListViewTemplateName;
            set { _settings.CutListViewTemplateName = value; onChanged(nameof(SelectedCutListViewTemplate)); }
        }

        public string SelectedSecondCutListViewTemplate
        {
            get => _settings.SecondCutListViewTemplateName;
            set { _settings.SecondCutListViewTemplateName = value; onChanged(nameof(SelectedSecondCutListViewTemplate)); }
        }

        /// <summary>
        /// These flags are stored as chosen and not checked here.
        /// </summary>
        public bool NonBoughtOutCapsAsCuts
        {
            get => _settings.TreatNonBoughtOutCapsAsCuts;
            set { _settings.TreatNonBoughtOutCapsAsCuts = value; onChanged(nameof(NonBoughtOutCapsAsCuts)); }
        }

        public bool NonBoughtOutNipplesAsCuts
        {
            get => _settings.TreatNonBoughtOutNipplesAsCuts;
            set { _settings.TreatNonBoughtOutNipplesAsCuts = value; onChanged(nameof(NonBoughtOutNipplesAsCuts)); }
        }

        public bool NonBoughtOutOLetsAsCuts
        {
            get => _settings.TreatNonBoughtOutOLetsAsCuts;
            set { _settings.TreatNonBoughtOutOLetsAsCuts = value; onChanged(nameof(NonBoughtOutOLetsAsCuts)); }
        }

        public bool UseInterpretedEndPreps
        {
            get => _settings.UseInterpretedEndPreps;
            set { _settings.UseInterpretedEndPreps = value; onChanged(nameof(UseInterpretedEndPreps)); }
        }

        public bool ShowJointTrackingInfo
        {
            get => _settings.ShowJointTracking;
            set { _settings.ShowJointTracking = value; onChanged(nameof(ShowJointTrackingInfo)); }
        }

        public string SelectedJointTrackingLocation
        {
            get => _settings.JointTrackingLocation.GetDescription();
            set { _settings.JointTrackingLocation = getPosition(value, _settings.JointTrackingLocation); onChanged(nameof(SelectedJointTrackingLocation)); }
        }

        public string JointTrackingViewTemplateName => _settings.JointTrackingViewTemplateName;

        public string SelectedJointTrackingViewTemplate
        {
            get => _settings.JointTrackingViewTemplateName;
            set { _settings.JointTrackingViewTemplateName = value; onChanged(nameof(SelectedJointTrackingViewTemplate)); }
        }

        /// <summary>
        /// Stored as set, with no link to ShowJointTrackingInfo in this class.
        /// </summary>
        public bool ShowOnlyWeldedJoints
        {
            get => _settings.JointsOnlyShowWelds;
            set { _settings.JointsOnlyShowWelds = value; onChanged(nameof(ShowOnlyWeldedJoints)); }
        }

        #endregion
    }
}
