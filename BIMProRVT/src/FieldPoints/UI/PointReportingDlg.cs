/*
 * Shows field points in a WPF DataGrid bound to the view model's DataTable, and lets the user
 * edit, filter, reorder, import and export them. _tablePoints holds the points keyed by element
 * id. updateGrid rebuilds every table column and row from it, converting each stored location into
 * the chosen coordinate system, units and precision. saveGrid reads the rows back into the points
 * using the units and coordinate system the text was drawn with, so _previousUnits and
 * _previousCoordinateSystem must describe the on-screen text whenever saveGrid runs. Row filtering
 * is a DataView RowFilter built from per-column value lists; it is held still between the start
 * and end of a cell edit while the edited rows are pinned by id.
 */
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Net.Utilities;
using BradeLia.UI.Extensions;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SysForms = System.Windows.Forms;
using Drawing = System.Drawing;
using WForms = CydeVio.UserControls;
using System.IO;
using Autodesk.Revit.UI.Selection;
using CydeVio.UserControls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.ComponentModel.Composition.Primitives;

namespace FieldPoints.UI
{
    /// <summary>
    /// Interaction logic for PointReportingDlg.xaml
    /// </summary>
    public partial class PointReportingDlg : BIMProWindow, IDisposable
    {
        #region Properties and Variables

        /// <summary>
        /// Supplies the settings, filters, form data, controller and the DataTable and DataView
        /// that pointGrid shows. Dispose passes disposal on to it.
        /// </summary>
        public PointReportingViewModel ViewModel { get; set; }
        /// <summary>
        /// Points behind the grid, keyed by element id, the same value saveGrid reads from each
        /// row's ElementId cell. It is replaced wholesale from the controller after Apply, rename,
        /// source change and import. saveGrid adds points for rows it does not find here.
        /// </summary>
        private Dictionary<int, IFieldPoint> _tablePoints;

        /// <summary>
        /// Units the X, Y and Z text in the grid was written in. saveGrid parses coordinates with
        /// this rather than the current setting, so during a units change it holds the old units
        /// until the grid has been redrawn.
        /// </summary>
        private BradeLia.Maths.Units.LengthUnits _previousUnits;
        /// <summary>
        /// Coordinate system the grid's coordinates were transformed into when drawn; saveGrid
        /// undoes this one. It follows the same old-then-current pattern as _previousUnits around a
        /// coordinate system change.
        /// </summary>
        private PointReportCoordinateSystem _previousCoordinateSystem;
        // The X, Y and Z text each point's row was drawn with, by ElementId.
        private Dictionary<int, string> _shownCoordinates = new Dictionary<int, string>();

        /// <summary>
        /// True from DataGridBeginningEdit until CellEditEnding. While it is set, applyFilters and
        /// ColumnFilterSelectionChanged do nothing, so the row filter chosen at edit start stays in
        /// place.
        /// </summary>
        private bool _columnValueEditing = false;

        /// <summary>
        /// ElementId text of each row that was selected when an edit began, used to reselect those
        /// rows after the table has been rebuilt.
        /// </summary>
        private HashSet<string> _selected = new HashSet<string>();

        #endregion


        #region Constructor and Disposal

        /// <summary>
        /// The DataContext is set before InitializeComponent so the XAML bindings resolve against
        /// the view model as the controls are created; the ribbon alone binds to the controller
        /// instead.
        /// </summary>
        public PointReportingDlg(PointReportingViewModel viewModel)
        {
            ViewModel = viewModel;
            this.DataContext = ViewModel;
            this.InitializeComponent();
            viewControlRibbon.DataContext = ViewModel.Controller;

            _tablePoints = ViewModel.Controller.FieldPoints;

            // Marks each available custom column whose Id matches a saved custom column as
            // selected, so the column picker opens with the saved choice. Matching is by Id, so
            // two separate objects with the same Id count as a match.
            foreach (FieldPointPropertyVM propertyVM in ViewModel.SettingsViewModel.CustomColumns)
            {
                foreach (FieldPointPropertyVM availableVM in ViewModel.FormData.AvailableCustomColumns)
                {
                    if (propertyVM.Id == availableVM.Id)
                    {
                        availableVM.IsSelected = true;
                    }
                }
            }

            // Handlers are attached after InitializeComponent, once the combo boxes exist, and
            // before the first draw.
            units.SelectionChanged += Units_SelectionChanged;
            precision.SelectionChanged += Precision_SelecitonChanged;
            coordinateSystem.SelectionChanged += CoordinateSystem_SelectionChanged;

            // Both start equal to the current settings, since the grid is about to be drawn with
            // them.
            _previousUnits = ViewModel.SettingsViewModel.Units;
            _previousCoordinateSystem = ViewModel.SettingsViewModel.CoordinateSystem;

            // updateGrid adds the rows and custom grid columns before orderColumns sets display
            // positions, so the custom columns are ordered too; the form data is then built from
            // the same points.
            updateGrid();
            orderColumns(pointGrid, viewModel.SettingsViewModel);
            ViewModel.FormData.UpdateCollections(_tablePoints, ViewModel.SettingsViewModel);
            // Raised by hand so controls bound to DescriptionsUnique read the rebuilt list.
            ViewModel.FormData.NotifyPropertyChanged(nameof(ViewModel.FormData.DescriptionsUnique));
        }

        /// <summary>
        /// Gives each grid column a display position from settingsVM.ColumnOrder: ElementId takes
        /// slot 0 and every other column takes its index in the order list plus one. With order
        /// [Name, X, Y] and grid columns ElementId, Name, X, Y, the slots are 0, 1, 2, 3 and
        /// DisplayIndex follows them. Each slot from 0 to the column count minus one must be filled
        /// by exactly one column, so the non-ElementId grid columns must be exactly the first
        /// entries of the order list.
        /// </summary>
        public static void orderColumns(DataGrid dataGrid, PointReportingSettingsViewModel settingsVM, bool builtInOnly = false)
        {
            Dictionary<string, int> ids = new Dictionary<string, int>();

            List<string> orderedColumns = new List<string>();
            orderedColumns.AddRange(settingsVM.ColumnOrder);

            // With builtInOnly, custom column ids are dropped from the local copy so only built-in
            // columns keep their places; settingsVM.ColumnOrder itself is left unchanged.
            if (builtInOnly)
            {
                List<string> builtIn = settingsVM.BuiltInColumns.Select(x => x.Id).ToList();
                // ToList copies the matches first so Remove does not change the sequence being
                // enumerated.
                foreach (string id in orderedColumns.Where(x => !builtIn.Contains(x)).ToList())
                {
                    orderedColumns.Remove(id);
                }
            }

            // First pass maps each column id to its target slot; Dictionary.Add throws if two grid
            // columns share an id.
            foreach (DataGridColumn column in dataGrid.Columns)
            {
                string id = column.GetColumnId();
                int orderIndex = orderedColumns.IndexOf(id);

                if (id == "ElementId")
                {
                    orderIndex = -1;
                }

                ids.Add(id, orderIndex + 1);
            }

            // Second pass puts each column in its slot, and the third numbers them in slot order,
            // which sets the on-screen order from left to right.
            DataGridColumn[] columnOrder = new DataGridColumn[ids.Count()];
            foreach (DataGridColumn column in dataGrid.Columns)
            {
                string id = column.GetColumnId();
                columnOrder[ids[id]] = column;
            }

            int displayIndex = 0;
            foreach (DataGridColumn column in columnOrder)
            {
                column.DisplayIndex = displayIndex;
                displayIndex++;
            }
        }

        /// <summary>
        /// Disposes the window base first, then the view model. Window_Closing calls this when the
        /// window closes.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            ViewModel.Dispose();
        }

        #endregion


        #region Control Events


        /// <summary>
        /// Re-expresses the grid in new units. Edited coordinate text on screen is still in the old
        /// units, so the old units are taken from the removed item, the rows are saved with them,
        /// and the grid is redrawn with the units now in the settings.
        /// </summary>
        private void Units_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // No removed item means nothing was selected before, so there is no old text to
            // reinterpret.
            if (e.RemovedItems.Count == 0)
            {
                return;
            }

            // Items are enum and display-name pairs; the key's enum name is parsed back into
            // LengthUnits. Example: switching from decimal feet to meters, a row edited to 3.5 is
            // read as 3.5 feet before the redraw in meters, while unedited rows keep their stored
            // location.
            string displayName = ((KeyValuePair<Enum, string>)e.RemovedItems[0]).Key.ToString();

            if (displayName != null)
            {
                _previousUnits = displayName.GetEnum<BradeLia.Maths.Units.LengthUnits>().Value;
            }
            else
            {
                _previousUnits = ViewModel.SettingsViewModel.Units;
            }

            saveGrid();

            updateGrid();

            // After the redraw the grid text is in the current units, so later saves must read it
            // with them.
            _previousUnits = ViewModel.SettingsViewModel.Units;
        }

        /// <summary>
        /// Only the shown precision changes, so the units and coordinate system fields already
        /// describe the text. Rows whose coordinate text was not edited keep their full stored
        /// location in saveGrid, so a coarser precision does not round the points.
        /// </summary>
        private void Precision_SelecitonChanged(object sender, SelectionChangedEventArgs e)
        {
            saveGrid();
            updateGrid();
        }

        /// <summary>
        /// Same pattern as the units handler: the old coordinate system is found from the removed
        /// item, edited rows are saved through it, and the grid is redrawn in the system now in the
        /// settings.
        /// </summary>
        private void CoordinateSystem_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0)
            {
                return;
            }

            // The removed item's text is matched to a coordinate system by Name; First throws if
            // no system has that name, so the items' text must be the Name.
            string previousCS = e.RemovedItems[0].ToString();

            if (previousCS != null) {
                _previousCoordinateSystem = ViewModel.SettingsViewModel.CoordinateSystems.Where(cs => cs.Name == previousCS).First();
            }
            else
            {
                _previousCoordinateSystem = ViewModel.SettingsViewModel.CoordinateSystem;
            }

            saveGrid();

            updateGrid();

            // From here on the grid text is in the current coordinate system.
            _previousCoordinateSystem = ViewModel.SettingsViewModel.CoordinateSystem;
        }

        /// <summary>
        /// Writes every table row back into _tablePoints. Existing points take description, status,
        /// type, host and nested from the row and, when their coordinate text was edited, a new
        /// location; rows with no matching point become new UIFieldPoint entries. Coordinate text
        /// is read in _previousUnits and _previousCoordinateSystem, the settings it was drawn with.
        /// </summary>
        private void saveGrid()
        {
            //save changes
            if (pointGrid.ItemsSource == null)
            {
                // Nothing has been bound to the grid, so there are no rows to read.
                return;
            }

            // Rows are read from the DataTable, not the DataView, so rows hidden by the row filter
            // are saved too.
            foreach (DataRow row in ViewModel.DataTable.Rows)
            {
                IFieldPoint point;
                // The ElementId cell holds the point's ID as text; a missing entry leaves point
                // null and takes the new-point branch.
                _tablePoints.TryGetValue(int.Parse(row["ElementId"].ToString()), out point);

                if (point != null)
                {
                    point.Description = row[ViewModel.SettingsViewModel.DescriptionColumn.Id].ToString();
                    // Status and type cells hold enum descriptions, as updateGrid writes them, so
                    // each enum value is found by matching the description text.
                    point.Status = EnumExtensions.GetDescriptionMap<FieldPointStatus>()
                        .Where(x => x.Value == row[ViewModel.SettingsViewModel.StatusColumn.Id].ToString())
                        .FirstOrDefault().Key;
                    point.PointType = EnumExtensions.GetDescriptionMap<FieldPointType>()
                        .Where(x => x.Value == row[ViewModel.SettingsViewModel.TypeColumn.Id].ToString())
                        .FirstOrDefault().Key;
                    // The coordinates are read back only when their text differs from what the
                    // row was drawn with: that text is rounded to the display precision, so reading
                    // back an unchanged row would round the point's location.
                    string shown;
                    // Example: a point at X 10.1234 ft drawn with two decimals shows 10.12. If the
                    // row still reads 10.12, the stored 10.1234 is kept; typing 10.5 makes the
                    // joined text differ and the point is moved. A point with no recorded text
                    // counts as moved.
                    bool moved = !_shownCoordinates.TryGetValue(point.ID, out shown) || shown != string.Join("|", row[ViewModel.SettingsViewModel.XColumn.Id], row[ViewModel.SettingsViewModel.YColumn.Id], row[ViewModel.SettingsViewModel.ZColumn.Id]);

                    // The ID is read from the same cell used for the lookup, so it stays equal to
                    // the dictionary key.
                    point.ID = int.Parse(row["ElementId"].ToString());
                    point.Host = row[ViewModel.SettingsViewModel.HostColumn.Id].ToString();
                    // bool.Parse accepts True or False in any letter case, which is the text the
                    // bool column gives.
                    point.Nested = bool.Parse(row[ViewModel.SettingsViewModel.NestedColumn.Id].ToString());

                    if (moved)
                    {
                        // Units are set before DisplayValue so each value is parsed in the units
                        // it was drawn in.
                        point.X.Units = _previousUnits;
                        point.X.DisplayValue = row[ViewModel.SettingsViewModel.XColumn.Id].ToString();
                        point.Y.Units = _previousUnits;
                        point.Y.DisplayValue = row[ViewModel.SettingsViewModel.YColumn.Id].ToString();
                        point.Z.Units = _previousUnits;
                        point.Z.DisplayValue = row[ViewModel.SettingsViewModel.ZColumn.Id].ToString();

                        // The parsed values are turned into decimal feet, passed through
                        // single-precision Vector3, and taken back out of the drawn coordinate
                        // system; the result is stored in decimal feet.
                        Vector3 convert = new Vector3((float)point.X.ConvertTo(LengthUnits.DecimalFeet), (float)point.Y.ConvertTo(LengthUnits.DecimalFeet), (float)point.Z.ConvertTo(LengthUnits.DecimalFeet));
                        Vector3 transformed = _previousCoordinateSystem.GetUnTransformedPoint(convert);

                        point.X = new Length((double)transformed.X, LengthUnits.DecimalFeet, false);
                        point.Y = new Length((double)transformed.Y, LengthUnits.DecimalFeet, false);
                        point.Z = new Length((double)transformed.Z, LengthUnits.DecimalFeet, false);
                    }
                }
                else
                {
                    // A row with no point in _tablePoints becomes a UIFieldPoint built from the
                    // cell text. Its coordinates are parsed in _previousUnits and are not passed
                    // through a coordinate system, and the host text is given for two constructor
                    // arguments.
                    point = new UIFieldPoint(
                                new Length(row[ViewModel.SettingsViewModel.XColumn.Id].ToString(), _previousUnits).Value,
                                new Length(row[ViewModel.SettingsViewModel.YColumn.Id].ToString(), _previousUnits).Value,
                                new Length(row[ViewModel.SettingsViewModel.ZColumn.Id].ToString(), _previousUnits).Value,
                                int.Parse(row["ElementId"].ToString()),
                                row[ViewModel.SettingsViewModel.DescriptionColumn.Id].ToString(),
                                row[ViewModel.SettingsViewModel.NameColumn.Id].ToString(),
                                EnumExtensions.GetDescriptionMap<FieldPointType>()
                                        .Where(x => x.Value == row[ViewModel.SettingsViewModel.TypeColumn.Id].ToString())
                                        .FirstOrDefault().Key,
                                row[ViewModel.SettingsViewModel.HostColumn.Id].ToString(),
                                EnumExtensions.GetDescriptionMap<FieldPointStatus>()
                                        .Where(x => x.Value == row[ViewModel.SettingsViewModel.StatusColumn.Id].ToString())
                                        .FirstOrDefault().Key,
                                bool.Parse(row[ViewModel.SettingsViewModel.NestedColumn.Id].ToString()),
                                row[ViewModel.SettingsViewModel.HostColumn.Id].ToString());
                    // Later rows with this ElementId now find the point and take the update
                    // branch.
                    _tablePoints.Add(point.ID, point);
                }
            }
        }



        /// <summary>
        /// saveGrid runs first so grid edits reach the point objects before they are sent to the
        /// controller; the points are then reloaded and the grid is redrawn from the reloaded set,
        /// which also refreshes the recorded coordinate text.
        /// </summary>
        private void btnApply_click(object sender, RoutedEventArgs args)
        {
            saveGrid();
            ViewModel.Controller.UpdatePoints(_tablePoints.Values.ToList());
            ViewModel.Controller.ReloadFieldPoints();
            _tablePoints = ViewModel.Controller.FieldPoints;
            updateGrid();
        }

        /// <summary>
        /// Asks for a target file, writes the grid as delimited text with a header line, runs any
        /// additional exports and opens the target folder.
        /// </summary>
        private void btnExport_click(object sender, RoutedEventArgs args)
        {
            string selectedPath = null;
            // Joins the header names built by GetExportHeaders; the file's rows are written with
            // the settings' Delimiter.
            string delimeter = ",";

            using (var dialog = new SysForms.SaveFileDialog())
            {
                dialog.Title = "Save Point Export:";
                dialog.Filter = ViewModel.SettingsViewModel.FileFormat.GetFileDialogFilter();
                // The suggested name is the fixed text followed by the format's default extension.
                dialog.FileName = "Point Report" + ViewModel.SettingsViewModel.FileFormat.GetDefaultExtension();

                // Cancel or close leaves without writing anything.
                if (dialog.ShowDialog() != SysForms.DialogResult.OK)
                {
                    return;
                }

                selectedPath = dialog.FileName;
            }

            try 
            {
                // pointGrid is the data source for the file, and the header text comes from the
                // column order in the settings.
                pointGrid.ExportToDelimitedTextFile(selectedPath, ViewModel.SettingsViewModel.Delimiter.GetStringLiteral(), true, GetExportHeaders(delimeter));
                if (ViewModel.SettingsViewModel.AdditionalExports.Any())
                {
                    ViewModel.Controller.ExportOther(pointGrid);
                }
                // Opens the folder holding the new file through the shell.
                System.Diagnostics.Process.Start(Path.GetDirectoryName(selectedPath));
            }
            catch(Exception e)
            {
                // A failure while writing, running extra exports or opening the folder is logged
                // by message only and is not rethrown, so the dialog stays open.
                BradeLia.Logging.Log.Instance.Error(e.Message);
            }

        }

        /// <summary>
        /// Reads a delimited point file, maps its first non-blank line to built-in column headers,
        /// builds one UIFieldPoint per later line and hands them to PointImportDlg; accepted points
        /// replace the grid's points.
        /// </summary>
        private void btnImport_click(object sender, RoutedEventArgs args)
        {
            string filePath = string.Empty;
            string Filter = "CSV files (*.csv)|*.csv|" +
                            "DAT files (*.dat)|*.dat|" +
                            "TXT files (*.txt)|*.txt"
                            ;

            using (SysForms.OpenFileDialog dialog = new SysForms.OpenFileDialog())
            {
                dialog.Title = "Import Points:";
                dialog.Filter = Filter;

                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                filePath = dialog.FileName;
            }

            if (!File.Exists(filePath))
            {
                return;
            }

            // FileShare.ReadWrite lets the file be read even while another program has it open for
            // writing.
            var tryOpenStream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            string allText = new StreamReader(tryOpenStream).ReadToEnd();

            // Splits on Windows, old Mac and Unix line endings alike.
            string[] lines = Regex.Split(allText, "\r\n|\r|\n");

            int lineIndex = 0;

            // Imported numbers are read in the units currently chosen in the settings.
            LengthUnits units = ViewModel.SettingsViewModel.Units;

            // Imported points, keyed by name or, for a repeated name, by the point's negative id.
            Dictionary<string, IFieldPoint> points = new Dictionary<string, IFieldPoint>();

            List<IPointReportingColDef> headers = new List<IPointReportingColDef>();
            // Imported points get ids -1, -2, -3 and so on, one per data line, counting down.
            int negativeId = -1;

            char delimeter;

            // A .csv extension in any letter case gives a comma; .dat, .txt and any other
            // extension are split on single spaces.
            if (filePath.EndsWith("csv", true, CultureInfo.InvariantCulture))
            {
                delimeter = ',';
            }
            else
            {
                delimeter = ' ';
            }

            foreach (string line in lines)
            {
                // Blank lines are skipped before lineIndex counts them.
                if (string.IsNullOrWhiteSpace(line.Trim()))
                {
                    continue;
                }

                string[] fields = line.Split(delimeter);

                // The first non-blank line is the header row.
                if (lineIndex == 0)
                {
                    // Each header token is matched exactly, case included, against the built-in
                    // columns' current headers. An unknown token adds null so later tokens keep
                    // their positions; custom column headers are not recognized.
                    foreach (string token in fields)
                    {
                        if(token == ViewModel.SettingsViewModel.NameColumn.Header)
                        {
                            headers.Add(ViewModel.SettingsViewModel.NameColumn);
                        }
                        else if(token == ViewModel.SettingsViewModel.XColumn.Header)
                        {
                            headers.Add(ViewModel.SettingsViewModel.XColumn);
                        }
                        else if(token == ViewModel.SettingsViewModel.YColumn.Header)
                        {
                            headers.Add(ViewModel.SettingsViewModel.YColumn);
                        }
                        else if(token == ViewModel.SettingsViewModel.ZColumn.Header)
                        {
                            headers.Add(ViewModel.SettingsViewModel.ZColumn);
                        }
                        else if(token == ViewModel.SettingsViewModel.TypeColumn.Header)
                        {
                            headers.Add(ViewModel.SettingsViewModel.TypeColumn);
                        }
                        else if(token == ViewModel.SettingsViewModel.StatusColumn.Header)
                        {
                            headers.Add(ViewModel.SettingsViewModel.StatusColumn);
                        }
                        else if(token == ViewModel.SettingsViewModel.NestedColumn.Header)
                        {
                            headers.Add(ViewModel.SettingsViewModel.NestedColumn);
                        }
                        else if(token == ViewModel.SettingsViewModel.HostColumn.Header)
                        {
                            headers.Add(ViewModel.SettingsViewModel.HostColumn);
                        }
                        else if(token == ViewModel.SettingsViewModel.DescriptionColumn.Header)
                        {
                            headers.Add(ViewModel.SettingsViewModel.DescriptionColumn);
                        }
                        else 
                        {
                            headers.Add(null);
                        }
                    }
                }
                else
                {
                    // A data line: fields start at their defaults and are filled by header
                    // position.
                    int tokenIndex = 0;
                    double x = 0;
                    double y = 0;
                    double z = 0;
                    

                    string name = string.Empty;
                    FieldPointType type = FieldPointType.None;
                    FieldPointStatus status = FieldPointStatus.None;
                    string description = string.Empty;

                    bool nested = false;
                    string host = string.Empty;

                    // Example with header Name,X,Y and line P1,10,5: the tokens map to Name, X and
                    // Y, giving name P1, x 10, y 5 and z 0.
                    foreach (string token in fields)
                    {
                        // An empty token still takes up a header position, so two delimiters in a
                        // row leave that column at its default. In a space-delimited file, a
                        // double space shifts the remaining tokens one column right.
                        if (string.IsNullOrEmpty(token) )
                        {
                            tokenIndex++;
                            continue;
                        }

                        // Tokens beyond the header's length end parsing of the line.
                        if (tokenIndex >= headers.Count)
                        {
                            break;
                        }
                        IPointReportingColDef head = headers[tokenIndex];
                        tokenIndex++;

                        // Tokens under unrecognized headers are ignored.
                        if(head == null )
                        {
                            continue;
                        }

                        switch (head.Id)
                        {
                            case "Name":
                                name = token.ToString();
                                break;
                            case "X":
                                // The invariant culture reads a point as the decimal separator
                                // whatever the user's locale.
                                x = double.Parse(token.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture);
                                break;
                            case "Y":
                                y = double.Parse(token.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture);
                                break;
                            case "Z":
                                z = double.Parse(token.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture);
                                break;
                            case "Type":
                                // GetEnum turns the text into a FieldPointType, and
                                // GetValueOrDefault gives the enum's zero value when nothing comes
                                // back; status, by contrast, is matched by description text.
                                type = token.GetEnum<FieldPointType>().GetValueOrDefault();
                                break;
                            case "Nested":
                                // bool.Parse accepts True or False in any letter case and throws
                                // on other text.
                                nested = bool.Parse(token.ToString());
                                break;
                            case "Status":
                                status = EnumExtensions.GetDescriptionMap<FieldPointStatus>()
                                    .Where(a => a.Value == token).FirstOrDefault().Key;
                                break;
                            case "Description":
                                description = token.ToString();
                                break;
                            case "Host":
                                host = token.ToString();
                                break;
                        }
                    }

                    // Imported values are read as the current coordinate system and units, turned
                    // into decimal feet, then taken back into model coordinates like model points.
                    Vector3 vec = new Vector3((float)new Length(x, units).ConvertTo(LengthUnits.DecimalFeet), (float)new Length(y, units).ConvertTo(LengthUnits.DecimalFeet), (float)new Length(z, units).ConvertTo(LengthUnits.DecimalFeet));
                    Vector3 transformed = ViewModel.SettingsViewModel.CoordinateSystem.GetUnTransformedPoint(vec);

                    // Points are keyed by name. A line without a Name field is keyed by an empty
                    // string. A name already used is keyed by the point's negative id instead.
                    points.Add(points.ContainsKey(name) ? negativeId.ToString(CultureInfo.InvariantCulture) : name, new UIFieldPoint(
                                                (double)transformed.X,
                                                (double)transformed.Y,
                                                (double)transformed.Z,
                                                      negativeId,
                                                      description,
                                                      name,
                                                      type,
                                                      host,
                                                      status,
                                                      nested,
                                                      host));
                                                      
                    // Example: lines named P1, P1 and an unnamed line get ids -1, -2 and -3 and
                    // keys P1, -2 and the empty string.
                    negativeId--;
                }

                // Counted only for non-blank lines, so the header is the first non-blank line
                // wherever it sits.
                lineIndex++;
            }

            // PointImportDlg gets both the current points and the imported ones; nothing changes
            // here unless it closes with a true result.
            PointImportDlg dlg = new PointImportDlg(ViewModel, _tablePoints, points);
            dlg.ShowDialog();

            if (dlg.DialogResult.GetValueOrDefault())
            {
                var accepted = dlg.GetAcceptedPoints();
                // The accepted points go through the controller and its result replaces
                // _tablePoints; grid edits not yet applied are not saved first.
                _tablePoints = ViewModel.Controller.GetInstancePoints(accepted);
                updateGrid();
            }

        }

        /// <summary>
        /// Joins the headers of the columns in ColumnOrder, in that order, with delimeter between
        /// them. Ids are looked up among built-in columns first, then custom columns. Example:
        /// order [Name, X, Y] with a comma builds Name,X,Y, and the trailing comma is cut off. At
        /// least one header must be appended, since the final Remove needs a delimiter to cut.
        /// </summary>
        public string GetExportHeaders(string delimeter)
        {
            StringBuilder sb = new StringBuilder();

            foreach (string column in ViewModel.SettingsViewModel.ColumnOrder)
            {
                IPointReportingColDef builtIn = ViewModel.SettingsViewModel.BuiltInColumns.Where(x => x.Id == column).FirstOrDefault();
                if (builtIn == null)
                {
                    // A custom column's header comes from its CustomColumn definition.
                    builtIn = ViewModel.SettingsViewModel.CustomColumns.Where(x => x.Id == column).FirstOrDefault().CustomColumn;
                }

                if (builtIn != null)
                {
                    sb.Append(builtIn.Header);
                    sb.Append(delimeter);
                }
            }

            sb.Remove(sb.Length - delimeter.Length, delimeter.Length);

            return sb.ToString();
        }

        /// <summary>
        /// Rebuilds the DataTable from _tablePoints: each column is recreated, one row is added per
        /// point with coordinates in the current coordinate system, units and precision, and the
        /// shown coordinate text is recorded for saveGrid. Custom columns are then refilled, the
        /// empty-source message set and the row filter applied again.
        /// </summary>
        private void updateGrid()
        {
            //bind the table

            ViewModel.DataTable.Clear();
            // Columns are dropped as well as rows, so custom columns are re-added by
            // UpdateCustomColumns below with fresh values from the controller.
            ViewModel.DataTable.Columns.Clear();
            // The old filter is cleared before columns are recreated; applyFilters at the end sets
            // it again.
            ViewModel.DataView.RowFilter = string.Empty;

            DataTable table = ViewModel.DataTable;
            // ElementId gets the default column type, string; saveGrid and the edit handlers parse
            // or compare its text.
            DataColumn idColumn = table.Columns.Add("ElementId");
            DataColumn nameColumn = table.Columns.Add(ViewModel.SettingsViewModel.NameColumn.Id, typeof(string));
            DataColumn xColumn = table.Columns.Add(ViewModel.SettingsViewModel.XColumn.Id, typeof(string));
            DataColumn yColumn = table.Columns.Add(ViewModel.SettingsViewModel.YColumn.Id, typeof(string));
            DataColumn zColumn = table.Columns.Add(ViewModel.SettingsViewModel.ZColumn.Id, typeof(string));
            DataColumn typeColumn = table.Columns.Add(ViewModel.SettingsViewModel.TypeColumn.Id, typeof(string));
            DataColumn statusColumn = table.Columns.Add(ViewModel.SettingsViewModel.StatusColumn.Id, typeof(string));
            DataColumn descriptionColumn = table.Columns.Add(ViewModel.SettingsViewModel.DescriptionColumn.Id, typeof(string));
            DataColumn hostColumn = table.Columns.Add(ViewModel.SettingsViewModel.HostColumn.Id, typeof(string));
            // Nested is the one bool column among the built-in ones; the others hold text.
            DataColumn nestedColumn = table.Columns.Add(ViewModel.SettingsViewModel.NestedColumn.Id, typeof(bool));

            foreach (var kvp in _tablePoints)
            {
                IFieldPoint point = kvp.Value;
                DataRow row = table.NewRow();

                row[idColumn] = point.ID;
                row[nameColumn] = point.Name;

                // Stored locations are decimal feet in model coordinates; they are moved into the
                // chosen coordinate system through single-precision Vector3.
                Vector3 floatVal = new Vector3((float)point.X.ConvertTo(LengthUnits.DecimalFeet), (float)point.Y.ConvertTo(LengthUnits.DecimalFeet), (float)point.Z.ConvertTo(LengthUnits.DecimalFeet));
                Vector3 transformed = ViewModel.SettingsViewModel.CoordinateSystem.GetTransformedPoint(floatVal);

                // Each transformed feet value carries the display precision; Units then switches
                // it to the chosen units and DisplayValue gives the rounded text.
                Length xLength = new Length((double)transformed.X, LengthUnits.DecimalFeet, false, ViewModel.SettingsViewModel.Precision);
                Length yLength = new Length((double)transformed.Y, LengthUnits.DecimalFeet, false, ViewModel.SettingsViewModel.Precision);
                Length zLength = new Length((double)transformed.Z, LengthUnits.DecimalFeet, false, ViewModel.SettingsViewModel.Precision);

                xLength.Units = ViewModel.SettingsViewModel.Units;
                yLength.Units = ViewModel.SettingsViewModel.Units;
                zLength.Units = ViewModel.SettingsViewModel.Units;

                row[xColumn] = xLength.DisplayValue;
                row[yColumn] = yLength.DisplayValue;
                row[zColumn] = zLength.DisplayValue;
                // Recorded from the same text just written to the cells, so saveGrid's comparison
                // matches an unedited row exactly.
                _shownCoordinates[point.ID] = string.Join("|", row[xColumn], row[yColumn], row[zColumn]);
                

                // Type and status are written as enum descriptions, the text saveGrid matches when
                // reading them back.
                row[typeColumn] = point.PointType.GetDescription();
                // A null description is shown as empty text.
                row[descriptionColumn] = point.Description ?? string.Empty;
                row[statusColumn] = point.Status.GetDescription();

                row[nestedColumn] = point.Nested;
                row[hostColumn] = point.Host;

                table.Rows.Add(row);
            }

            // Custom columns are added after the rows exist so each can be filled row by row.
            UpdateCustomColumns();

            // An empty point set shows a message naming the current source mode in place of an
            // empty grid.
            if (!_tablePoints.Any())
            {
                dataGridMessage.Visibility = Visibility.Visible;
                dataGridMessage.Text = $"No points in {ViewModel.SettingsViewModel.SourceMode.GetDescription()}\n\n Change Point Source in Point Options";
            }
            else
            {
                dataGridMessage.Visibility = Visibility.Hidden;
            }

            // Reapplies the filter cleared at the top against the new rows.
            applyFilters();
        }

        /// <summary>
        /// Rebuilds ColumnOrder after the user drags a column. Each column not Hidden is placed at
        /// its DisplayIndex in an array as long as the column list; OfType&lt;string&gt; then drops
        /// the null slots left by hidden columns while keeping left-to-right order. ElementId is
        /// written too when it is not Hidden.
        /// </summary>
        public void ColumnOrderChanged(object sender, DataGridColumnEventArgs e)
        {
            string[] columnOrder = new string[pointGrid.Columns.Count];

            foreach (DataGridColumn column in pointGrid.Columns)
            {
                if (column.Visibility != Visibility.Hidden)
                {
                    string id = column.GetColumnId();
                    columnOrder[column.DisplayIndex] = id;
                }
            }

            ViewModel.SettingsViewModel.ColumnOrder.Clear();
            ViewModel.SettingsViewModel.ColumnOrder.AddRange(columnOrder.OfType<string>());
        }

        /// <summary>
        /// Mirrors the column picker into the settings: added custom columns are appended to
        /// CustomColumns and to the end of ColumnOrder, removed ones leave CustomColumns, the grid
        /// and ColumnOrder, and updateGrid then builds and fills the columns still selected.
        /// </summary>
        private void CustomColumnsChanged(object sender, SelectionChangedEventArgs e)
        {
            //add new binding columns for puller
            //add column to view
            //remember columns being added

            foreach(var added in e.AddedItems.OfType<FieldPointPropertyVM>())
            {
                // The Contains check keeps a column that is selected again from being added twice.
                if (!ViewModel.SettingsViewModel.CustomColumns.Contains(added))
                {
                    ViewModel.SettingsViewModel.CustomColumns.Add(added);
                    ViewModel.SettingsViewModel.ColumnOrder.Add(added.Id);
                }
            }

            //handle removing column
            foreach (FieldPointPropertyVM removed in e.RemovedItems.OfType<FieldPointPropertyVM>())
            {
                ViewModel.SettingsViewModel.CustomColumns.Remove(removed);
                // The grid column is found by its attached ColumnId value.
                pointGrid.Columns.Remove(pointGrid.Columns.Where(x => x.GetValue(Extensions.ColumnIdProperty).ToString() == removed.Id).FirstOrDefault());
                ViewModel.SettingsViewModel.ColumnOrder.Remove(removed.Id);
            }

            updateGrid();
        }

        /// <summary>
        /// Adds a table column and a grid column for each selected custom column missing from the
        /// table, fills it per row from the controller, then removes grid columns whose ids are no
        /// longer in ColumnOrder. It runs from updateGrid after the rows are added, when the table
        /// has just lost all its custom columns.
        /// </summary>
        private void UpdateCustomColumns()
        {
            //add/remove new columns if needed
            foreach (var enabledColumn in ViewModel.SettingsViewModel.CustomColumns)
            {               
                if (enabledColumn.IsSelected && !ViewModel.DataTable.Columns.Contains(enabledColumn.Id))
                {
                    string name = enabledColumn.Header;
                    ViewModel.DataTable.Columns.Add(enabledColumn.Id, typeof(string));

                    foreach (DataRow row in ViewModel.DataTable.Rows.OfType<DataRow>())
                    {
                        if (ViewModel.DataTable.Columns.OfType<DataColumn>().Any(x => x.ColumnName == enabledColumn.Id))
                        {
                            // Each row's point is found by its ElementId, so every row must have a
                            // point in _tablePoints; updateGrid builds the rows from that
                            // dictionary, so this holds there.
                            IFieldPoint point = _tablePoints[int.Parse(row["ElementId"].ToString())];
                            row[enabledColumn.Id] = ViewModel.Controller.GetPropertyValue(enabledColumn.PropertyKey, point);
                        }
                    }


                    // A grid column is created only when none carries this id, so redraws reuse
                    // the existing grid column and its binding.
                    if (pointGrid.Columns.Where(x => x.GetValue(Extensions.ColumnIdProperty).ToString() == enabledColumn.Id).Count() <= 0)
                    {
                        DataGridTextColumn column = new DataGridTextColumn();
                        column.Header = name;
                        column.IsReadOnly = false;
                        // TwoWay binding on the column id, which is also the DataTable column
                        // name, so edits go straight into the row.
                        column.Binding = new Binding(enabledColumn.Id) { Mode = BindingMode.TwoWay };
                        column.SetValue(Extensions.ColumnIdProperty, enabledColumn.Id);

                        // Position in ColumnOrder plus one, leaving room for ElementId in front.
                        // Example: an id at index 9 in ColumnOrder gets DisplayIndex 10.
                        int index = ViewModel.SettingsViewModel.ColumnOrder.IndexOf(enabledColumn.Id) + 1;
                        column.DisplayIndex = index != -1 ? index : pointGrid.Columns.Count;

                        pointGrid.Columns.Add(column);
                    }                    
                }
            }

            //remove unselected columns
            List<DataGridColumn> toRemove = new List<DataGridColumn>();
            // A grid column, built-in or custom, whose id is not in ColumnOrder is removed, with
            // ElementId kept regardless. Removal happens after the loop so the column collection
            // is not changed while enumerated.
            foreach (DataGridColumn column in pointGrid.Columns)
            {
                string id = column.GetColumnId();
                if (!ViewModel.SettingsViewModel.ColumnOrder.Contains(id) && id != "ElementId")
                {
                    toRemove.Add(column);
                }
            }

            foreach (DataGridColumn column in toRemove)
            {
                pointGrid.Columns.Remove(column);
            }
        }

        /// <summary>
        /// Asks for a prefix and start number in PointRenumberDlg, has the controller rename the
        /// points, then redraws from the reloaded points. Only a false result cancels, and
        /// RenumberNumber must be integer text since int.Parse reads it.
        /// </summary>
        private void btnRename_click(object sender, RoutedEventArgs e)
        {
            PointRenumberDlg dlg = new PointRenumberDlg(ViewModel);
            var result = dlg.ShowDialog();
            if (result == false) return;

            ViewModel.Controller.Rename(ViewModel.SettingsViewModel.RenumberPrefix, int.Parse(ViewModel.SettingsViewModel.RenumberNumber));
            ViewModel.Controller.ReloadFieldPoints();
            _tablePoints = ViewModel.Controller.FieldPoints;
            updateGrid();
        }

        /// <summary>
        /// Puts columns back to defaults after a confirmation: ColumnOrder becomes a copy of the
        /// default order, each custom column is deselected and dropped from the settings, built-in
        /// headers get their default text, and the grid is redrawn and reordered.
        /// </summary>
        private void btnResetColumns_click(object sender, RoutedEventArgs e)
        {
            var result = System.Windows.Forms.MessageBox.Show("Are you sure you want to reset columns to default", "Reset Columns", System.Windows.Forms.MessageBoxButtons.YesNo);

            if (result != SysForms.DialogResult.Yes)
            {
                return;
            }

            // A copy of the default list is stored, so later changes to the order leave the
            // defaults untouched; the view model collection is then built from the settings' list.
            ViewModel.SettingsViewModel.Settings.ColumnOrder = new List<string>(PointReportingSettings.DefaultColumnOrder);
            ViewModel.SettingsViewModel.ColumnOrder = new BradeLia.ViewModels.ViewModelCollection<string>(ViewModel.SettingsViewModel.Settings.ColumnOrder);

            //Remove all custom columns from the grid and the collection
            ObservableCollection<FieldPointPropertyVM> toRemove = new ObservableCollection<FieldPointPropertyVM>();
            foreach (FieldPointPropertyVM vm in ViewModel.SettingsViewModel.CustomColumns)
            {
                toRemove.Add(vm);
            }

            // Each item in AvailableCustomColumns must be a FieldPointPropertyVM, since vm is used
            // without a null check.
            foreach(var item in ViewModel.FormData.AvailableCustomColumns)
            {
                FieldPointPropertyVM vm = item as FieldPointPropertyVM;
                if (vm.IsSelected) toRemove.Add(vm);
            }

            foreach (FieldPointPropertyVM vm in toRemove)
            {
                if(ViewModel.SettingsViewModel.CustomColumns.Contains(vm))
                    ViewModel.SettingsViewModel.CustomColumns.Remove(vm);
                vm.IsSelected = false;
                vm.NotifyPropertyChanged("propertyVM");
            }

            // Each header change is followed by a notification for that column property so bound
            // headers refresh.
            ViewModel.SettingsViewModel.NameColumn.Header = "Name";
            ViewModel.SettingsViewModel.NotifyPropertyChanged(nameof(ViewModel.SettingsViewModel.NameColumn));

            ViewModel.SettingsViewModel.XColumn.Header = "X";
            ViewModel.SettingsViewModel.NotifyPropertyChanged(nameof(ViewModel.SettingsViewModel.XColumn));

            ViewModel.SettingsViewModel.YColumn.Header = "Y";
            ViewModel.SettingsViewModel.NotifyPropertyChanged(nameof(ViewModel.SettingsViewModel.YColumn));

            ViewModel.SettingsViewModel.ZColumn.Header = "Z";
            ViewModel.SettingsViewModel.NotifyPropertyChanged(nameof(ViewModel.SettingsViewModel.ZColumn));

            ViewModel.SettingsViewModel.TypeColumn.Header = "Type";
            ViewModel.SettingsViewModel.NotifyPropertyChanged(nameof(ViewModel.SettingsViewModel.TypeColumn));

            ViewModel.SettingsViewModel.StatusColumn.Header = "Status";
            ViewModel.SettingsViewModel.NotifyPropertyChanged(nameof(ViewModel.SettingsViewModel.StatusColumn));

            ViewModel.SettingsViewModel.NestedColumn.Header = "Nested";
            ViewModel.SettingsViewModel.NotifyPropertyChanged(nameof(ViewModel.SettingsViewModel.NestedColumn));

            ViewModel.SettingsViewModel.HostColumn.Header = "Host";
            ViewModel.SettingsViewModel.NotifyPropertyChanged(nameof(ViewModel.SettingsViewModel.HostColumn));

            ViewModel.SettingsViewModel.DescriptionColumn.Header = "Description";
            ViewModel.SettingsViewModel.NotifyPropertyChanged(nameof(ViewModel.SettingsViewModel.DescriptionColumn));


            // updateGrid drops grid columns no longer in the new order before orderColumns numbers
            // what remains.
            updateGrid();
            orderColumns(pointGrid, ViewModel.SettingsViewModel);
        }

        /// <summary>
        /// Takes the controller's points for the new source and redraws; grid edits not yet applied
        /// are not read back first.
        /// </summary>
        private void sourceModeChanged(object sender, EventArgs e)
        {
            _tablePoints = ViewModel.Controller.FieldPoints;
            updateGrid();
        }


        /// <summary>
        /// Filters the available custom columns by the search box text. The delegate reads
        /// textBox.Text each time it runs, and assigning Filter makes the view evaluate every item
        /// again.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox == null)
                return;

            ViewModel.FormData.AvailableCustomColumns.Filter = delegate (object x)
            {
                return Search(x as FieldPointPropertyVM, textBox.Text);
            };
        }

        /// <summary>
        /// Empty search text matches every column; otherwise the header must contain the text,
        /// ignoring case. Example: searching elev matches a header Top Elevation.
        /// </summary>
        private bool Search(FieldPointPropertyVM fpVM, string searchText)
        {
            if (string.IsNullOrEmpty(searchText))
                return true;

            return fpVM.Header.Contains(searchText, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Saves the grid, redraws it and rebuilds the unique-value lists behind the filter buttons
        /// from the updated points. The filter button whose column header equals columnChanged then
        /// has its selection cleared, since the values chosen there may no longer exist after the
        /// edit.
        /// </summary>
        private void updateFilters(string columnChanged = null)
        {
            //Update filtered collections
            saveGrid();
            updateGrid();
            ViewModel.FormData.UpdateCollections(_tablePoints, ViewModel.SettingsViewModel);
            // These notifications make the filter buttons bound to the X, Y, Z and description
            // lists read them again.
            ViewModel.FormData.NotifyPropertyChanged(nameof(ViewModel.FormData.XUnique));
            ViewModel.FormData.NotifyPropertyChanged(nameof(ViewModel.FormData.YUnique));
            ViewModel.FormData.NotifyPropertyChanged(nameof(ViewModel.FormData.ZUnique));
            ViewModel.FormData.NotifyPropertyChanged(nameof(ViewModel.FormData.DescriptionsUnique));

            //clear values based on column editing
            if (columnChanged == ViewModel.SettingsViewModel.DescriptionColumn.Header)
            {
                descriptionFilterButton.listBox.SelectedItems.Clear();
            }
            if (columnChanged == ViewModel.SettingsViewModel.XColumn.Header)
            {
                xFilterButton.listBox.SelectedItems.Clear();
            }
            if (columnChanged == ViewModel.SettingsViewModel.YColumn.Header)
            {
                yFilterButton.listBox.SelectedItems.Clear();
            }
            if (columnChanged == ViewModel.SettingsViewModel.ZColumn.Header)
            {
                zFilterButton.listBox.SelectedItems.Clear();
            }
            if (columnChanged == ViewModel.SettingsViewModel.TypeColumn.Header)
            {
                typeFilterButton.listBox.SelectedItems.Clear();
            }
            if (columnChanged == ViewModel.SettingsViewModel.StatusColumn.Header)
            {
                statusFilterButton.listBox.SelectedItems.Clear();
            }
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted RowFilter literal; null stays
        /// null. Example: A'1 becomes A''1, giving a condition such as Name = 'A''1'.
        /// </summary>
        private static string escapeFilterValue(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Builds the DataView RowFilter from the per-column value lists: values within one column
        /// are joined with OR inside parentheses, and columns with values are joined with AND.
        /// Example, with column ids X and Type: X values 10.00 and 12.50 plus type Pin give (X =
        /// '10.00' OR X = '12.50') AND (Type = 'Pin'). With no values chosen anywhere the filter is
        /// empty and every row shows.
        /// </summary>
        private void applyFilters()
        {
            // Skipped during an edit so the id filter set in DataGridBeginningEdit stays.
            if(_columnValueEditing == true)
            {
                return;
            }

            StringBuilder filter = new StringBuilder();
            // Set once any column has contributed a group, so the next group is prefixed with AND.
            bool newCondition = false;

            if (ViewModel.Filters.NameFilters.Count > 0)
            {
                filter.Append("(");
                bool orNeeded = false;
                foreach (string value in ViewModel.Filters.NameFilters)
                {
                    if (orNeeded)
                    {
                        filter.Append(" OR ");
                    }
                    // The column is named by its id, which is the DataTable column name.
                    filter.Append($"{ViewModel.SettingsViewModel.NameColumn.Id} = " + "'" + escapeFilterValue(value) + "'");
                    orNeeded = true;
                }

                newCondition = true;
                filter.Append(")");
            }

            if (ViewModel.Filters.XFilters.Count > 0)
            {
                if (newCondition)
                {
                    filter.Append(" AND ");
                }

                bool orNeeded = false;
                filter.Append("(");
                foreach (string value in ViewModel.Filters.XFilters)
                {
                    if (orNeeded)
                    {
                        filter.Append(" OR ");
                    }
                    filter.Append($"{ViewModel.SettingsViewModel.XColumn.Id} = " + "'" + escapeFilterValue(value) + "'");
                    orNeeded = true;
                }

                newCondition = true;
                filter.Append(")");
            }

            if (ViewModel.Filters.YFilters.Count > 0)
            {
                if (newCondition)
                {
                    filter.Append(" AND ");
                }

                bool orNeeded = false;
                filter.Append("(");
                foreach (string value in ViewModel.Filters.YFilters)
                {
                    if (orNeeded)
                    {
                        filter.Append(" OR ");
                    }
                    filter.Append($"{ViewModel.SettingsViewModel.YColumn.Id} = " + "'" + escapeFilterValue(value) + "'");
                    orNeeded = true;
                }

                newCondition = true;
                filter.Append(")");
            }

            if (ViewModel.Filters.ZFilters.Count > 0)
            {
                if (newCondition)
                {
                    filter.Append(" AND ");
                }

                bool orNeeded = false;
                filter.Append("(");
                foreach (string value in ViewModel.Filters.ZFilters)
                {
                    if (orNeeded)
                    {
                        filter.Append(" OR ");
                    }
                    filter.Append($"{ViewModel.SettingsViewModel.ZColumn.Id} = " + "'" + escapeFilterValue(value) + "'");
                    orNeeded = true;
                }

                newCondition = true;
                filter.Append(")");
            }
            if (ViewModel.Filters.TypeFilters.Count > 0)
            {
                if (newCondition)
                {
                    filter.Append(" AND ");
                }

                bool orNeeded = false;
                filter.Append("(");
                foreach (string value in ViewModel.Filters.TypeFilters)
                {
                    if (orNeeded)
                    {
                        filter.Append(" OR ");
                    }
                    filter.Append($"{ViewModel.SettingsViewModel.TypeColumn.Id} = " + "'" + escapeFilterValue(value) + "'");
                    orNeeded = true;
                }

                newCondition = true;
                filter.Append(")");
            }

            if (ViewModel.Filters.StatusFilters.Count > 0)
            {
                if (newCondition)
                {
                    filter.Append(" AND ");
                }

                bool orNeeded = false;
                filter.Append("(");
                foreach (string value in ViewModel.Filters.StatusFilters)
                {
                    if (orNeeded)
                    {
                        filter.Append(" OR ");
                    }
                    filter.Append($"{ViewModel.SettingsViewModel.StatusColumn.Id} = " + "'" + escapeFilterValue(value) + "'");
                    orNeeded = true;
                }

                newCondition = true;
                filter.Append(")");
            }

            if (ViewModel.Filters.DescriptionFilters.Count > 0)
            {
                if (newCondition)
                {
                    filter.Append(" AND ");
                }

                bool orNeeded = false;
                filter.Append("(");
                foreach (string value in ViewModel.Filters.DescriptionFilters)
                {
                    if (orNeeded)
                    {
                        filter.Append(" OR ");
                    }
                    filter.Append($"{ViewModel.SettingsViewModel.DescriptionColumn.Id} = " + "'" + escapeFilterValue(value) + "'");
                    orNeeded = true;
                }

                newCondition = true;
                filter.Append(")");
            }

            if (ViewModel.Filters.HostFilters.Count > 0)
            {
                if (newCondition)
                {
                    filter.Append(" AND ");
                }

                bool orNeeded = false;
                filter.Append("(");
                foreach (string value in ViewModel.Filters.HostFilters)
                {
                    if (orNeeded)
                    {
                        filter.Append(" OR ");
                    }
                    filter.Append($"{ViewModel.SettingsViewModel.HostColumn.Id} = " + "'" + escapeFilterValue(value) + "'");
                    orNeeded = true;
                }

                newCondition = true;
                filter.Append(")");
            }

            // Nested is the last group, so no AND can follow it.
            if (ViewModel.Filters.NestedFilters.Count > 0)
            {
                if (newCondition)
                {
                    filter.Append(" AND ");
                }

                bool orNeeded = false;
                filter.Append("(");
                foreach (string value in ViewModel.Filters.NestedFilters)
                {
                    if (orNeeded)
                    {
                        filter.Append(" OR ");
                    }
                    filter.Append($"{ViewModel.SettingsViewModel.NestedColumn.Id} = " + "'" + escapeFilterValue(value) + "'");
                    orNeeded = true;
                }

                filter.Append(")");
            }

            // Assigning RowFilter makes the DataView, and so the grid, show only matching rows.
            ViewModel.DataView.RowFilter = filter.ToString();
        }

        /// <summary>
        /// Replaces the value list for the column whose filter button changed and reapplies the
        /// filter. The button's FilterProperty is compared with column headers, not ids, so the
        /// button must carry the header text. Ignored during an edit.
        /// </summary>
        private void ColumnFilterSelectionChanged(object sender, FilterSelectionEventArgs e)
        {
            if (_columnValueEditing == true)
            {
                return;
            }

            string column = (sender as PointReportingFilterButton).FilterProperty.ToString();
            if (column == ViewModel.SettingsViewModel.NameColumn.Header)
            {
                ViewModel.Filters.NameFilters = e.SelectedItems.Cast<string>().ToList();
            }
            if (column == ViewModel.SettingsViewModel.XColumn.Header)
            {
                ViewModel.Filters.XFilters = e.SelectedItems.Cast<string>().ToList();
            }
            if (column == ViewModel.SettingsViewModel.YColumn.Header)
            {
                ViewModel.Filters.YFilters = e.SelectedItems.Cast<string>().ToList();
            }
            if (column == ViewModel.SettingsViewModel.ZColumn.Header)
            {
                ViewModel.Filters.ZFilters = e.SelectedItems.Cast<string>().ToList();
            }
            if (column == ViewModel.SettingsViewModel.TypeColumn.Header)
            {
                ViewModel.Filters.TypeFilters = e.SelectedItems.Cast<string>().ToList();
            }
            if (column == ViewModel.SettingsViewModel.StatusColumn.Header)
            {
                ViewModel.Filters.StatusFilters = e.SelectedItems.Cast<string>().ToList();
            }
            if (column == ViewModel.SettingsViewModel.DescriptionColumn.Header)
            {
                ViewModel.Filters.DescriptionFilters = e.SelectedItems.Cast<string>().ToList();
            }
            if (column == ViewModel.SettingsViewModel.HostColumn.Header)
            {
                ViewModel.Filters.HostFilters = e.SelectedItems.Cast<string>().ToList();
            }
            if (column == ViewModel.SettingsViewModel.NestedColumn.Header)
            {
                ViewModel.Filters.NestedFilters = e.SelectedItems.Cast<string>().ToList();
            }
            

            applyFilters();
        }

        /// <summary>
        /// Starts an edit: sets _columnValueEditing, records the selected rows' ids and, when the
        /// edited column has filter values chosen, narrows the view to those rows so they stay
        /// visible while their values change.
        /// </summary>
        private void DataGridBeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            //handle linked selections
            _columnValueEditing = true;

            //get currently selectedItems
            Dictionary<string, object> selectedItems = new Dictionary<string, object>();
            // Builds ElementId = a OR ElementId = b for the selected rows. Example: rows 12 and 40
            // give ElementId = 12 OR ElementId = 40. With no selection the text stays empty, which
            // would show every row.
            StringBuilder columnFilter = new StringBuilder();
            bool orNeeded = false;
            _selected.Clear();
            foreach (var item in pointGrid.SelectedItems)
            {
                //save currently selected items
                string itemId = (item as DataRowView).Row["ElementId"].ToString();
                // selectedItems keeps the row views for reselection below, while _selected keeps
                // the ids as text for CellEditEnding, which runs after the table has been rebuilt.
                selectedItems.Add(itemId, item);

                _selected.Add(itemId);

                if (orNeeded)
                {
                    columnFilter.Append(" OR ");
                }
                columnFilter.Append("ElementId = " + itemId);
                orNeeded = true;
            }

            //get column name to filter based on column
            string columnName = (e.Column.Header as Grid).GetChildOfType<TextBox>().Text;

            // For these columns, when no values are chosen in the column's own filter, the view is
            // left as it is; _columnValueEditing still stays set until the edit ends.
            if (columnName == ViewModel.SettingsViewModel.XColumn.Header && ViewModel.Filters.XFilters.Count == 0)
            {
                return;
            }
            if (columnName == ViewModel.SettingsViewModel.YColumn.Header && ViewModel.Filters.YFilters.Count == 0)
            {
                return;
            }
            if (columnName == ViewModel.SettingsViewModel.ZColumn.Header && ViewModel.Filters.ZFilters.Count == 0)
            {
                return;
            }
            if (columnName == ViewModel.SettingsViewModel.DescriptionColumn.Header && ViewModel.Filters.DescriptionFilters.Count == 0)
            {
                return;
            }
            if (columnName == ViewModel.SettingsViewModel.StatusColumn.Header && ViewModel.Filters.StatusFilters.Count == 0)
            {
                return;
            }
            if (columnName == ViewModel.SettingsViewModel.TypeColumn.Header && ViewModel.Filters.TypeFilters.Count == 0)
            {
                return;
            }

            // Selection is cleared before the filter changes, and the rows are reselected from the
            // saved views afterward.
            pointGrid.SelectedItems.Clear();
            ViewModel.DataView.RowFilter = columnFilter.ToString();

            //Wait until after filtering to reselect items
            foreach(var item in selectedItems)
            {
                pointGrid.SelectedItems.Add(item.Value);
            }
            // Returns keyboard focus to the grid so the edit can continue.
            pointGrid.Focus();
        }

        /// <summary>
        /// Ends an edit started by DataGridBeginningEdit: clears the flag so filtering works again,
        /// saves and redraws through updateFilters, reapplies the column filters and reselects the
        /// previously selected rows by id.
        /// </summary>
        private void CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (_columnValueEditing == false)
            {
                return;
            }
            //get column name to filter based on column
            string columnName = (e.Column.Header as Grid).GetChildOfType<TextBox>().Text;

            // Cleared before updateFilters, whose updateGrid call ends in applyFilters, which
            // returns early while the flag is set.
            _columnValueEditing = false;
            updateFilters(columnName);
            applyFilters();

            pointGrid.SelectedItems.Clear();
            // updateGrid made new rows, so the old row views cannot be reused; rows are matched by
            // ElementId text against _selected.
            foreach (var item in pointGrid.ItemsSource)
            {
                DataRow row = (item as DataRowView).Row;
                if (_selected.Contains(row["ElementId"].ToString()))
                {
                    pointGrid.SelectedItems.Add(item);
                }
            }
        }

        #endregion

        /// <summary>
        /// Closing the window disposes it and its view model.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            Dispose();
        }
    }
}
