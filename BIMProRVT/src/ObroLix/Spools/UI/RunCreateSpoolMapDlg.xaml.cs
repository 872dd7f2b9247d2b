/*
 * Shows a dialog that gathers spool map settings for a set of Revit assemblies and exposes them
 * through Settings and Result. The constructor loads settings from the model's XML file if it
 * exists, else from the user file, else defaults. It then fills the lists from the document's
 * title blocks, the given assemblies' services and fixed view type and visibility tables, and
 * binds the window to Settings. Selection handlers keep the plan-only check boxes and template
 * lists in step with the chosen view types. The create button, or Return, checks the name and
 * title block, fills a new settings object and sets Result to Ok only if every check passes; the
 * closing handler writes Settings to both the user and model files.
 */
using BradeLia;
using BradeLia.Net.Extensions.Primitives;
using static BradeLia.Net.Utilities.StringValidators;
using BradeLia.XMLSettings;
using ObroLix.HELPERS;
using static ObroLix.HELPERS.Application.FabPro1;
using ObroLix.HELPERS.Families;
using ObroLix.BRADELIA.WPF.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using BradeLia.Logging;
using ViewFrames_Revit.Views;
using Visibility = System.Windows.Visibility;

namespace ObroLix.Spools.UI
{
    /// <summary>
    /// Interaction logic for RunSpoolMapDlg.xaml
    /// </summary>
    public partial class RunCreateSpoolMapDlg : BIMProWindow
    {
        /// <summary>
        /// The model whose views, sheets, title blocks and templates fill and check the dialog; its
        /// Title also selects the model settings file.
        /// </summary>
        private Document _doc;
        /// <summary>
        /// Distinct service names of the given assemblies, sorted alphabetically, shown in the
        /// services list.
        /// </summary>
        private List<string> _serviceNames;
        /// <summary>
        /// Keyed "Family: Type" so types with the same name in different families stay apart; the
        /// key is what the title block combo shows and what TitleblockSymbolName stores.
        /// </summary>
        private Dictionary<string, FamilySymbolSize> _titleblockNameSymbolSizes;

        /// <summary>
        /// Maps each visibility option's description text to its value, so the combos show text and
        /// btnCreate_Click turns the chosen text back into the value; being static, each new dialog
        /// replaces it.
        /// </summary>
        private static Dictionary<string, SpoolMapVisibilityOptions> _visibilityOptions;

        /// <summary>
        /// Description-to-value table for the nine view types, shared as item source by both view
        /// type combos.
        /// </summary>
        private static Dictionary<string, SpoolMapViewTypeOption> _descriptionViewTypes;

        /// <summary>
        /// Level name to id for the document, rebuilt by each constructor call.
        /// </summary>
        private static Dictionary<string, ElementId> _levelNameIds;

        /// <summary>
        /// Bound as DataContext while the dialog is open and replaced by a fresh object when a
        /// create passes its name and title block checks; whatever it holds when the window closes
        /// is saved.
        /// </summary>
        internal SpoolMapSettings Settings;

        /// <summary>
        /// Starts as Cancel and only the end of btnCreate_Click sets Ok, so every other way of
        /// closing leaves Cancel.
        /// </summary>
        internal DialogResult Result;

        internal RunCreateSpoolMapDlg(Document doc, List<AssemblyInstance> assemblies)
        {
            Log.Instance.Debug("RunCreateSpoolMapDlg start");
            
            // Model-specific path, keyed by doc.Title; passing an empty title in the next
            // statement gives the user-wide path.
            var spoolMapSettingsDocPath =
                DocUtils.GetModelOrUserSettingsPathName(SettingsType.SpoolMapSettings, doc.Title);

            var spoolMapSettingsUserPath =
                DocUtils.GetModelOrUserSettingsPathName(SettingsType.SpoolMapSettings, string.Empty);

            // The model file takes precedence over the user file, so a model can override the user
            // defaults.
            if (File.Exists(spoolMapSettingsDocPath))
                //info = view spool map settings can be overriden for a doc.
                //The idea is to allow a Diff title block, but a common / config for view types / templates etc.
                Settings = SpoolMapSettings.DeSerializeFromXml(doc, spoolMapSettingsDocPath);
            else if (File.Exists(spoolMapSettingsUserPath))
                Settings = SpoolMapSettings.DeSerializeFromXml(doc, spoolMapSettingsUserPath);

            // Covers both no file found and a deserialization that returns null.
            if (Settings == null)
                Settings = new SpoolMapSettings();

            _doc = doc;
            Result = ObroLix.HELPERS.Application.FabPro1.DialogResult.Cancel;

            var assemblyNames = new List<string>();
            // One assembly can carry several services and one service can appear on several
            // assemblies, hence collecting everything before Distinct.
            foreach (var a in assemblies)
                assemblyNames.AddRange(SpoolHelpers_Revit.GetAssemblyServices(a));

            _serviceNames = assemblyNames.Distinct().OrderBy(pString => pString).ToList();

            _titleblockNameSymbolSizes = new Dictionary<string, FamilySymbolSize>();
            // Every title block type loaded in the model; when there are none the combo stays
            // empty and btnCreate_Click stops with the missing title block message.
            var source = new FilteredElementCollector(doc)
                .OfClass(typeof(FamilySymbol))
                .OfCategory(BuiltInCategory.OST_TitleBlocks)
                .Cast<FamilySymbol>().ToList();

            //allow duplicate family symbol names if UI focus is > Family Name: Symbol Name
            foreach (var v in source.ToList())
                if (!_titleblockNameSymbolSizes.ContainsKey(v.FamilyName + ": " + v.Name))
                    _titleblockNameSymbolSizes.Add(v.FamilyName + ": " + v.Name, new FamilySymbolSize(v));

            // Keyed by description so the combos show readable text, with Plan as the first key
            // added.
            _descriptionViewTypes = new Dictionary<string, SpoolMapViewTypeOption>
            {
                {SpoolMapViewTypeOption.Plan.GetDescription<SpoolMapViewTypeOption>(), SpoolMapViewTypeOption.Plan},
                {
                    SpoolMapViewTypeOption.SEIsometric.GetDescription<SpoolMapViewTypeOption>(),
                    SpoolMapViewTypeOption.SEIsometric
                },
                {
                    SpoolMapViewTypeOption.SWIsometric.GetDescription<SpoolMapViewTypeOption>(),
                    SpoolMapViewTypeOption.SWIsometric
                },
                {
                    SpoolMapViewTypeOption.NEIsometric.GetDescription<SpoolMapViewTypeOption>(),
                    SpoolMapViewTypeOption.NEIsometric
                },
                {
                    SpoolMapViewTypeOption.NWIsometric.GetDescription<SpoolMapViewTypeOption>(),
                    SpoolMapViewTypeOption.NWIsometric
                },
                {
                    SpoolMapViewTypeOption.NIsometric.GetDescription<SpoolMapViewTypeOption>(),
                    SpoolMapViewTypeOption.NIsometric
                },
                {
                    SpoolMapViewTypeOption.EIsometric.GetDescription<SpoolMapViewTypeOption>(),
                    SpoolMapViewTypeOption.EIsometric
                },
                {
                    SpoolMapViewTypeOption.WIsometric.GetDescription<SpoolMapViewTypeOption>(),
                    SpoolMapViewTypeOption.WIsometric
                },
                {
                    SpoolMapViewTypeOption.SIsometric.GetDescription<SpoolMapViewTypeOption>(),
                    SpoolMapViewTypeOption.SIsometric
                }
            };

            // Built from every Level in the document.
            _levelNameIds = new Dictionary<string, ElementId>();
            foreach (var l in new FilteredElementCollector(doc)
                .OfClass(typeof(Level)).Cast<Level>().ToList()) _levelNameIds.Add(l.Name, l.Id);

            // Same description-to-value pattern for the three visibility choices.
            _visibilityOptions = new Dictionary<string, SpoolMapVisibilityOptions>
            {
                {SpoolMapVisibilityOptions.Hide.GetDescription<SpoolMapVisibilityOptions>(), SpoolMapVisibilityOptions.Hide},
                {SpoolMapVisibilityOptions.Halftone.GetDescription<SpoolMapVisibilityOptions>(), SpoolMapVisibilityOptions.Halftone},
                {SpoolMapVisibilityOptions.Black.GetDescription<SpoolMapVisibilityOptions>(), SpoolMapVisibilityOptions.Black}
            };

            // Controls exist only after InitializeComponent, and Settings is already non-null
            // here, so any selection handler raised by the index assignments below can write to
            // it.
            InitializeComponent();

            lstServices.ItemsSource = _serviceNames;
            cmbTitleblock.ItemsSource = _titleblockNameSymbolSizes.Keys;
            cmbTitleblock.SelectedIndex = 0; 
            // One key collection serves both view type combos, so both offer the same nine
            // choices.
            cmbDefaultViewType.ItemsSource = cmbSecondViewType.ItemsSource = _descriptionViewTypes.Keys;
            cmbDefaultViewType.SelectedIndex = 0;
            cmbSecondViewType.SelectedIndex = 0;
            cmbDefaultViewVisibility.ItemsSource =
                cmbSecondViewVisibility.ItemsSource = _visibilityOptions.Keys;
            cmbDefaultViewVisibility.SelectedIndex = 0;
            cmbSecondViewVisibility.SelectedIndex = 0;

            // Binding then moves the controls above from index 0 to the loaded settings.
            DataContext = Settings;

            //grid to grid and layout dimensions are only enabled for plan view types
            cbDefaultGridToGrid.IsEnabled = Settings.DefaultView.ViewType == SpoolMapViewTypeOption.Plan;
            // Plan-only options for the second view follow its loaded view type; after this the
            // selection handlers keep them updated.
            cbSecondGridToGrid.IsEnabled = Settings.SecondView.ViewType == SpoolMapViewTypeOption.Plan;
            cbDefaultViewLayoutDimensions.IsEnabled = Settings.DefaultView.ViewType == SpoolMapViewTypeOption.Plan;
            cbSecondViewLayoutDimensions.IsEnabled = Settings.SecondView.ViewType == SpoolMapViewTypeOption.Plan;

            Log.Instance.Debug("RunCreateSpoolMapDlg end");

        }

        /// <summary>
        /// Enables the plan-only check boxes only when the chosen text equals Plan's description,
        /// so picking any isometric disables both; the template list is then rebuilt and reset to
        /// its first key.
        /// </summary>
        private void cmbDefaultViewType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            cbDefaultViewLayoutDimensions.IsEnabled = cbDefaultGridToGrid.IsEnabled =
                cmbDefaultViewType.SelectedValue as string == SpoolMapViewTypeOption.Plan.GetDescription<SpoolMapViewTypeOption>();
            // Rebuilt on every change so the list reflects the document's current templates.
            var _viewTemplatesList = getViewTemplatesList();
            cmbDefaultViewTemplate.ItemsSource = _viewTemplatesList.Keys;
            cmbDefaultViewTemplate.SelectedIndex = 0;
        }

        private void cmbSecondViewType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            cbSecondViewLayoutDimensions.IsEnabled = cbSecondGridToGrid.IsEnabled =
                cmbSecondViewType.SelectedValue as string == SpoolMapViewTypeOption.Plan.GetDescription<SpoolMapViewTypeOption>();
            var _viewTemplatesList = getViewTemplatesList();
            cmbSecondViewTemplate.ItemsSource = _viewTemplatesList.Keys;
            cmbSecondViewTemplate.SelectedIndex = 0;
        }

        /// <summary>
        /// Returns template name to id, starting with "&lt;None&gt;" mapped to InvalidElementId,
        /// and leaves out every template whose id matches a schedule template.
        /// </summary>
        private Dictionary<string, ElementId> getViewTemplatesList()
        {
            var _viewTemplatesList = new Dictionary<string, ElementId>();
            _viewTemplatesList.Add("<None>", ElementId.InvalidElementId);


            // Ids of schedule templates, gathered into a set for the exclusion test below.
            var _scheduleViews = ViewUtils.GetViewScheduleTemplates(_doc);
            //strip those
            var _scheduleViewTemplateIds =
                new HashSet<ElementId>(_scheduleViews.Select(p => p.Id).Distinct());
            //ViewTemplates includes view schedule templates, so remove them
            ViewUtils.GetViewTemplates(_doc).Where(p => !_scheduleViewTemplateIds.Contains(p.Id))
                .ToList().ForEach(p => _viewTemplatesList.Add(p.Name, p.Id));
            return _viewTemplatesList;
        }

        //spool map name could be empty and cause issues when creating drawings
        private void spoolMapNameHandler(object sender, TextChangedEventArgs args)
        {
            // Senders that are not a TextBox skip both checks and simply hide the warning.
            if (sender is System.Windows.Controls.TextBox textBox)
            {
                // Whitespace-only text counts as empty, for example "   ".
                if (string.IsNullOrWhiteSpace(textBox.Text))
                {
                    spoolMapNameWarning.Text =
                        "Spool Map name cannot be empty";
                    spoolMapNameWarning.Visibility =
                        Visibility.Visible;
                    return;
                }

                //this would cause issues in drawing creation
                if (BradeLiaFabClient_NameValidator.IsInvalid(textBox.Text))
                {
                    // Lists each offending character separated by spaces under the first line.
                    spoolMapNameWarning.Text =
                        "Spool Map name cannot contain characters\n" + string.Join(" ",
                            BradeLiaFabClient_NameValidator.GetInvalidChars(textBox.Text));
                    spoolMapNameWarning.Visibility =
                        Visibility.Visible;
                    return;
                }
            }

            // Reached only when the text passes both checks, so the warning clears as soon as the
            // name is corrected.
            spoolMapNameWarning.Visibility = Visibility.Collapsed;
        }

        private void btnCreate_Click(object sender, RoutedEventArgs e)
        {
            // A fresh settings object is filled from the controls, so values bound from the loaded
            // file are not carried over.
            // A failed name or title block check puts the bound object back, so closing afterwards
            // saves what the controls show.
            var boundSettings = Settings;
            Settings = new SpoolMapSettings();

            Settings.Name = tbName.Text;

            // Views and sheets are collected on each click, so names created since the dialog
            // opened are still caught.
            var allViews = new FilteredElementCollector(_doc)
                .OfClass(typeof(View)).Cast<View>().ToList();

            var allSheets = new FilteredElementCollector(_doc)
                .OfClass(typeof(ViewSheet)).Cast<ViewSheet>().ToList();

            //check if there are any views or sheets with the same name
            foreach (View _view in allViews)
                if (Settings.Name == _view.Name)
                {
                    TaskDialog.Show("Spool Map already exists. Please change the name of the spool map to a new name.",
                        "Error: Spool Map Name(View) Already Exists");
                    // The window stays open so the user can change the name and press Create
                    // again.
                    Result = ObroLix.HELPERS.Application.FabPro1.DialogResult.Cancel;
                    Settings = boundSettings;
                    return;
                }

            foreach (ViewSheet _sheet in allSheets)
                if (Settings.Name == _sheet.Name)
                {
                    TaskDialog.Show("Spool Map already exists. Please change the name of the spool map to a new name.",
                        "Error: Spool Map Name(Sheet) Already Exists");
                    Result = ObroLix.HELPERS.Application.FabPro1.DialogResult.Cancel;
                    Settings = boundSettings;
                    return;
                }

            // Only the highlighted services are copied; with none selected the list stays empty
            // and IsValid decides the outcome.
            foreach (var serviceName in lstServices.SelectedItems) Settings.ServiceNames.Add((string) serviceName);

            Settings.TitleblockSymbolName = cmbTitleblock.SelectedValue?.ToString();

            // The size is looked up with the same "Family: Type" key the combo shows; no selection
            // gives null.
            Settings.TitleblockSize = cmbTitleblock.SelectedValue is string titleblockName
                ? _titleblockNameSymbolSizes[titleblockName]
                : null;
            if (Settings.TitleblockSize ==
                null) //TitleblockNameSymbolSizes can be null if no titleblock families are loaded
            {
                MessageBox.Show("Titleblock is missing. Please choose a titleblock to add to the sheet.",
                    "Error: Titleblock is Missing");
                Result = ObroLix.HELPERS.Application.FabPro1.DialogResult.Cancel;
                Settings = boundSettings;
                return;
            }

            // From here on every value comes from the controls rather than the bound object.
            Settings.CreateSchedule = cbCreateSchedule.IsChecked.Value;
            Settings.AddSecondView = cbAddSecondView.IsChecked.Value;
            // Selected text is mapped back to its enum value through the description table built
            // in the constructor.
            Settings.DefaultView.ViewType = _descriptionViewTypes[(string) cmbDefaultViewType.SelectedValue];
            Settings.DefaultView.AddSpoolTags = cbDefaultAddSpoolTags.IsChecked.Value;
            Settings.DefaultView.ColorCodeView = cbDefaultColorCodeView.IsChecked.Value;
            Settings.DefaultView.ApplyViewTemplate = cbApplyDefaultViewTemplate.IsChecked.Value;
            // A saved template this model lacks leaves no selection; null is stored as "<None>".
            Settings.DefaultView.ViewTemplateName = cmbDefaultViewTemplate.SelectedValue?.ToString();
            Settings.DefaultView.SpoolMapVisibilityOption =
                _visibilityOptions[(string) cmbDefaultViewVisibility.SelectedValue];
            Settings.DefaultView.LayoutDimensions = cbDefaultViewLayoutDimensions.IsChecked.Value;
            Settings.DefaultView.GridToGrid = cbDefaultGridToGrid.IsChecked.Value;

            // The second view is filled the same way even when AddSecondView is false.
            Settings.SecondView.ViewType = _descriptionViewTypes[(string) cmbSecondViewType.SelectedValue];
            Settings.SecondView.AddSpoolTags = cbAddSpoolTagsSecondView.IsChecked.Value;
            Settings.SecondView.ColorCodeView = cbColorCodeSecondView.IsChecked.Value;
            Settings.SecondView.ApplyViewTemplate = cbApplySecondViewTemplate.IsChecked.Value;
            Settings.SecondView.ViewTemplateName = cmbSecondViewTemplate.SelectedValue?.ToString();
            Settings.SecondView.LayoutDimensions = cbSecondViewLayoutDimensions.IsChecked.Value;
            Settings.SecondView.SpoolMapVisibilityOption =
                _visibilityOptions[(string) cmbSecondViewVisibility.SelectedValue];
            Settings.SecondView.GridToGrid = cbSecondGridToGrid.IsChecked.Value;

            // On failure the method returns with Settings still the new object and Result
            // unchanged, and the window stays open.
            if (!Settings.IsValid())
                return;

            // Ok is set before Close, so Window_Closing saves the settings just gathered.
            Result = ObroLix.HELPERS.Application.FabPro1.DialogResult.Ok;
            Close();
        }

        /// <summary>
        /// Return takes the same path as the Create button; Escape closes leaving Result as it is,
        /// normally Cancel.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    // Passing the key arguments as RoutedEventArgs works because KeyEventArgs
                    // derives from it.
                    btnCreate_Click(sender, e);

                    break;
                case Key.Escape:
                    Close();
                    break;
            }
        }

        /// <summary>
        /// Writes the user file first and then the model file, so both hold the same settings and
        /// the next dialog for this model reads the model copy.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            //save as user default first
            Settings.SerializeToXml(DocUtils.GetModelOrUserSettingsPathName(SettingsType.SpoolMapSettings,
                string.Empty));
        
            //save model settings too
            Settings.SerializeToXml(DocUtils.GetModelOrUserSettingsPathName(SettingsType.SpoolMapSettings,
                _doc.Title));
        }

        /// <summary>
        /// Keeps Settings.TitleblockSize in step with the combo while the dialog is open.
        /// </summary>
        private void cmbTitleblock_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // -1 means no selection, for example after the list's item source changes; it is
            // forced back to the first item.
            if (cmbTitleblock.SelectedIndex <= -1)
                cmbTitleblock.SelectedIndex = 0;

            Settings.TitleblockSize = _titleblockNameSymbolSizes[(string) cmbTitleblock.SelectedValue];
        }
    }
}
