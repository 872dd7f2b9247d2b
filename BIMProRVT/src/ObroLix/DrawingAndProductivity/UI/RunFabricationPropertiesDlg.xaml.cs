using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using BradeLia;
using BradeLia.XMLSettings;
using CydeVio.TrackChanges;
using ObroLix.DrawingAndProductivity.DataModel;
using ObroLix.HELPERS;
using ObroLix.BRADELIA.WPF.Controls;

namespace ObroLix.DrawingAndProductivity.UI
{
    /// <summary>
    /// Interaction logic for RunFabricationPropertiesDlg.xaml
    /// </summary>
    public partial class RunFabricationPropertiesDlg : BIMProWindow
    {
        public RunFabricationPropertiesDlg(IFabricationPropertiesDataModel dataModel)
        {
            try
            {
                InitializeComponent();

                string settingsFile = DocUtils.GetModelOrUserSettingsPathName(SettingsType.FabricationPropertiesSettings, string.Empty);

                // if we don't have the project settings file or there was some issue during serialization
                Settings = File.Exists(settingsFile) ?
                    // it doesn't matter that we were not able to deserialize the xml file 
                    // there is a default item in the loader that will be in effect
                    FabricationPropertiesSettings.DeserializeFromXML(settingsFile) :
                    new FabricationPropertiesSettings();

                DataModel = dataModel;

                // The context menu is only attached when the data model allows showing items in
                // the model. Otherwise the view keeps no menu.
                if (DataModel.AllowShowInModel)
                    trackedView_FabricationProperties.ContextMenu = buildShowInModelContextMenu();

                DataContext = DataModel;

                // after everthing is loaded
                // if there are pre-fill columns,
                // select them (right positions)
                Loaded += selectPreviousSelectedColumns;

                // Execute when the dialog is closed
                Closed += windowClosed;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Recursive function to find the first child in the visual three of the generic type 
        /// </summary>
        /// <typeparam name="childItem"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static childItem FindVisualChild<childItem>(DependencyObject obj) where childItem : DependencyObject
        {

            // Depth-first search that returns the first match in child order, and null when
            // nothing matches.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++) {
                var child = VisualTreeHelper.GetChild(obj, i);

                if (child is childItem)
                    return (childItem)child;

                childItem childOfChild = FindVisualChild<childItem>(child);

                if (childOfChild != null)
                    return childOfChild;
            }

            return null;
        }

        /// <summary>
        /// Activates toggle buttons to match columns from a previous 
        /// execution of this dialog.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void selectPreviousSelectedColumns(object sender, RoutedEventArgs e)
        {
            try
            {
                // get previously ordered columns
                PreviousOrderedColumns =
                    Settings.WantedFabPartProps.Any() ?
                        Settings.WantedFabPartProps.ToArray() :
                        new string[0];

                // add the columns in the same order that were previously selected
                foreach (var col in PreviousOrderedColumns)
                {
                    // load the data for the column
                    DataModel.LoadDataIntoTrackedTable(col);
                    // add the column to the trackedview UI
                    trackedView_FabricationProperties.AddorBuildColumn(col);
                }

                if (trackedView_FabricationProperties?.Columns != null)
                {
                    // enable all toggle buttons for the selected columns
                    for (int i = 0; i < listBox_Columns.Items.Count; i++)
                    {
                        // Each toggle button lives inside the list item's generated container, so
                        // it is found by searching that container's visual tree.
                        ToggleButton childTglBtn = FindVisualChild<ToggleButton>(listBox_Columns.ItemContainerGenerator.ContainerFromIndex(i));

                        // Buttons are matched to saved columns by their displayed name.
                        if (PreviousOrderedColumns.Contains(childTglBtn.Content?.ToString() ?? ""))
                            childTglBtn.IsChecked = true;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Save the user selected columns for the next time this dialog is executed 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void serializeSelectedColumns_Closed(object sender, EventArgs e)
        {
            if (trackedView_FabricationProperties?.Columns != null)
            {
                // get names of columns in correct order
                List<string> newColuimnNames = trackedView_FabricationProperties.Columns
                                                                                .Select(x => x.ColName)
                                                                                .ToList();
                // update settings
                Settings.WantedFabPartProps = newColuimnNames;

                // save settings
                Settings.SerializeToXml(DocUtils.GetModelOrUserSettingsPathName(SettingsType.FabricationPropertiesSettings, string.Empty));
            }
        }

        private ContextMenu buildShowInModelContextMenu()
        {
            if (DataModel.AllowShowInModel)
            {
                ContextMenu contextMenu = new ContextMenu();
                TextBlock icon = new TextBlock()
                {
                    Text = "\uE71E", // Segoe MDL2 Assets glyph
                    FontFamily = new FontFamily("Segoe MDL2 Assets"),
                    FontWeight = FontWeights.Bold,
                    FontSize = 16
                };

                MenuItem menuItem = new MenuItem();
                menuItem.Icon = icon;
                menuItem.Header = new TextBlock() { Text = "Show in Model" };
                menuItem.Click += contextMenuItem_Click;
                contextMenu.Items.Add(menuItem);

                return contextMenu;
            }

            // there should be no else
            return null;
        }

        /// <summary>
        /// Shows the selected item in the model 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void contextMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The dialog is hidden while the model shows the selected item, then shown again
            // modally. ShowDialog blocks here until the dialog is closed.
            Hide();
            DataModel.ShowSelectedItemInModel();
            ShowDialog();
        }

        /// <summary>
        /// Adds and Build the columns when toggle buttons are activated or deactivated 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tglBtn_Column_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var tglBtn = sender as ToggleButton;
                string colName = tglBtn.Content?.ToString();

                if (colName != null)
                {
                    // Data is loaded on both check and uncheck. Only the column add or remove
                    // depends on the toggle state.
                    DataModel.LoadDataIntoTrackedTable(colName);

                    // Remove it
                    if (tglBtn.IsChecked == false)
                        trackedView_FabricationProperties.RemoveColumn(colName);
                    else
                        trackedView_FabricationProperties.AddorBuildColumn(colName);
                }
            }
            catch (Exception)
            {
            }
        }

        #region UI events

        private void txtBox_FilterColumns_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            tb.FontStyle = FontStyles.Normal;
            // SelectAll is queued on the dispatcher so it runs after the focus handling, which
            // would otherwise reset the selection.
            tb.Dispatcher.BeginInvoke(new Action(delegate
            {
                tb.SelectAll();
            }));
        }

        private void txtBox_FilterColumns_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            // Restores the placeholder when the box is empty or still holds it. The
            // case-insensitive prefix check matches the placeholder text itself.
            if (string.IsNullOrEmpty(tb.Text) || tb.Text.StartsWith("filter columns", StringComparison.OrdinalIgnoreCase))
            {
                tb.Text = "Filter Columns...";
                tb.FontStyle = FontStyles.Italic;
            }
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing without SaveData drops unsaved table edits. Only the column choice is
            // persisted, through the Closed handler.
            Close();
        }

        private void btn_Save_Click(object sender, RoutedEventArgs e)
        {
            DataModel.SaveData();
        }

        private void btn_SaveAndClose_Click(object sender, RoutedEventArgs e)
        {
            DataModel.SaveData();
            Close();
        }

        /// <summary>
        /// Removing all attached event handlers from the window 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void windowClosed(object sender, EventArgs e)
        {
            // Detaching the handlers here keeps the closed window from being held or re-run by its
            // own events.
            Loaded -= selectPreviousSelectedColumns;
            Closed -= windowClosed;

            var items = trackedView_FabricationProperties?.ContextMenu?.Items;
            if (items != null)
            {
                foreach (var item in items)
                {
                    if (item is MenuItem menuItem)
                    {
                        menuItem.Click -= contextMenuItem_Click;
                    }
                }
            }

            // Saving the columns runs on every close, including Cancel. The chosen columns are
            // kept even when the edited values are not saved.
            serializeSelectedColumns_Closed(sender, e);
        }

        #endregion UI events

        #region Properties

        /// <summary>
        /// Property containg the DataModel for this Dialog 
        /// </summary>
        private IFabricationPropertiesDataModel DataModel { get; set; }

        /// <summary>
        /// Property containg the deserialized XML settings object for this Dialog 
        /// </summary>
        private FabricationPropertiesSettings Settings { get; set; }

        /// <summary>
        /// Column names restored on load, in their saved order. Empty when the settings hold none.
        /// </summary>
        private string[] PreviousOrderedColumns { get; set; }

        #endregion Properties
    }
}
