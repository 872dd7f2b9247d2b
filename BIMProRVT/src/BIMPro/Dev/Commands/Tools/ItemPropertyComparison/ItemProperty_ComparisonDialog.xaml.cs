/*
 * Backs a WPF window for inspecting property values on the elements returned by
 * GetSelectedOrActiveViewElements for the active document. The constructor pools those elements,
 * builds the two factories and loads saved settings, which are written back when the window
 * closes. One path lists property definitions on demand in loadPropertyDefs; choosing a key
 * through SelectedProperty reads every pooled element's display value and fills a one-column table
 * via updateDataTable and buildDataTable. A second path builds one comparison row per FabProObject
 * for a chosen default property in a filterable grid, and can push selected rows back into the
 * Revit selection.
 */
namespace BIMPro.Dev.Commands.Tools.ItemPropertyComparison
{
    using Autodesk.Revit.Attributes;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Structure;
    using Autodesk.Revit.UI;
    using Autodesk.Revit.UI.Selection;
    using ContentManager_Revit.BradeLiaFab;
    using Creation;
    using BradeLia.Revit.ElementDistillation;
    using FabProObjectProperties_Revit.PropertyDefinitions;
    using ObroLix.HELPERS;
    using ObroLix.HELPERS.Creation;
    using ObroLix.HELPERS.Extensions;
    using ObroLix.ProjectManagement;
    using HangerWorksPro_Revit.PropertyDefinitions;
    using BradeLia.Controllers;
    using BradeLia.PropertyData.PropertyDefinitions;
    using BradeLia.Revit.Ribbon;
    using BradeLia.Revit.Utilities;
    using IxviDex.Entities;
    using BradeLia.Revit.PropertyData;
    using BradeLia.Revit.PropertyData.PropertyDefinitions;
    using BradeLia.Revit.PropertyData.PropertyDefinitionBuilders;
    using BradeLia.Revit.PropertyData.PropertyKeyInterpreter;
    using BradeLia.XMLSettings;
    using Elements;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Diagnostics;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Xml.Serialization;
    using ViewFrames_Revit.Sheets;
    using UIDocument = Autodesk.Revit.UI.UIDocument;

    /// <summary>
    /// Interaction logic for ItemProperty_ComparisonDialog.xaml
    /// </summary>
    public partial class ItemProperty_ComparisonDialog : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for SelectedProperty.
        /// </summary>
        private BradeLia.PropertyData.PropertyDefinitions.PropertyKey _selectedProperty;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The optional action runs before PropertyChanged is raised, so listeners see the state it
        /// changed; CallerMemberName supplies the calling property's name when none is passed.
        /// </summary>
        internal void NotifyPropertyChanged([CallerMemberName] string propertyName = "", Action action = null)
        {
            if (action != null) action.Invoke();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        //Execution

        public IBradeliaCommand_Revit BradeliaCommandRevit { get; }
        /// <summary>
        /// Doc and ActiveUIDoc read through the command on every access, so they only work after
        /// the constructor has assigned the command.
        /// </summary>
        public Document Doc => BradeliaCommandRevit.Doc;
        public UIDocument ActiveUIDoc => BradeliaCommandRevit.ActiveUIDoc;
        /// <summary>
        /// Elements under inspection, built once in the constructor; both the comparison grid and
        /// the value table read from this pool.
        /// </summary>
        private BradeLia.Revit.PropertyData.ElementPool Elements { get; }
        /// <summary>
        /// Keyed by each default property's key name; ToDictionary throws if two maps share a name,
        /// and the constructor's catch then shows the error.
        /// </summary>
        public Dictionary<string, BradeLia.Revit.PropertyData.PropertyDefinitions.IElementPropertyDefinition> FabProObject_Properties { get; }
        /// <summary>
        /// Filterable view over the comparison rows; null until a default property is chosen and
        /// reset to null when the choice is cleared.
        /// </summary>
        public ICollectionView ItemPropertyComparisonView { get; set; }
        private FabProObjectFactory fpoFactory { get; }

        public BradeLia.PropertyData.PropertyDefinitions.PropertyKey SelectedProperty
        {
            get => _selectedProperty;
            // Setting the key raises the change notice and then rebuilds the value table at once,
            // so assigning it from code, as loadPropertyDefs does, also triggers a full read of
            // every pooled element.
            set
            {
                _selectedProperty = value;
                NotifyPropertyChanged();
                updateDataTable(value);
            }
        }


        //Settings
        public SettingsXML<ItemPropertyComparison_Settings> Settings { get; }

        public ItemProperty_ComparisonDialog(IBradeliaCommand_Revit bradeliaCommandRevit)
        {
            // All setup runs in one try; if a step throws, the error is shown and every later step
            // is skipped, so Settings, DataContext and the Closing handler may stay unset.
            try
            {
                BradeliaCommandRevit = bradeliaCommandRevit;
                InitializeComponent();

                //Initialize Evaluation Variables
                FabProObject_Properties = BradeLiaFabPropertyMaps.DefaultMaps.ToDictionary(x => x.DefaultProperty.PropertyKey.Name, x => x.DefaultProperty);
                // Elements of one fixed built-in category are removed before the pool is built.
                var selectedOrActiveViewElements = BradeLia.Revit.Utilities.ElementSelections.GetSelectedOrActiveViewElements(ActiveUIDoc, true)
                    .Where(x => !x.CategoryEquals((BuiltInCategory)(-2000267))).ToList();
                Elements = new BradeLia.Revit.PropertyData.ElementPool(Doc, selectedOrActiveViewElements);

                //Attach Events
                DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(DataGrid))?.AddValueChanged(dataGrid_Comparison, DataGrid_Comparison_Loaded);

                //Construct Factories
                propDefsFactory = new PropDefsFactory(Doc);
                // Depends on Doc, which needs BradeliaCommandRevit, so it must stay after the
                // command is assigned.
                fpoFactory = GetFabProObjectFactory();

                //Update From Saved Settings
                Settings = new SettingsXML<ItemPropertyComparison_Settings>(bradeliaCommandRevit.SettingsFolderPath, null, null, true);
                // Bindings in the XAML resolve against the window's own properties.
                DataContext = this;
                Closing += ItemProperty_ComparisonDialog_Closing;
            }
            catch (Exception ex)
            { TaskDialog.Show("Error", $"Error in ItemProperty_ComparisonDialog Constructor.\n\nError Message: {ex.Message}"); }
        }

        /// <summary>
        /// Saves settings, including the last key stored by buildDataTable, when the window closes;
        /// a failure is shown but does not cancel the close.
        /// </summary>
        private void ItemProperty_ComparisonDialog_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                Settings.SerializeToXML();
            }
            catch (Exception ex)
            { TaskDialog.Show("error", ex.Message); }
        }

        /// <summary>
        /// Spool sheet settings come from the model or the user; their cut and end-prep options,
        /// with calculated values turned on, configure the factory used for the comparison rows.
        /// </summary>
        private FabProObjectFactory GetFabProObjectFactory()
        {
            var spoolSheetSettings = SpoolSheetSettings.GetFromModelOrUser(Doc);
            var fabProObjectSettings = getFabProObjectSettings(spoolSheetSettings);
            return new FabProObjectFactory(Doc, fabProObjectSettings);
        }

        private FabProObjectSettings getFabProObjectSettings(SpoolSheetSettings spoolSheetSettings)
        {
            return new FabProObjectSettings
            {
                UseCalculatedValues = true,

                TreatNonBoughtOutCapsAsCuts = spoolSheetSettings.TreatNonBoughtOutCapsAsCuts,
                TreatNonBoughtOutNipplesAsCuts = spoolSheetSettings.TreatNonBoughtOutNipplesAsCuts,
                TreatNonBoughtOutOLetsAsCuts = spoolSheetSettings.TreatNonBoughtOutOLetsAsCuts,
                UseInterpretedEndPreps = spoolSheetSettings.UseInterpretedEndPreps
            };
        }

        /// <summary>
        /// Runs on every ItemsSource change of the grid, not only on load; the last column, if any,
        /// gets star width 1 so it takes the space left over.
        /// </summary>
        private void DataGrid_Comparison_Loaded(object sender, EventArgs e)
        {
            try
            {
                var dataGrid = sender as DataGrid;
                var dataColumn = (sender as DataGrid)?.Columns?.LastOrDefault();
                if (dataColumn != null)
                {
                    dataColumn.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                }
            }
            catch (Exception )
            {
            }
        }

        #region ItemProperty Comparison

        private void comboBox_Properties_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A selection that is not a property definition gives null, which
                // buildItemPropertyComparisons treats as clearing the view.
                var propDef = (sender as System.Windows.Controls.ComboBox).SelectedValue as IElementPropertyDefinition;
                buildItemPropertyComparisons(propDef);
            }
            catch (Exception )
            {
            }
        }

        private void buildItemPropertyComparisons(IElementPropertyDefinition defaultProperty)
        {
            // The toggle is unchecked so it matches the new view, which starts with no filter.
            btn_IsolateDifferentValues_Old.IsChecked = false;
            if (defaultProperty == null)
            {
                ItemPropertyComparisonView = null;
                return;
            }

            // Each pooled Revit element is mapped to its BIMPro element through the factory's own
            // pool, dropping those that map to nothing; dimensionable references are set before
            // FabProObjects are read or created from them.
            var bimProElements = Elements.Objects.Select(x => fpoFactory.ElementPool[x.Element] as BIMProElement).Where(x => x != null).ToList();
            bimProElements.OfType<BIMProElement_Revit>().SetDimensionableReferences(fpoFactory.ElementPool as BIMProElementPool, false, true);
            var fabProObjects = fpoFactory.ReadOrCreateFabProObjects<FabProObject_Revit>(bimProElements);

            var viewModels = fabProObjects
                .Select(x => new ItemPropertyComparison_ViewModel(defaultProperty, x, fpoFactory));
            var source = new CollectionViewSource { Source = viewModels };
            ItemPropertyComparisonView = source.View;
            dataGrid_Comparison.ItemsSource = ItemPropertyComparisonView;
        }

        private void btn_IsolateDifferentValues_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // When the toggle is checked, only rows passing unequalValue_old are shown; when
                // it is unchecked, the filter is set to null, which shows every row. If this
                // throws, for example with no view yet, the filter is cleared on any view that
                // exists.
                ItemPropertyComparisonView.Filter = btn_IsolateDifferentValues_Old.IsChecked.GetValueOrDefault() ? x => unequalValue_old(x) : (Predicate<object>)null;
            }
            catch (Exception)
            {
                if (ItemPropertyComparisonView != null)
                    ItemPropertyComparisonView.Filter = null;
            }
        }

        private Func<object, bool> unequalValue_old { get; } = x => (x as ItemPropertyComparison_ViewModel).FabProObject != (x as ItemPropertyComparison_ViewModel).Default;

        private void btn_SelectElements_Click(object sender, RoutedEventArgs e)
        {
            // Rows whose view model has no integer ElementId are skipped.
            var elements = new List<ElementId>();
            foreach (var selectedObject in dataGrid_Comparison.SelectedItems)
            {
                if ((selectedObject as ItemPropertyComparison_ViewModel)?.ElementId is int elementId)
                {
                    elements.Add(ElementIdUtils.New(elementId));
                }
            }

            // The window is hidden, the Revit selection is replaced with the collected ids, and
            // the window is reopened with ShowDialog, which blocks until it closes again.
            this.Hide();
            ActiveUIDoc.Selection.SetElementIds(elements);
            this.ShowDialog();
        }

        private void dataGrid_Comparison_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            txtBlk_NumberOfRowsSelected.Text = $"{dataGrid_Comparison.SelectedItems.Count}";
        }

        #endregion ItemProperty Comparison

        //Property Data Retrieval

        private List<BradeLia.Revit.PropertyData.ElementData> ElementDatas { get; set; } = new List<BradeLia.Revit.PropertyData.ElementData>();

        #region Item Property Retrieval

        private PropDefsFactory propDefsFactory { get; }
        private List<IPropDefsBuilder> propDefsToRetrieve { get; set; }

        private void btn_Collect_Properties_Click(object sender, RoutedEventArgs e)
        {
            loadPropertyDefs();
        }

        private void loadPropertyDefs()
        {
            try
            {
                Stopwatch sw = Stopwatch.StartNew();
                // Five builders, one per source of definitions: class, fabrication custom data
                // from the document's fabrication configuration, parameters, fabrication hangers
                // and FabProObject functions.
                propDefsToRetrieve = new List<IPropDefsBuilder> {
                    new DefsBuilder_Class(),
                    new DefsBuilder_CustomData(FabricationConfiguration.GetFabricationConfiguration(Doc)),
                    new DefsBuilder_Parameter(),
                    new DefsBuilder_FabHanger(),
                    new DefsBuilder_FabProObject()
                };
                var definitions = propDefsFactory.ConstructDefinitions(Elements, propDefsToRetrieve);
                sw.Stop();
                // The time shown covers constructing the definitions only, not labelling or
                // sorting them.
                txtBlock_CollectionTime.Text = $"{sw.ElapsedMilliseconds} ms";
                // Each definition is labelled by getDisplayValue and sorted by that label; the
                // keys must be unique or ToDictionary throws, and the combo box pairs each key
                // with its label.
                var defsWithDisplayStrings = definitions
                    .Select(x => (Definition: x, Type: getDisplayValue(x)))
                    .OrderBy(x => x.Type)
                    .ToDictionary(x => x.Definition.PropertyKey, x => x.Type);
                comboBox_GetPropertyData.ItemsSource = defsWithDisplayStrings;
                // Restores the last saved key; because of the setter this also reads values and
                // rebuilds the table straight away.
                SelectedProperty = Settings.XMLSettings.LastSavedDef;
            }
            catch (Exception ex)
            { TaskDialog.Show("error", ex.Message); }
        }

        /// <summary>
        /// Function-based definitions get a fixed type prefix so they sort apart from ordinary
        /// ones; for example, a definition whose key type is Parameter and name is Length is shown
        /// as "Parameter - Length".
        /// </summary>
        private string getDisplayValue(IElementPropertyDefinition propDef)
        {
            string type = "";
            if (propDef is IFabProObject_FunctionDefintion)
            {
                type = "_Function_FabProObject (SLOW)";
            }
            else if (propDef is IFabHanger_PropDefinition)
            {
                type = "_Function_FabHanger";
            }
            else
            {
                type = propDef.PropertyKey.Type;
            }
            return $"{type} - {propDef.PropertyKey.Name}";
        }

        private void updateDataTable(BradeLia.PropertyData.PropertyDefinitions.PropertyKey key)
        {
            try
            {
                var propDef = PropertyKeyInterpreter.GetElementPropertyDefinition(key);
                // A key that resolves to no definition returns early and leaves the table as it
                // was.
                if (propDef == null) return;

                Stopwatch sw = Stopwatch.StartNew();
                // Elements with no value or an empty display value are dropped, so the table can
                // have fewer rows than the pool has elements.
                var propvalues = Elements.Objects.Select(x => x.GetProperty(propDef)?.DisplayValue).Where(x => !string.IsNullOrEmpty(x)).ToList();
                sw.Stop();
                txtBlock_CollectionTime.Text = $"{sw.ElapsedMilliseconds} ms";
                buildDataTable(propDef, propvalues);
            }
            catch (Exception ex)
            { TaskDialog.Show("error", ex.Message); }
        }

        private void buildDataTable(IElementPropertyDefinition propDef, List<string> propValues)
        {
            // Dots in the key become underscores, and the same name is used for the column and
            // each cell; for example, key "A.B" gives column "A_B".
            DataTable dt = new DataTable
            {
                Columns = { new DataColumn(propDef.PropertyKey.Key.Replace(".", "_"), typeof(string)) }
            };
            foreach (var propValue in propValues)
            {
                var row = dt.NewRow();
                row[propDef.PropertyKey.Key.Replace(".", "_")] = propValue;
                dt.Rows.Add(row);
            }

            dataGrid_PropertyValues.ItemsSource = dt.DefaultView;
            // Storing the key here lets the close handler save it and the next loadPropertyDefs
            // restore it.
            Settings.XMLSettings.LastSavedDef = propDef.PropertyKey;
        }

        #endregion Item Property Retrieval
    }
}
