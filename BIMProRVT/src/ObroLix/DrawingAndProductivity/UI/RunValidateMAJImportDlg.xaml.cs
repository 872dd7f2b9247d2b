/*
 * Lists the items an MAJ import reports as missing and lets the user inspect them in Revit or
 * export them. The constructor wraps each incoming item in a BIMProMajItemInfo, a read-only
 * snapshot whose values become strings up front, and binds that list to the tblMajItems grid.
 * Selecting rows pushes their elements into the Revit selection and shows them, and the select-all
 * button toggles by its own caption. Export writes a header plus one line for every item, not only
 * the selected ones, to a file picked in a save dialog, then opens it. Handler errors are logged,
 * not shown.
 */
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.Logging;
using BradeLia.Net.Extensions.System_Classes;
using Revit_Core.Controllers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using BIMProMajItem = Revit_Core.Controllers.ValteZoMajItem;

namespace ObroLix.DrawingAndProductivity.UI
{
    /// <summary>
    /// Interaction logic for RunValidateMAJImportDlg.xaml
    /// </summary>
    public partial class RunValidateMAJImportDlg : BIMProWindow
    {
        /// <summary>
        /// Used after construction: selection sync needs its Selection, and export takes the
        /// default file name from its Document title.
        /// </summary>
        Autodesk.Revit.UI.UIDocument _uiDoc = null;

        List<BIMProMajItemInfo> _bimProMajItemInfos = null;

        internal RunValidateMAJImportDlg(Autodesk.Revit.UI.UIDocument uiDoc, List<BIMProMajItem> bimProMajItems)
        {
            _uiDoc = uiDoc;

            _bimProMajItemInfos = new List<BIMProMajItemInfo>();

            foreach(BIMProMajItem item in bimProMajItems)
            {
                _bimProMajItemInfos.Add(new BIMProMajItemInfo(item));
            }

            this.InitializeComponent();

            tblMajItems.ItemsSource = _bimProMajItemInfos;
        }

        private void OnWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The caption doubles as the toggle state, so these literals must match the text
                // set below and in the XAML exactly; any other caption makes the click do nothing.
                if (btnSelectAll.Content.ToString() == "Select All")
                {
                    // Selecting in the grid raises SelectionChanged, which selects the same
                    // elements in Revit.
                    tblMajItems.SelectAll();

                    btnSelectAll.Content = "Select None";
                }
                else if (btnSelectAll.Content.ToString() == "Select None")
                {
                    // Index -1 clears the grid selection, and through SelectionChanged this also
                    // clears the Revit selection.
                    tblMajItems.SelectedIndex = -1;

                    btnSelectAll.Content = "Select All";
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        private void btnExportToCsv_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<string> lsCsvLines = new List<string>()
                {
                    BIMProMajItemInfo.CSVHeader
                };

                foreach (BIMProMajItemInfo item in _bimProMajItemInfos)
                {
                    lsCsvLines.Add(item.GetCSVLine());
                }

                string filename;

                using (SaveFileDialog dialog = new SaveFileDialog())
                {
                    dialog.Title = "Save CSV Export:";

                    dialog.Filter = "CSV Files (*.csv) | *.csv";

                    dialog.DefaultExt = ".csv";

                    // Example: a document titled "Plant.rvt" gives "Plant Missing Item
                    // Report.csv".
                    dialog.FileName = System.IO.Path.GetFileNameWithoutExtension(_uiDoc.Document.Title) + " Missing Item Report.csv";

                    // Cancelling returns here, before anything is written.
                    if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                        return;

                    // The name is copied out because the dialog is disposed at the end of the
                    // using block.
                    filename = dialog.FileName;
                }

                System.IO.File.WriteAllLines(filename, lsCsvLines);

                // Hands the written path to Process.Start to open it; a failure there is logged
                // like any other.
                System.Diagnostics.Process.Start(filename);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        private void TblMajItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The list is rebuilt from the grid's current selection on each change, so Revit
                // gets the grid's selection, including an empty one.
                List<Autodesk.Revit.DB.ElementId> lids = new List<Autodesk.Revit.DB.ElementId>();

                foreach (BIMProMajItemInfo item in tblMajItems.SelectedItems)
                {
                    lids.Add(item.GetElement().Id); 
                }

                _uiDoc.Selection.SetElementIds(lids);
                _uiDoc.ShowElements(lids);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }
    }

    /// <summary>
    /// Values are fixed at construction, and the grid binds to the get-only properties below.
    /// </summary>
    internal class BIMProMajItemInfo : INotifyPropertyChanged
    {
        static string _csvDelimiter = ",";

        /// <summary>
        /// The column order here must match the field order in GetCSVLine: 11 names for 11 values.
        /// </summary>
        internal static string CSVHeader = "Acad Handle" + _csvDelimiter + 
            "Name" + _csvDelimiter + 
            "Spool" + _csvDelimiter +
            "CID" + _csvDelimiter +
            "Service Id" + _csvDelimiter +
            "Service Name" + _csvDelimiter +
            "Source Name" + _csvDelimiter +
            "Unique Id" + _csvDelimiter +
            "Material" + _csvDelimiter +
            "Weight" + _csvDelimiter +
            "Center";

        #region Properties

        /// <summary>
        /// Kept only for GetElement, which the dialog uses to select and show the item in Revit; it
        /// has no grid column.
        /// </summary>
        private Autodesk.Revit.DB.Element _element = null;
        private string _acadhandle = "";
        private string _center = "";
        private string _cid = "";
        private string _material = "";
        private string _name = "";
        private string _serviceId = "";
        private string _serviceName = "";
        private string _sourceName = "";
        private string _spoolName = "";
        private string _uniqueId = "";
        private double _weight = 0.0;

        public string AcadHandle { get { return _acadhandle; } }
        public string Center { get { return _center; } }
        public string CID { get { return _cid; } }
        public string Material { get { return _material; } }
        public string Name { get { return _name; } }
        public string ServiceId { get { return _serviceId; } }
        public string ServiceName { get { return _serviceName; } }
        public string SourceName { get { return _sourceName; } }
        public string SpoolName { get { return _spoolName; } }
        public string UniqueId { get { return _uniqueId; } }
        public double Weight { get { return _weight; } }

        #endregion
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Maps the item onto the full constructor. In that parameter list serviceName comes before
        /// serviceId, so the two argument lists must be kept in the same order.
        /// </summary>
        public BIMProMajItemInfo(BIMProMajItem _bimProMajItem) :
            this(    _bimProMajItem.MissingItemInstance,
                    _bimProMajItem.AcadHandle,
                    _bimProMajItem.Name,
                    _bimProMajItem.SpoolName,
                    _bimProMajItem.ServiceName,
                    _bimProMajItem.ServiceId,
                    _bimProMajItem.SourceName,
                    _bimProMajItem.UniqueIdGuid,
                    _bimProMajItem.CID,
                    _bimProMajItem.CenterDisplay,
                    _bimProMajItem.Material,
                    _bimProMajItem.Weight)
        {
        }

        public BIMProMajItemInfo(Autodesk.Revit.DB.Element element,
                string acadHandle,
                string name,
                string spoolName,
                string serviceName,
                int serviceId,
                string sourceName,
                Guid uniqueId,
                int cid,
                string centerDisplay,
                string material,
                double weight
                )
        {
            _element = element;

            _acadhandle = acadHandle;
            _name = name;

            _spoolName = spoolName;
            _serviceName = serviceName;
            // Numbers and the Guid become text once here, so the grid shows them as they are and
            // GetCSVLine writes them without escaping.
            _serviceId = serviceId.ToString();
            _sourceName = sourceName;
            _uniqueId = uniqueId.ToString();
            _cid = cid.ToString();
            _center = centerDisplay;
            _material = material;
            _weight = weight;

        }
        private void onChanged(string sProp)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(sProp));
        }

        /// <summary>
        /// Null becomes an empty string before being escaped against the delimiter.
        /// </summary>
        private static string csvField(string value) => DataTableExtensions.escape(value ?? string.Empty, _csvDelimiter);

        /// <summary>
        /// A text field that contains a comma, quote or line break is quoted, so it stays in one
        /// column; Center comes already quoted. Each line ends with a trailing delimiter.
        /// </summary>
        public string GetCSVLine()
        {
            // CID, ServiceId and UniqueId go in unescaped because they were built from an int or a
            // Guid. Weight uses the invariant culture, so 12.5 is written as 12.5 and not 12,5
            // under a comma-decimal culture, which would split it into two columns.
            return csvField(AcadHandle) + _csvDelimiter +
                csvField(Name) + _csvDelimiter +
                csvField(SpoolName) + _csvDelimiter +
                CID + _csvDelimiter +
                ServiceId + _csvDelimiter +
                csvField(ServiceName) + _csvDelimiter +
                csvField(SourceName) + _csvDelimiter +
                UniqueId + _csvDelimiter +
                csvField(Material) + _csvDelimiter +
                Weight.ToString(System.Globalization.CultureInfo.InvariantCulture) + _csvDelimiter +
                Center + _csvDelimiter;
        }

        public Autodesk.Revit.DB.Element GetElement()
        {
            return _element;
        }
    }
}
