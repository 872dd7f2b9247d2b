/*
 * Runs a WPF dialog inside Revit for editing DIY spool sheet settings. It loads SpoolSheetSettings
 * from a caller-supplied path, or else from model-named and default files, and wraps them in a
 * SpoolSheetSettingsView_4_4_2_2 that serves as the DataContext for the tabs: titleblock, views,
 * tags, dimensions and schedules. The closing buttons check the titleblock boundary, write the
 * settings to SettingsPath and set ExitState for the caller. Every close also writes the settings
 * to the default and model-named files and leaves them in Settings. Custom boundaries are picked
 * on a temporary sheet inside a TransactionGroup that is rolled back afterwards: the dialog hides
 * for the pick, is shown again modally, and IsVisibleChanged then commits pending grid edits. The
 * tag tabs share one QuickTag_RevitController built from the quick tag rules and saved searches.
 */
using ObroLix.HELPERS;
using ObroLix.HELPERS.Extensions;
using ObroLix.HELPERS.Families;
using ObroLix.BRADELIA.WPF.Controls;
using ObroLix.Spools.Views;
using BradeLia.Logging;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.Application;
using BradeLia.UI.Extensions;
using BradeLia.XMLSettings;
using CydeVio.UserControls.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ViewFrames.Sheets;
using ViewFrames_Revit;
using ViewFrames_Revit.Sheets;
using ViewFrames_Revit.Views;
using Dimensions;
using Dimensions.Common.Enumerations;
using System.Collections.ObjectModel;
using Dimensions_Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Tags.UI;
using Tags.UI.ViewModel;
using SelectAllLike.Model;
using Tags_Revit;
using Tags.Model;
using QuickTagRule_ViewModel = Tags.UI.ViewModel.QuickTagRule_ViewModel;
using Family = Autodesk.Revit.DB.Family;
using Document = Autodesk.Revit.DB.Document;
using View = Autodesk.Revit.DB.View;
using ComboBox = System.Windows.Controls.ComboBox;
using TextBox = System.Windows.Controls.TextBox;
using Visibility = System.Windows.Visibility;
using BIMProKeys = BradeLia.Data.KeyDefs.BIMPro;
using System.Runtime.CompilerServices;
using BradeLia.Fab.Authentication;

namespace ObroLix.Spools.UI
{
    public partial class RunCreateDiySpoolSheetDlg : BIMProWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Revit Settings File Path
        /// </summary>
        public SettingsPath_View SettingsPath { get; set; }

        /// <summary>
        /// The settings the caller reads once the window has closed. They come from the view model
        /// in the constructor, are replaced by Open, and are overwritten in Window_Closing with the
        /// view model's final settings.
        /// </summary>
        internal SpoolSheetSettings Settings;
        /// <summary>
        /// View model bound as DataContext. Validation, saves, view row edits and boundary picks
        /// all read the current settings from it through GetSettings, and Open swaps in a new
        /// instance.
        /// </summary>
        private SpoolSheetSettingsView_4_4_2_2 _settingsView;
        internal SettingsXML<QuickTagSettings> QuickTagSettings;
        /// <summary>
        /// Dimension rules shown on the dimensions tab, filled by initializeBetaDimensionRules. The
        /// property raises no change notice itself, so Open raises one for it after replacing it.
        /// </summary>
        public IDimensionDataModel_4_4_2_2 DimensionDataModel { get; set; }
        /// <summary>
        /// The Revit document and its UI document. The UI document is needed to switch the active
        /// view and to take box picks on a sheet.
        /// </summary>
        private Document _doc;
        private UIDocument _uiDoc;
        /// <summary>
        /// Always Collapsed, so any element bound to it stays hidden.
        /// </summary>
        public Visibility InteractionVisibility => Visibility.Collapsed;
        /// <summary>
        /// Quick tag rules read from the shared settings file when the window is built, offered as
        /// the import list by btn_ImportQuickTagRule. A missing file or rule list gives an empty
        /// list.
        /// </summary>
        internal List<QuickTagRule> _savedQuickTagRules { get; private set; } = new List<QuickTagRule>();
        /// <summary>
        /// Built in setTagViewModels from the current quick tag rules and saved searches. Its model
        /// tag list feeds every tag rule view model, and imported quick tag rules are bound to it,
        /// so it is rebuilt whenever Open loads other settings.
        /// </summary>
        internal QuickTag_RevitController _quickTagController { get; private set; }

        /// <summary>
        /// Tells the caller how the window ended: SaveAndRun from OK or Enter, SaveAndClose from
        /// the save-and-close buttons, None from Cancel or Escape. Any other way of closing leaves
        /// it unset.
        /// </summary>
        public BIMProWindow.ExitState ExitState { get; private set; }
        // The footer buttons follow these; callers set them after the window is built.
        private bool _showCancel = true, _showOkay = true, _showSaveAs = true, _showSaveAndClose = true, _showSaveAsClose;
        /// <summary>
        /// Each setter raises PropertyChanged through CallerMemberName, so the footer button
        /// bindings follow changes made after the window is built.
        /// </summary>
        public bool ShowCancel { get => _showCancel; set { _showCancel = value; NotifyPropertyChanged(); } }
        public bool ShowOkay { get => _showOkay; set { _showOkay = value; NotifyPropertyChanged(); } }
        public bool ShowSaveAs { get => _showSaveAs; set { _showSaveAs = value; NotifyPropertyChanged(); } }
        public bool ShowSaveAndClose { get => _showSaveAndClose; set { _showSaveAndClose = value; NotifyPropertyChanged(); } }
        public bool ShowSaveAsClose { get => _showSaveAsClose; set { _showSaveAsClose = value; NotifyPropertyChanged(); } }
        /// <summary>
        /// Set when a placement combo box switches a row to Custom and the window is shown again.
        /// RunCreateDiySpoolSheetDlg_IsVisibleChanged checks it to commit the grid edits once, then
        /// clears it.
        /// </summary>
        private bool updatedPlacementToCustom { get; set; }

        /// <summary>
        /// The order of steps matters. Settings and the view model must exist before DataContext is
        /// set and the XAML is loaded, so the first bindings find them. Work on named controls,
        /// such as tab widths, the electrical tab and the parameter names, can only run after
        /// InitializeComponent has created them.
        /// </summary>
        internal RunCreateDiySpoolSheetDlg(UIDocument uiDoc, string settingsPath = null)
        {
            Log.Instance.Debug("RunCreateDIYSpoolSheetDlg start");

            this._uiDoc = uiDoc;
            this._doc = this._uiDoc.Document;

            // A null or empty path loads the model-named or default files. Any other path is read
            // on its own, with no fallback to the default files.
            if (string.IsNullOrEmpty(settingsPath)) { getDefaultSettingsFromAppData(); }
            else { getSettingsFromSuppliedPath(settingsPath); }

            // Null only when no view model was built. Both loading branches build one and fall
            // back to new settings when nothing can be read.
            Settings = this._settingsView?.GetSettings();
            // Quick tag rules come from the shared settings file location, apart from the spool
            // sheet file. A missing file gives an empty list, so the import dialog still opens.
            _savedQuickTagRules = new SettingsXML<QuickTagSettings>(RevitRunTime.SettingsFileLocation, null, null, true).XMLSettings?.QuickTagRules ?? new List<QuickTagRule>();

            // The tag view models need both Settings and the view model, so they are built only
            // when a view model exists.
            if (_settingsView != null)
            {
                setTagViewModels();
            }

            // The view model becomes the binding source before the XAML is loaded.
            DataContext = _settingsView;
            // Merged ahead of InitializeComponent, so the resources the XAML refers to are already
            // present when it loads.
            this.MergeBradeLiaResourceDictionary();

            InitializeComponent();

            // The electrical schedules tab is visible when BradeLiaFabRestClient reports either
            // conduit bend feature as enabled, and collapsed when neither is.
            bool isFabProCommercialElectricalConduitsAvailable = BradeLiaFabRestClient.Instance.IsFeatureEnabled(FeatureLocks.SendConduitBendsWithPreSpoolingData)
                || BradeLiaFabRestClient.Instance.IsFeatureEnabled(FeatureLocks.SendConduitBendsWithRevitItems);

            tabElectricalSchedules.Visibility = isFabProCommercialElectricalConduitsAvailable ? Visibility.Visible : Visibility.Collapsed;


            this.IsVisibleChanged += RunCreateDiySpoolSheetDlg_IsVisibleChanged; //Windows wont reload unless hidden/shown after updating the settings for the tag controls

            // Splits the window width, less 40, evenly across all tab items. For example, a width
            // of 1000 with 6 items gives (1000 - 40) / 6 = 160 per tab. Only the five tabs set on
            // the next line receive that width.
            double tabWidth = (this.Width - 40) / tControl.Items.Count;
            tabGeneral.Width = tabCustomTitleblock.Width = tabViews.Width = tabTags.Width = tabSchedules.Width = tabWidth;

            // Keeps Title non-null when the XAML sets none.
            Title = Title ?? "";
            // Fills the parameter name column for the titleblock already selected in the loaded
            // settings. It returns at once when nothing is selected.
            refreshCustomTitleblockParameterNames();

            Log.Instance.Debug("RunCreateDIYSpoolSheetDlg end");
        }

        /// <summary>
        /// The tag rules of Settings, and its quick tag rules, as the tag tab edits them.
        /// </summary>
        private void setTagViewModels()
        {
            // Saved searches from SelectAllLikeSettings in the shared settings file. A missing
            // file gives an empty list, so the controller can still be built.
            var _searches = new SettingsXML<SelectAllLikeSettings>(RevitRunTime.SettingsFileLocation, null, null, true).XMLSettings?.Searches ?? new List<Search>();
            // Built from Settings.QuickTagRules, so Settings must already match _settingsView. The
            // constructor and Open both set Settings before calling this.
            _quickTagController = new QuickTag_RevitController(_uiDoc, Settings.QuickTagRules, _searches);

            // Each tag rule view model wraps the matching rule held in Settings and offers the
            // controller's model tags as its choices.
            _settingsView.CutTagRule = new SpoolSheetTagRule_ViewModel(Settings.CutTagRule, _quickTagController.QuickTag_FormData.ModelTags);
            _settingsView.MaterialTagRule = new SpoolSheetTagRule_ViewModel(Settings.MaterialTagRule, _quickTagController.QuickTag_FormData.ModelTags);
            _settingsView.JointTagRule = new SpoolSheetTagRule_ViewModel(Settings.JointTagRule, _quickTagController.QuickTag_FormData.ModelTags);
            _settingsView.SizeTagRule = new SpoolSheetTagRule_ViewModel(Settings.SizeTagRule, _quickTagController.QuickTag_FormData.ModelTags);
            // The continuation rule can also use text notes, so it is given the document's
            // TextNoteType names, de-duplicated and sorted. Two types that share a name appear
            // once.
            var textNotes = new FilteredElementCollector(_uiDoc.Document).OfClass(typeof(TextNoteType)).Cast<TextNoteType>()
                .Select(x => x.Name).Distinct().OrderBy(x => x).ToList();
            // Only the continuation rule receives the extra text note list; the other four rules
            // get model tags alone.
            _settingsView.ContinuationTagRule = new SpoolSheetTagRule_ViewModel(Settings.ContinuationTagRule, _quickTagController.QuickTag_FormData.ModelTags, textNotes);

            // The quick tag tab edits Settings.QuickTagRules through the same controller the tag
            // rules use.
            _settingsView.QuickTagViewModel = new QuickTag_ViewModel(Settings.QuickTagRules, _quickTagController);
        }

        /// <summary>
        /// Tries a file named for this model's title first, then the default file named with an
        /// empty title, and falls back to new settings when both return null.
        /// </summary>
        private void getDefaultSettingsFromAppData()
        {
            var settingsPath = DocUtils.GetModelOrUserSettingsPathName(SettingsType.SpoolSheetSettings, _doc.Title);
            var defaultSettingsPath = DocUtils.GetModelOrUserSettingsPathName(SettingsType.SpoolSheetSettings, string.Empty);
            var settings = SpoolSheetSettings.GetFromModelOrUser(_doc, settingsPath) ?? SpoolSheetSettings.GetFromModelOrUser(_doc, defaultSettingsPath) ?? new SpoolSheetSettings();

            // SettingsPath keeps the model-named path even when the data came from the default
            // file. A later save therefore writes the model-named file.
            SettingsPath = (SettingsPath_View)settingsPath;
            // The dimension rules are converted before the view model is built, so the view model
            // sees settings already marked as converted.
            initializeBetaDimensionRules(settings);
            _settingsView = new SpoolSheetSettingsView_4_4_2_2(settings, _doc);
        }

        private void getSettingsFromSuppliedPath(string settingsPath)
        {
            SettingsPath = (SettingsPath_View)settingsPath;
            // A supplied path has no fallback to the default file; a missing or unreadable file
            // opens new settings, which a save then writes to that path.
            var settings = SpoolSheetSettings.GetFromModelOrUser(_doc, settingsPath) ?? new SpoolSheetSettings();
            // Same conversion step as the default path, run before the view model is built.
            initializeBetaDimensionRules(settings);
            _settingsView = new SpoolSheetSettingsView_4_4_2_2(settings, _doc);
        }

        /// <summary>
        /// Fills DimensionDataModel from the settings and marks them as converted. Settings already
        /// converted wrap their stored beta dimension settings; older settings go through
        /// ConvertToDataModel. Either way the grid-to-grid and layout rules are dropped.
        /// </summary>
        private void initializeBetaDimensionRules(SpoolSheetSettings settings)
        {
            DimensionDataModel = settings.AlreadyConvertedToBetaDimensionSettings ?
                new DimensionDataModel_Revit_4_4_2_2(_doc, settings.Beta_DimensionSettings) :
                settings.ConvertToDataModel(_doc);
            // The filter runs on every load, so grid-to-grid and layout rules never reach the
            // dimensions tab, even when a file still holds them.
            DimensionDataModel.Rules = new ObservableCollection<IDimensionRule_4_4_2_2>(DimensionDataModel.Rules
                .Where(x => x.BradeLiaDimension != BradeLiaDimensions.GridToGrid && x.BradeLiaDimension != BradeLiaDimensions.Layout));

            // Setting the flag here means the next save stores the settings as converted, so a
            // later load takes the first branch above.
            settings.AlreadyConvertedToBetaDimensionSettings = true;

            // Copies the filtered rules into a new collection on the settings. Both collections
            // hold the same rule objects, but adding or removing a rule in one collection does not
            // change the other.
            var rulesList = DimensionDataModel.Rules.ToList();
            settings.Beta_DimensionSettings.DimensionRules = new ObservableCollection<IDimensionRule_4_4_2_2>(rulesList);
        }

        /// <summary>
        /// Enter runs the OK path, validation included, and Escape runs the cancel path. Other keys
        /// fall through. An exception from either path is logged, not thrown.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            Log.Instance.Info("Window_KeyDown start");
            try
            {
                switch (e.Key)
                {
                    case Key.Return:
                        btnOK_Click(sender, e);
                        break;
                    case Key.Escape:
                        btnCancel_Click(sender, e);
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Runs on every close, Cancel included. It writes the view model's current settings to
        /// both the default file and the model-named file, then leaves them in Settings for the
        /// caller.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Removes the handler the constructor added, so the closing window no longer reacts to
            // visibility changes.
            IsVisibleChanged -= RunCreateDiySpoolSheetDlg_IsVisibleChanged;

            var settings = this._settingsView.GetSettings();
            // An empty title gives the default path, the same one getDefaultSettingsFromAppData
            // falls back to.
            var settingsPath = DocUtils.GetModelOrUserSettingsPathName(SettingsType.SpoolSheetSettings, string.Empty);
            settings.SerializeToXml(settingsPath);
            // The model-title path is the first one getDefaultSettingsFromAppData tries, so the
            // next opening of this model loads these settings.
            settingsPath = DocUtils.GetModelOrUserSettingsPathName(SettingsType.SpoolSheetSettings, _doc.Title);
            settings.SerializeToXml(settingsPath);

            this.Settings = settings;
        }

        /// <summary>
        /// An invalid boundary keeps the window open and saves nothing. Otherwise the settings are
        /// saved to SettingsPath and the window closes with SaveAndRun. Window_Closing then also
        /// writes the default and model-named files.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            //check data is valid
            if (!validateBoundarySettings())
            {
                return;
            }

            saveSettings();

            this.ExitState = ExitState.SaveAndRun;
            this.Close();
        }

        /// <summary>
        /// Same steps as OK, except that it closes with SaveAndClose.
        /// </summary>
        private void btnSaveAndClose_Click(object sender, RoutedEventArgs e)
        {
            //check data is valid
            if (!validateBoundarySettings())
            {
                return;
            }

            saveSettings();

            this.ExitState = ExitState.SaveAndClose;
            this.Close();
        }

        /// <summary>
        /// Validates first, then runs the Save As dialog and closes with SaveAndClose.
        /// </summary>
        private void btnSaveAsClose_Click(object sender, RoutedEventArgs e)
        {
            if (!validateBoundarySettings())
            {
                return;
            }

            btnSaveAs_Click(sender, e);
            this.ExitState = ExitState.SaveAndClose;
            this.Close();
        }

        /// <summary>
        /// Passes when the titleblock boundary has positive width and height. The bounds are
        /// nullable, and a lifted comparison with null gives false, so a missing bound or null
        /// settings pass. For example, MinX 2 with MaxX 2 fails because 2 &lt;= 2 is true, while a
        /// null MinX passes.
        /// </summary>
        private bool validateBoundarySettings()
        {
            var settings = this._settingsView.GetSettings();

            if (settings?.TitleblockMaxX <= settings?.TitleblockMinX || settings?.TitleblockMaxY <= settings?.TitleblockMinY)
            {
                TaskDialog.Show("Invalid Titleblock Boundary", "The Titleblock boundary is invalid. Max X must be greater than Min X and Max Y must be greater than Min Y.\n\nUse the 'Pick Area' button to select a valid rectangular area on the sheet.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes the view model's current settings to SettingsPath. Save As sets a new
        /// SettingsPath first, and that path stays the target for later saves.
        /// </summary>
        private void saveSettings()
        {
            var settings = this._settingsView.GetSettings();
            settings.SerializeToXml(this.SettingsPath.FullPath);
            return;
        }

        /// <summary>
        /// Suggests a file name made of the settings type's description, an underscore and the
        /// model title. Cancelling leaves SettingsPath unchanged. On OK the chosen file becomes
        /// SettingsPath for this save and later ones. Exceptions are swallowed.
        /// </summary>
        private void btnSaveAs_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var dialog = new System.Windows.Forms.SaveFileDialog();
                dialog.Title = "Save Settings";
                dialog.Filter = "Settings files (*.xml)|*.xml|All files (*.*)|*.*";
                dialog.DefaultExt = "xml";
                dialog.FileName = SettingsType.SpoolSheetSettings.GetDescription() + "_" + _doc.Title;
                var result = dialog.ShowDialog();
                if (result != System.Windows.Forms.DialogResult.OK) { return; }
                this.SettingsPath = (SettingsPath_View)dialog.FileName;

                saveSettings();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Loads the chosen file into a new settings view model, which the dialog then shows.
        /// SettingsPath is not changed, and any error is swallowed.
        /// </summary>
        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var dialog = new System.Windows.Forms.OpenFileDialog();
                dialog.Title = "Save Settings";
                dialog.Filter = "Settings files (*.xml)|*.xml|All files (*.*)|*.*";
                dialog.DefaultExt = "xml";
                dialog.FileName = SettingsType.SpoolSheetSettings.GetDescription() + "_" + _doc.Title;
                var result = dialog.ShowDialog();
                if (result != System.Windows.Forms.DialogResult.OK) { return; }

                // Read with the same loader used at startup, but with no fallback to new settings.
                var settings = SpoolSheetSettings.GetFromModelOrUser(_doc, dialog.FileName);

                // The order matters. The dimension rules are converted before the view model is
                // built, and Settings is replaced before setTagViewModels reads its tag rules.
                // DataContext is reset last so the bindings move to the finished view model.
                initializeBetaDimensionRules(settings);
                _settingsView = new SpoolSheetSettingsView_4_4_2_2(settings, _doc);
                Settings = settings;
                setTagViewModels();
                DataContext = _settingsView;
                // initializeBetaDimensionRules replaced DimensionDataModel, and that property
                // raises no notice itself, so the bindings to it are told here.
                this.NotifyPropertyChanged(nameof(DimensionDataModel));
            }
            catch
            {
            }
        }

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so setters call this with no
        /// argument. Nothing is raised when no handler is attached.
        /// </summary>
        internal void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Logs the header of each selected tab and marks the event handled. SelectionChanged is a
        /// bubbling routed event, so marking it handled also stops inner-control selections that
        /// reach this handler from travelling further up.
        /// </summary>
        public void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is TabControl)
            {
                var tabs = new[] { tabGeneral, tabCustomTitleblock, tabViews, tabTags, tabDimensions, tabSchedules, tabPipeHVACSchedules, tabElectricalSchedules, tabOtherSchedules };
                foreach (var tab in tabs)
                {
                    if (tab != null && tab.IsSelected)
                    {
                        Log.Instance.Info($"Tab Selected: {tab.Header}");
                    }
                }
                e.Handled = true;
            }
        }

        #region Settings Page

        /// <summary>
        /// Closes with ExitState None. Window_Closing still writes the current settings to the
        /// default and model-named files.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.ExitState = ExitState.None;
            this.Close();
        }

        /// <summary>
        /// Stores whatever FileName the dialog holds once it closes. A cancelled dialog leaves
        /// FileName empty, and that empty string is what gets stored.
        /// </summary>
        private void browseLogoFilePath_Click(object sender, RoutedEventArgs e)
        {
            Log.Instance.Info("browseLogoFilePath_Click start");
            try
            {
                System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
                openFileDialog.Title = "Get Logo Image Location:";
                openFileDialog.Filter = "Image files (*.bmp, *.jpg, *.jpeg) | *.bmp; *.jpg; *.jpeg;";
                openFileDialog.ShowDialog();

                _settingsView.LogoFilePath = openFileDialog.FileName;
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Shows the chosen .rfa path, makes sure its family is in the model, then selects that
        /// family's full name in the titleblock combo box. Errors are logged.
        /// </summary>
        private void browseTitleblockFilePath_Click(object sender, RoutedEventArgs e)
        {
            Log.Instance.Info("browseTitleblockFilePath_Click start");
            try
            {
                System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
                openFileDialog.Title = "Get Titleblock Image Location:";
                openFileDialog.Filter = "Revit Families (*.rfa) | *.rfa";
                openFileDialog.ShowDialog();

                // The text box is set before the empty check, so a cancelled dialog clears it and
                // stops here.
                selectedTitleblock.Text = openFileDialog.FileName;
                if (openFileDialog.FileName == string.Empty) { return; }

                var _ignoreCase = System.StringComparison.InvariantCultureIgnoreCase;
                // The file name without its extension is taken as the family name. For example, a
                // file named Sheet_A.rfa is looked up as family Sheet_A, ignoring case, among the
                // symbols of any category.
                string _familyName = System.IO.Path.GetFileNameWithoutExtension(openFileDialog.FileName);
                //check if titleblock family is loaded
                FamilySymbol customTitleblockFamSym =
                    (new FilteredElementCollector(_doc)
                        .OfClass(typeof(FamilySymbol))
                        .Cast<FamilySymbol>())
                        .FirstOrDefault(pSym =>
                        pSym.FamilyName.Equals(_familyName, _ignoreCase));

                if (customTitleblockFamSym == null)
                {
                    // Loading a family changes the model, so it runs in its own transaction. A
                    // failure rolls the transaction back and leaves the symbol null, so nothing is
                    // selected below.
                    using (Transaction t = new Transaction(_doc, "Load Titleblock"))
                    {
                        t.Start();
                        try
                        {
                            Autodesk.Revit.DB.Family fam = null;
                            _doc.LoadFamily(openFileDialog.FileName, out fam);
                            if (fam != null)
                            {
                                // Only the first symbol id of the loaded family is used.
                                foreach (ElementId subfamilyId in fam.GetFamilySymbolIds())
                                {
                                    customTitleblockFamSym = _doc.GetElement(subfamilyId) as FamilySymbol;
                                    break;
                                }
                            }
                            t.Commit();                            
                        }
                        catch
                        {
                            t.RollBack();
                        }
                        // Refreshes the titleblock names the view model offers, whether or not the
                        // load succeeded, so a newly loaded family can be selected below.
                        _settingsView.RefreshTitleblockFullNames(_doc);
                    }
                }
                if (customTitleblockFamSym != null)
                {
                    string _fullName = BIMProFamilyName.GetFullName(customTitleblockFamSym.FamilyName, customTitleblockFamSym.Name);
                    // When this differs from the current choice, the change fires
                    // customTitleblockFamilySymbol_SelectionChanged, which rebuilds the parameter
                    // names for the new symbol.
                    this.customTitleblockFamilySymbol.SelectedItem = _fullName;
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Detaching ItemsSource and clearing the maps before RefreshParameterMaps makes the grid
        /// rebind to whatever ParameterMapViews holds after the refresh, instead of keeping its old
        /// rows.
        /// </summary>
        private void btnResetParams_Click(object sender, RoutedEventArgs e)
        {
            Log.Instance.Info("btnResetParams_Click start");
            try
            {
                customTitleblockParameterMaps.ItemsSource = null;

                this._settingsView.ParameterMapViews = null;

                _settingsView.RefreshParameterMaps();
                customTitleblockParameterMaps.ItemsSource = _settingsView.ParameterMapViews;
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Copies the combo box choice into the selected map when the parameter name column
        /// finishes an edit. The value is read from the editing element itself. Other columns, a
        /// missing selection or a non-ComboBox editor are ignored.
        /// </summary>
        private void customTitleblockParameterMaps_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            Log.Instance.Info("customTitleblockParameterMaps_CellEditEnding start");
            try
            {
                if (customTitleblockParameterMaps.SelectedIndex == -1) { return; }
                var map = customTitleblockParameterMaps.SelectedItem as SpoolSheetParameterMapView;
                if (e.Column == colParameterName)
                {
                    var parameterName = e.EditingElement as ComboBox;
                    if (parameterName == null) { return; }
                    map.ParameterName = parameterName.SelectedItem as string;
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        private void customTitleblockFamilySymbol_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.refreshCustomTitleblockParameterNames();
        }

        /// <summary>
        /// Rebuilds the parameter name choices for the selected titleblock. The combined name is
        /// split into family and type, the first titleblock symbol with both names is found, and
        /// its parameter names, headed by &lt;None&gt;, become the column's choices. A name with no
        /// matching symbol changes nothing.
        /// </summary>
        private void refreshCustomTitleblockParameterNames()
        {
            Log.Instance.Info("refreshCustomTitleblockParameterNames start");
            try
            {
                if (customTitleblockFamilySymbol.SelectedIndex == -1) { return; }
                // Guards calls that arrive while the grid has not yet been created, as the combo
                // box can fire selection changes during loading.
                if (this.customTitleblockParameterMaps == null) { return; }

                BIMProFamilyName.GetSplitName((string)customTitleblockFamilySymbol.SelectedItem, out string _familyName, out string _symbolName);
                FamilySymbol tblkFamSymbol =
                    new FilteredElementCollector(_doc)
                        .OfCategory(BuiltInCategory.OST_TitleBlocks)
                        .OfType<FamilySymbol>()
                        .FirstOrDefault(p => p.FamilyName == _familyName && p.Name == _symbolName);

                if (tblkFamSymbol != null)
                {
                    List<string> parameterNames = FamilySymbolMap.GetParameterNames(tblkFamSymbol, SpoolSheetSettings.TitleblockCategoryParameters);
                    // Adds <None> at the top unless the list already holds it, so it appears only
                    // once.
                    if (!parameterNames.Contains("<None>"))
                    {
                        parameterNames.Insert(0, "<None>");
                    }
                    this._settingsView.TitleblockParameterNamesDisplay = parameterNames;
                    // Resetting to null first makes the column pick up the new list even when the
                    // property returns the same list instance.
                    colParameterName.ItemsSource = null;
                    colParameterName.ItemsSource = _settingsView.TitleblockParameterNamesDisplay;
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        #endregion Settings Page

        #region Tags Page

        /// <summary>
        /// Tag holds the template name from the previous change. The FabPro column notice shows
        /// only when moving from &lt;None&gt; to a real template, meaning index above 0. For
        /// example, with Tag &lt;None&gt;, choosing index 2 shows the notice, but a later switch to
        /// another template does not, because Tag then holds a template name.
        /// </summary>
        private void cmbCutListViewTemplate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Log.Instance.Info("cmbCutListViewTemplate_SelectionChanged start");
            try
            {
                if (cmbCutListViewTemplate.SelectedIndex > 0 && (string)cmbCutListViewTemplate.Tag == "<None>")
                {
                    TaskDialog.Show("INFO", "The following FabPro Columns are used for FabPro Spool Uploads - if they aren't used in your Schedule Template, values on your Spool Sheet may not match uploaded values in FabPro.\r\n- " +
                        BIMProKeys.FpTagNumber.ParameterName + "\r\n- " + BIMProKeys.FpDescription.ParameterName + "\r\n- "
                         + BIMProKeys.FpSize.ParameterName + "\r\n- " + BIMProKeys.FpEndPrep1.ParameterName + "\r\n- " + BIMProKeys.FpEndPrep2.ParameterName);
                }
                // Stores the current name for the next change to compare against.
                cmbCutListViewTemplate.Tag = _settingsView.CutListViewTemplateName;
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        private void cmbBOMViewTemplate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Log.Instance.Info("cmbBOMViewTemplate_SelectionChanged start");
            try
            {
                // The grouping and sorting controls stay enabled only while no template is chosen
                // (index 0 or below), and choosing a template disables them.
                bool groupAndSortButtonState = cmbBOMViewTemplate.SelectedIndex <= 0;

                if (cmbBOMViewTemplate.SelectedIndex > 0 && (string)cmbBOMViewTemplate.Tag == "<None>")
                {
                    TaskDialog.Show("INFO", "The following FabPro Columns are used for FabPro Spool Uploads - if they aren't used in your Schedule Template, values on your Spool Sheet may not match uploaded values in FabPro.\r\n- " +
                        BIMProKeys.FpTagNumber.ParameterName + "\r\n- " + BIMProKeys.FpDescription.ParameterName + "\r\n- "
                        + BIMProKeys.FpSize.ParameterName + "\r\n- Weight");
                }

                // The same state goes to all five group, classify and sort controls at once.
                setRadioButtonsState(groupAndSortButtonState, radioGroupBOM, radioClassifyBOM, cbSortBOM, radioSortBOMAlpha, radioSortBOMSize);

                cmbBOMViewTemplate.Tag = _settingsView.BomViewTemplateName;
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Sets IsEnabled on all the given controls, or on none when the array or any of them is
        /// null. That can happen while the named controls do not yet exist.
        /// </summary>
        private void setRadioButtonsState(bool buttonState, params System.Windows.Controls.Primitives.ToggleButton[] radioButtons)
        {
            if (radioButtons == null || radioButtons.Any(btn => btn == null)) return;

            foreach (var radBtn in radioButtons)
            {
                radBtn.IsEnabled = buttonState;
            }
        }

        /// <summary>
        /// Same &lt;None&gt;-to-template check as the cut list, but listing the joint columns.
        /// </summary>
        private void cmbJointTrackingViewTemplate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Log.Instance.Info("cmbJointTrackingViewTemplate_SelectionChanged start");
            try
            {
                if (cmbJointTrackingViewTemplate.SelectedIndex > 0 && (string)cmbJointTrackingViewTemplate.Tag == "<None>")
                {
                    TaskDialog.Show("INFO", "The following FabPro Columns are used for FabPro Spool Uploads - if they aren't used in your Schedule Template, values on your Spool Sheet may not match uploaded values in FabPro.\r\n- " +
                        BIMProKeys.FpJointTag.ParameterName + "\r\n- " + BIMProKeys.FpJointSize.ParameterName + "\r\n- "
                        + BIMProKeys.FpJointDescription.ParameterName + "\r\n- " + BIMProKeys.FpJointMaterialName.ParameterName);
                }
                // Stores the current name for the next comparison.
                cmbJointTrackingViewTemplate.Tag = _settingsView.JointTrackingViewTemplateName;
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        #endregion Tags Page

        #region Views Page

        /// <summary>
        /// Adds the new setting to both the settings list and the view model, so each row stays
        /// paired with its setting; the remove handlers rely on that pairing. The suffix is
        /// numbered from the current count: no rows gives Isometric View, two rows give Isometric
        /// View (3). A new row defaults to SE orientation and left placement.
        /// </summary>
        private void IsoAddView_Click(object sender, RoutedEventArgs e)
        {
            Log.Instance.Info("IsoAddView_Click start");
            try
            {
                string _titleSuffix = "Isometric View";
                if (_settingsView.IsometricViewSettingViews.Count != 0) { _titleSuffix = _titleSuffix + " (" + (_settingsView.IsometricViewSettingViews.Count + 1).ToString() + ")"; }
                ViewCreationIsometricSetting isoSetting = new ViewCreationIsometricSetting()
                {
                    TitleSuffix = _titleSuffix,
                    Orientation = ViewOrientationOptions.SE,
                    Placement = SheetPositionType.Left,

                };
                _settingsView.GetSettings()?.IsometricViewSettings.Add(isoSetting);
                // The row is given the view model's 3D view template names as its template
                // choices.
                _settingsView.AddIsometricViewSettingView(new ViewCreationIsometricSettingView(_doc, isoSetting, _settingsView.View3DTemplateNames));
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Removes the setting of each selected row from the settings list, then removes the rows
        /// from the view model. With nothing selected it shows an error and changes nothing.
        /// </summary>
        private void IsoRemoveViews_Click(object sender, RoutedEventArgs e)
        {
            Log.Instance.Info("IsoRemoveViews_Click start");
            try
            {
                if (isoViews.SelectedItems.Count == 0)
                {
                    TaskDialog.Show("Error", "Please select one or more rows to remove.");
                    return;
                }

                // The selection is copied to a list first, so removing rows cannot change the
                // collection being read.
                List<ViewCreationIsometricSettingView> viewsToRemove = isoViews.SelectedItems.OfType<ViewCreationIsometricSettingView>().ToList();
                SpoolSheetSettings settings = _settingsView.GetSettings();

                foreach (ViewCreationIsometricSettingView view in viewsToRemove)
                {
                    ViewCreationIsometricSetting toRemove = view.GetSetting();
                    // Removal matches the setting object each row wraps, which is the same object
                    // the add handler stored.
                    settings.IsometricViewSettings.Remove(toRemove);
                }

                _settingsView.RemoveIsometricViewSettingViews(viewsToRemove);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Same pattern as the isometric add, with best-fit orientation and right placement; rows
        /// get the section view template names.
        /// </summary>
        private void ElevAddView_Click(object sender, RoutedEventArgs e)
        {
            Log.Instance.Info("ElevAddView_Click start");
            try
            {
                string _titleSuffix = "Elevation View";
                if (_settingsView.ElevationViewSettingViews.Count != 0) { _titleSuffix = _titleSuffix + " (" + (_settingsView.ElevationViewSettingViews.Count + 1).ToString() + ")"; }
                ViewCreationElevationSetting elevSetting = new ViewCreationElevationSetting()
                {
                    TitleSuffix = _titleSuffix,
                    Orientation = ViewOrientationOptions.BestFit,
                    Placement = SheetPositionType.Right,
                };
                _settingsView.GetSettings()?.ElevationViewSettings.Add(elevSetting);
                _settingsView.AddElevationViewSettingView(new ViewCreationElevationSettingView(_doc, elevSetting, _settingsView.ViewSectionTemplateNames));
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Same removal steps as the isometric rows, applied to elevation settings.
        /// </summary>
        private void ElevRemoveViews_Click(object sender, RoutedEventArgs e)
        {
            Log.Instance.Info("ElevRemoveViews_Click start");
            try
            {
                if (elevViews.SelectedItems.Count == 0)
                {
                    TaskDialog.Show("Error", "Please select one or more rows to remove.");
                    return;
                }

                List<ViewCreationElevationSettingView> viewsToRemove = elevViews.SelectedItems.OfType<ViewCreationElevationSettingView>().ToList();
                SpoolSheetSettings settings = _settingsView.GetSettings();

                foreach (ViewCreationElevationSettingView view in viewsToRemove)
                {
                    ViewCreationElevationSetting toRemove = view.GetSetting();
                    settings.ElevationViewSettings.Remove(toRemove);
                }

                _settingsView.RemoveElevationViewSettingViews(viewsToRemove);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Same pattern again. Plan rows have no orientation, default to center placement, and get
        /// the plan view template names.
        /// </summary>
        private void PlanAddView_Click(object sender, RoutedEventArgs e)
        {
            Log.Instance.Info("PlanAddView_Click start");
            try
            {
                string _titleSuffix = "Plan View";
                if (_settingsView.PlanViewSettingViews.Count != 0) { _titleSuffix = _titleSuffix + " (" + (_settingsView.PlanViewSettingViews.Count + 1).ToString() + ")"; }
                ViewCreationPlanSetting planSetting = new ViewCreationPlanSetting()
                {
                    TitleSuffix = _titleSuffix,
                    Placement = SheetPositionType.Center,
                };
                _settingsView.GetSettings()?.PlanViewSettings.Add(planSetting);
                _settingsView.AddPlanViewSettingView(new ViewCreationPlanSettingView(_doc, planSetting, _settingsView.ViewPlanTemplateNames));
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Same removal steps, applied to plan settings.
        /// </summary>
        private void PlanRemoveViews_Click(object sender, RoutedEventArgs e)
        {
            Log.Instance.Info("PlanRemoveViews_Click start");
            try
            {
                if (planViews.SelectedItems.Count == 0)
                {
                    TaskDialog.Show("Error", "Please select one or more rows to remove.");
                    return;
                }

                List<ViewCreationPlanSettingView> viewsToRemove = planViews.SelectedItems.OfType<ViewCreationPlanSettingView>().ToList();
                SpoolSheetSettings settings = _settingsView.GetSettings();

                foreach (ViewCreationPlanSettingView view in viewsToRemove)
                {
                    ViewCreationPlanSetting toRemove = view.GetSetting();
                    settings.PlanViewSettings.Remove(toRemove);
                }

                _settingsView.RemovePlanViewSettingViews(viewsToRemove);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        private void ResetParameterMaps_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Rejects a title suffix that another elevation row already has, ignoring case. The check
        /// is skipped once DialogResult is true. On a clash it shows an error and rewrites the text
        /// to the row's suffix as the view model holds it, plus the row count. For example, with
        /// rows Elevation View and Elevation View (2), typing elevation view in the second row
        /// gives Elevation View (2) (2).
        /// </summary>
        private void elevViews_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            Log.Instance.Info("elevViews_CellEditEnding start");
            try
            {
                if (elevViews.SelectedIndex == -1 || this.DialogResult == true) { return; }
                var view = elevViews.SelectedItem as ViewCreationElevationSettingView;
                if (e.Column == elevTitleSuffix)
                {
                    var textBox = e.EditingElement as TextBox;
                    if (textBox == null) { return; }
                    foreach (ViewCreationElevationSettingView item in _settingsView.ElevationViewSettingViews)
                    {
                        // Rows are compared by Equals, so the edited row never clashes with
                        // itself.
                        if (!item.Equals(view) && textBox.Text.Equals(item.TitleSuffix, StringComparison.InvariantCultureIgnoreCase))
                        {
                            TaskDialog.Show("Error", "Name already exists");
                            textBox.Text = view.TitleSuffix + " (" + _settingsView.ElevationViewSettingViews.Count.ToString() + ")";
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Same duplicate-suffix check as elevViews_CellEditEnding, applied to isometric rows.
        /// </summary>
        private void isoViews_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            Log.Instance.Info("isoViews_CellEditEnding start");
            try
            {
                if (isoViews.SelectedIndex == -1 || this.DialogResult == true) { return; }
                var view = isoViews.SelectedItem as ViewCreationIsometricSettingView;
                if (e.Column == isoTitleSuffix)
                {
                    var textBox = e.EditingElement as TextBox;
                    if (textBox == null) { return; }
                    foreach (ViewCreationIsometricSettingView item in _settingsView.IsometricViewSettingViews)
                    {
                        if (!item.Equals(view) && textBox.Text.Equals(item.TitleSuffix, StringComparison.InvariantCultureIgnoreCase))
                        {
                            TaskDialog.Show("Error", "Name already exists");
                            textBox.Text = view.TitleSuffix + " (" + _settingsView.IsometricViewSettingViews.Count.ToString() + ")";
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Same duplicate-suffix check, applied to plan rows.
        /// </summary>
        private void planViews_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            Log.Instance.Info("planViews_CellEditEnding start");
            try
            {
                if (planViews.SelectedIndex == -1 || this.DialogResult == true) { return; }
                var view = planViews.SelectedItem as ViewCreationPlanSettingView;
                if (e.Column == planTitleSuffix)
                {
                    var textBox = e.EditingElement as TextBox;
                    if (textBox == null) { return; }
                    foreach (ViewCreationPlanSettingView item in _settingsView.PlanViewSettingViews)
                    {
                        if (!item.Equals(view) && textBox.Text.Equals(item.TitleSuffix, StringComparison.InvariantCultureIgnoreCase))
                        {
                            TaskDialog.Show("Error", "Name already exists");
                            textBox.Text = view.TitleSuffix + " (" + _settingsView.PlanViewSettingViews.Count.ToString() + ")";
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        #endregion Views Page

        #region Boundary Setting

        /// <summary>
        /// Picks the outer titleblock boundary on a temporary sheet. When a custom titleblock is
        /// on, its family and type come from the map and a map is required. Otherwise the built-in
        /// titleblock name for the chosen sheet size is used as both family and type name.
        /// </summary>
        private void pickTitleblockArea_Click(object sender, RoutedEventArgs e)
        {
            Log.Instance.Info("pickTitleblockArea_Click start");

            try
            {
                string _titleblockFullName = String.Empty;
                if (_settingsView.LoadCustomTitleblock && _settingsView.TitleblockMap == null)
                {
                    TaskDialog.Show("No Titleblock Selected", "A Custom Titleblock must be selected first");
                    return;
                }
                else if (_settingsView.LoadCustomTitleblock == true && _settingsView.TitleblockMap != null)
                {
                    _titleblockFullName = BIMProFamilyName.GetFullName(_settingsView.TitleblockMap.FamilyName, _settingsView.TitleblockMap.SymbolName);
                }
                else
                {
                    var settings = _settingsView.GetSettings();
                    if (settings == null)
                    {
                        Log.Instance.Error("DIY Spool Sheets - Settings are null but Settings View is not");
                        return;
                    }

                    var _builtinfamilyname = BIMProFamilyName.GetTitleblockName(settings.UserSizeSelect);
                    _titleblockFullName = BIMProFamilyName.GetFullName(_builtinfamilyname, _builtinfamilyname);
                }

                // A null result, from a missing titleblock or a failed pick, leaves the bounds as
                // they were.
                var boundaries = getBoundariesFromUser(_titleblockFullName);
                if (boundaries.HasValue)
                {
                    // The view model takes the bounds as text; the picked values are sheet
                    // coordinates.
                    _settingsView.TitleblockMinX = boundaries.Value.minX.ToString();
                    _settingsView.TitleblockMaxX = boundaries.Value.maxX.ToString();
                    _settingsView.TitleblockMinY = boundaries.Value.minY.ToString();
                    _settingsView.TitleblockMaxY = boundaries.Value.maxY.ToString();
                }

                // getBoundariesFromUser hid the window, so it is shown again here, modally.
                this.ShowDialog();
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Offers the saved quick tag rules for import. Only a true dialog result with a selected
        /// rule adds anything: a new quick tag view model wrapping that rule, bound to the shared
        /// controller.
        /// </summary>
        private void btn_ImportQuickTagRule(object sender, RoutedEventArgs e)
        {
            var importWindow = new ImportQuickTagRuleDlg(_savedQuickTagRules);

            importWindow.ShowDialog();
            if (importWindow.DialogResult != true) { return; }

            if (importWindow.SelectedRule != null)
            {
                _settingsView.QuickTagViewModel.QuickTagRules.Add(new QuickTagRule_ViewModel(importWindow.SelectedRule, _quickTagController));
                return;
            }
        }

        /// <summary>
        /// Returns the picked box, or null. The whole operation runs in a TransactionGroup that is
        /// rolled back, so the temporary sheet, any titleblock loaded for it and its outline lines
        /// leave nothing in the model. The active view is saved first so the pick can return to it.
        /// </summary>
        private (double minX, double maxX, double minY, double maxY)? getBoundariesFromUser(string _titleblockFullName)
        {
            (double minX, double maxX, double minY, double maxY)? boundaries = null;
            var SavedView = _uiDoc.ActiveView;
            using (TransactionGroup groupBoundaries = new TransactionGroup(_doc, "Define Boundaries"))
            {
                groupBoundaries.Start();

                var tempSheet = getTemporarySheet(_doc, _settingsView.GetSettings(), _titleblockFullName);
                // Hidden after the sheet is built and before the pick, so the user can work in the
                // Revit view; callers show the window again afterwards.
                this.Hide();
                boundaries = getBoundariesFromSheet(_uiDoc, tempSheet, SavedView);
                // Rolled back even on success, because only the returned numbers are kept.
                groupBoundaries.RollBack();
            }

            return boundaries;


        }

        /// <summary>
        /// Builds a sheet with the named titleblock and draws the saved titleblock boundary and
        /// every view's custom boundary as detail lines, so the user sees the current areas while
        /// picking. It returns null when no titleblock can be found or loaded. An exception rolls
        /// back and is logged.
        /// </summary>
        private ViewSheet getTemporarySheet(Document doc, SpoolSheetSettings settings, string fullTitleblockName)
        {
            Log.Instance.Info("getTemporarySheet start");
            ViewSheet tempSheet = null;
            using (Transaction t = new Transaction(doc, "Define Boundaries"))
            {
                t.Start();
                try
                {
                    var tblocks = new FilteredElementCollector(doc)
                            .OfClass(typeof(FamilySymbol))
                            .OfCategory(BuiltInCategory.OST_TitleBlocks)
                            .OfType<FamilySymbol>()
                            .ToList();

                    BIMProFamilyName.GetSplitName(fullTitleblockName, out string _familyName, out string _symbolName);

                    // An exact, case-sensitive match on both family and type name.
                    var existingTitleblock = tblocks.FirstOrDefault(p => p.FamilyName.Equals(_familyName) && p.Name.Equals(_symbolName));
                    if (existingTitleblock == null)
                    {
                        // Falls back to the titleblock the settings load for themselves when the
                        // named one is not in the model.
                        existingTitleblock = settings.LoadTitleblock(doc);
                    }
                    if (existingTitleblock == null) //check for null titleblock
                    {
                        t.RollBack();
                        return null;
                    }

                    tempSheet = ViewSheet.Create(doc, existingTitleblock.Id);
                    if (tempSheet != null)
                    {
                        // All four bounds must be set; a partly set boundary draws nothing.
                        if (settings.TitleblockMinX != null && settings.TitleblockMaxX != null && settings.TitleblockMinY != null && settings.TitleblockMaxY != null)
                        {
                            XYZ lowerLeft = new XYZ((double)settings.TitleblockMinX, (double)settings.TitleblockMinY, 0);
                            XYZ lowerRight = new XYZ((double)settings.TitleblockMaxX, (double)settings.TitleblockMinY, 0);
                            XYZ upperLeft = new XYZ((double)settings.TitleblockMinX, (double)settings.TitleblockMaxY, 0);
                            XYZ upperRight = new XYZ((double)settings.TitleblockMaxX, (double)settings.TitleblockMaxY, 0);

                            // An edge is skipped when its two ends nearly coincide, because
                            // Line.CreateBound rejects a line that is too short. For example, MinX
                            // equal to MaxX draws only the two vertical edges, which then lie on
                            // top of each other.
                            if (!lowerLeft.IsAlmostEqualTo(lowerRight))
                            {
                                Line boundary = Line.CreateBound(lowerLeft, lowerRight);
                                doc.Create.NewDetailCurve(tempSheet, boundary);
                            }

                            if (!lowerLeft.IsAlmostEqualTo(upperLeft))
                            {
                                Line boundary = Line.CreateBound(lowerLeft, upperLeft);
                                doc.Create.NewDetailCurve(tempSheet, boundary);
                            }

                            if (!upperLeft.IsAlmostEqualTo(upperRight))
                            {
                                Line boundary = Line.CreateBound(upperLeft, upperRight);
                                doc.Create.NewDetailCurve(tempSheet, boundary);
                            }

                            if (!upperRight.IsAlmostEqualTo(lowerRight))
                            {
                                Line boundary = Line.CreateBound(upperRight, lowerRight);
                                doc.Create.NewDetailCurve(tempSheet, boundary);
                            }
                        }

                        // Isometric, plan and elevation settings are outlined in that order, with
                        // the same all-four-bounds and short-edge rules.
                        IEnumerable<ViewCreationSettings> viewSettings = settings.IsometricViewSettings.Cast<ViewCreationSettings>()
                            .Concat(settings.PlanViewSettings)
                            .Concat(settings.ElevationViewSettings);

                        foreach (var viewSetting in viewSettings)
                        {
                            if (viewSetting.MinX != null && viewSetting.MaxX != null && viewSetting.MinY != null && viewSetting.MaxY != null)
                            {
                                XYZ lowerLeft = new XYZ((double)viewSetting.MinX, (double)viewSetting.MinY, 0);
                                XYZ lowerRight = new XYZ((double)viewSetting.MaxX, (double)viewSetting.MinY, 0);
                                XYZ upperLeft = new XYZ((double)viewSetting.MinX, (double)viewSetting.MaxY, 0);
                                XYZ upperRight = new XYZ((double)viewSetting.MaxX, (double)viewSetting.MaxY, 0);

                                if (!lowerLeft.IsAlmostEqualTo(lowerRight))
                                {
                                    Line boundary = Line.CreateBound(lowerLeft, lowerRight);
                                    doc.Create.NewDetailCurve(tempSheet, boundary);
                                }

                                if (!lowerLeft.IsAlmostEqualTo(upperLeft))
                                {
                                    Line boundary = Line.CreateBound(lowerLeft, upperLeft);
                                    doc.Create.NewDetailCurve(tempSheet, boundary);
                                }

                                if (!upperLeft.IsAlmostEqualTo(upperRight))
                                {
                                    Line boundary = Line.CreateBound(upperLeft, upperRight);
                                    doc.Create.NewDetailCurve(tempSheet, boundary);
                                }

                                if (!upperRight.IsAlmostEqualTo(lowerRight))
                                {
                                    Line boundary = Line.CreateBound(upperRight, lowerRight);
                                    doc.Create.NewDetailCurve(tempSheet, boundary);
                                }
                            }
                        }
                    }

                    t.Commit();
                }
                catch (Exception e)
                {
                    t.RollBack();
                    Log.Instance.Error(e);
                }
            }

            return tempSheet;
        }

        /// <summary>
        /// Shows the temporary sheet, takes an enclosing box pick, then goes back to the previous
        /// view and deletes the sheet. Any exception, including a cancelled pick, is logged, goes
        /// back to the previous view and gives null.
        /// </summary>
        private (double minX, double maxX, double minY, double maxY)? getBoundariesFromSheet(UIDocument uiDoc, ViewSheet tempSheet, View lastView)
        {
            Log.Instance.Info("getBoundariesFromSheet start");
            try
            {
                var doc = uiDoc.Document;
                if (tempSheet != null)
                {
                    uiDoc.SetActiveView_Safe(tempSheet);
                    uiDoc.RefreshActiveView(); //force UI Refresh

                    PickedBox pickable = uiDoc.Selection.PickBox(PickBoxStyle.Enclosing, "Select outermost boundary where elements can land on the sheet");

                    // Each axis is sorted so min stays below max whichever way the box was
                    // dragged. For example, x values 2.0 and 0.5 give minX 0.5 and maxX 2.0.
                    var allX = new List<double> { pickable.Min.X, pickable.Max.X };
                    var allY = new List<double> { pickable.Min.Y, pickable.Max.Y };

                    var minmaxX = allX.OrderBy(p => p);
                    var minmaxY = allY.OrderBy(p => p);
                    var minX = minmaxX.First();
                    var maxX = minmaxX.Last();
                    var minY = minmaxY.First();
                    var maxY = minmaxY.Last();

                    // Returns to the saved view before the delete, so the sheet is no longer the
                    // active view when it is removed.
                    uiDoc.SetActiveView_Safe(lastView);
                    uiDoc.RefreshActiveView();

                    // The delete gets its own transaction inside the caller's group. A failed
                    // delete is logged and the bounds are still returned; the group rollback
                    // removes the sheet either way.
                    using (Transaction t = new Transaction(doc, "Define Boundaries"))
                    {
                        t.Start();
                        try
                        {
                            doc.Delete(tempSheet.Id);
                            t.Commit();
                        }
                        catch (Exception e)
                        {
                            t.RollBack();
                            Log.Instance.Error(e);
                        }
                    }

                    return (minX: minX, maxX: maxX, minY: minY, maxY: maxY);
                }
            }
            catch (Exception e)
            {
                Log.Instance.Error(e);
                uiDoc.SetActiveView_Safe(lastView);
            }

            return null;
        }

        /// <summary>
        /// Acts only when an isometric row's placement changes to Custom from some other value. It
        /// resolves the titleblock the same way pickTitleblockArea_Click does, takes a box pick and
        /// stores it on the row's setting through SetBoundaries. It then flags the re-show so the
        /// grids commit their edits.
        /// </summary>
        private void isoViews_Placement_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Log.Instance.Info("isoViews_Placement_SelectionChanged start");
            try
            {
                if (isoViews.SelectedIndex == -1 || this.DialogResult == true) { return; }
                var isoSetting = isoViews.SelectedItem as ViewCreationIsometricSettingView;
                var comboBox = sender as ComboBox;
                if (comboBox == null) { return; }

                // Comparing the combo box value with PlacementDisplay skips the pick when the row
                // already shows Custom.
                if (comboBox.SelectedValue == null || isoSetting.PlacementDisplay == null) { return; }
                if (comboBox.SelectedValue.Equals(SheetPositionType.Custom.GetDescription()) && !isoSetting.PlacementDisplay.Equals(SheetPositionType.Custom.GetDescription()))
                {
                    string _titleblockFullName = string.Empty;
                    if (_settingsView.LoadCustomTitleblock && _settingsView.TitleblockMap == null)
                    {
                        TaskDialog.Show("No Titleblock Selected", "A Custom Titleblock must be selected first");
                        return;
                    }
                    else if (_settingsView.LoadCustomTitleblock == true && _settingsView.TitleblockMap != null)
                    {
                        _titleblockFullName = BIMProFamilyName.GetFullName(_settingsView.TitleblockMap.FamilyName, _settingsView.TitleblockMap.SymbolName);
                    }
                    else
                    {
                        var settings = _settingsView.GetSettings();
                        if (settings == null)
                        {
                            Log.Instance.Error("DIY Spool Sheets - Settings are null but Settings View is not");
                            return;
                        }

                        var _builtinfamilyname = BIMProFamilyName.GetTitleblockName(settings.UserSizeSelect);
                        _titleblockFullName = BIMProFamilyName.GetFullName(_builtinfamilyname, _builtinfamilyname);
                    }

                    var boundariesReturned = getBoundariesFromUser(_titleblockFullName);
                    if (boundariesReturned.HasValue)
                    {
                        // A null result leaves the row's bounds unchanged, but the flag is still
                        // set and the window is still shown again.
                        isoSetting.GetSetting().SetBoundaries(boundariesReturned);
                    }

                    this.updatedPlacementToCustom = true;
                    this.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Same steps as isoViews_Placement_SelectionChanged, applied to elevation rows.
        /// </summary>
        private void elevViews_Placement_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Log.Instance.Info("elevViews_Placement_SelectionChanged start");
            try
            {
                if (elevViews.SelectedIndex == -1 || this.DialogResult == true) { return; }
                var elevSetting = elevViews.SelectedItem as ViewCreationElevationSettingView;
                var comboBox = sender as ComboBox;
                if (comboBox == null) { return; }

                if (comboBox.SelectedValue == null || elevSetting.PlacementDisplay == null) { return; }
                if (comboBox.SelectedValue.Equals(SheetPositionType.Custom.GetDescription()) && !elevSetting.PlacementDisplay.Equals(SheetPositionType.Custom.GetDescription()))
                {
                    string _titleblockFullName = string.Empty;
                    if (_settingsView.LoadCustomTitleblock && _settingsView.TitleblockMap == null)
                    {
                        TaskDialog.Show("No Titleblock Selected", "A Custom Titleblock must be selected first");
                        return;
                    }
                    else if (_settingsView.LoadCustomTitleblock == true && _settingsView.TitleblockMap != null)
                    {
                        _titleblockFullName = BIMProFamilyName.GetFullName(_settingsView.TitleblockMap.FamilyName, _settingsView.TitleblockMap.SymbolName);
                    }
                    else
                    {
                        var settings = _settingsView.GetSettings();
                        if (settings == null)
                        {
                            Log.Instance.Error("DIY Spool Sheets - Settings are null but Settings View is not");
                            return;
                        }

                        var _builtinfamilyname = BIMProFamilyName.GetTitleblockName(settings.UserSizeSelect);
                        _titleblockFullName = BIMProFamilyName.GetFullName(_builtinfamilyname, _builtinfamilyname);
                    }

                    var boundariesReturned = getBoundariesFromUser(_titleblockFullName);
                    if (boundariesReturned.HasValue)
                    {
                        elevSetting.GetSetting().SetBoundaries(boundariesReturned);
                    }

                    this.updatedPlacementToCustom = true;
                    this.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Same steps as isoViews_Placement_SelectionChanged, applied to plan rows.
        /// </summary>
        private void planViews_Placement_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Log.Instance.Info("planViews_Placement_SelectionChanged start");
            try
            {
                if (planViews.SelectedIndex == -1 || this.DialogResult == true) { return; }
                var planSetting = planViews.SelectedItem as ViewCreationPlanSettingView;
                var comboBox = sender as ComboBox;
                if (comboBox == null) { return; }

                if (comboBox.SelectedValue == null || planSetting.PlacementDisplay == null) { return; }
                if (comboBox.SelectedValue.Equals(SheetPositionType.Custom.GetDescription()) && !planSetting.PlacementDisplay.Equals(SheetPositionType.Custom.GetDescription()))
                {
                    string _titleblockFullName = string.Empty;
                    if (_settingsView.LoadCustomTitleblock && _settingsView.TitleblockMap == null)
                    {
                        TaskDialog.Show("No Titleblock Selected", "A Custom Titleblock must be selected first");
                        return;
                    }
                    else if (_settingsView.LoadCustomTitleblock == true && _settingsView.TitleblockMap != null)
                    {
                        _titleblockFullName = BIMProFamilyName.GetFullName(_settingsView.TitleblockMap.FamilyName, _settingsView.TitleblockMap.SymbolName);
                    }
                    else
                    {
                        var settings = _settingsView.GetSettings();
                        if (settings == null)
                        {
                            Log.Instance.Error("DIY Spool Sheets - Settings are null but Settings View is not");
                            return;
                        }

                        var _builtinfamilyname = BIMProFamilyName.GetTitleblockName(settings.UserSizeSelect);
                        _titleblockFullName = BIMProFamilyName.GetFullName(_builtinfamilyname, _builtinfamilyname);
                    }

                    var boundariesReturned = getBoundariesFromUser(_titleblockFullName);
                    if (boundariesReturned.HasValue)
                    {
                        planSetting.GetSetting().SetBoundaries(boundariesReturned);
                    }

                    this.updatedPlacementToCustom = true;
                    this.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Runs on every show and hide, but acts only on the first show after a Custom placement
        /// pick. It then commits the pending edits in all three view grids and clears the flag, so
        /// the next visibility change does nothing.
        /// </summary>
        private void RunCreateDiySpoolSheetDlg_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Log.Instance.Info("RunCreateDiySpoolSheetDlg_IsVisibleChanged start");
            try
            {
                //windows doesn't like hot re-zuh-loading - so things like custom combobox drop-down only get filled on the way back up
                if (this.updatedPlacementToCustom)
                {
                    if ((e.NewValue as bool?) == true)
                    {
                        this.isoViews.CommitEdit();
                        this.elevViews.CommitEdit();
                        this.planViews.CommitEdit();
                        updatedPlacementToCustom = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        #endregion Boundary Setting

        /// <summary>
        /// Raised through NotifyPropertyChanged for the footer button flags and for
        /// DimensionDataModel.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
