/*
 * Imports field points from a delimited text file into a view model list, pairing each row with an
 * existing model point when the names match. ReadData first loads the field point family inside a
 * Revit transaction on the calling thread, then reads the file on a background task. The first
 * line gives the delimiter and the headers. Each later row becomes one imported point, and its
 * cells go either to the main properties (name, version type, X, Y, Z, description, type, status)
 * or to custom properties. Points are added to Points through the Dispatcher one row at a time.
 * IsDataAlreadyLoaded is cleared at the start and set again through the Dispatcher once reading
 * ends.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Threading;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using ObroLix.FieldPoints.PointManager.ViewModels;
using ObroLix.HELPERS.Families;

using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;

namespace FieldPoints.PointManager.Revit
{
    /// <summary>
    /// Represents a view model for point manager import for the Revit implementation.
    /// </summary>
    /// <seealso cref="PointManagerImportViewModel" />
    public class PointManagerImportViewModel_Revit : PointManagerImportViewModel
    {
        /// <summary>
        /// Gives access to the active document for loading the family, and is handed to each
        /// imported point.
        /// </summary>
        private readonly UIApplication _application;

        /// <summary>
        /// Initializes a new instance of the <see cref="PointManagerImportViewModel_Revit"/> class.
        /// </summary>
        /// <param name="application">The application.</param>
        /// <param name="dispatcher">The dispatcher.</param>
        /// <param name="filePath">The file path.</param>
        /// <param name="modelPoints">The model points.</param>
        public PointManagerImportViewModel_Revit(UIApplication application, Dispatcher dispatcher, string filePath,  IEnumerable<FieldPointViewModel> modelPoints, IEnumerable<PointManagerCoordinateSystem> coordinateSystems) 
            : base(dispatcher, filePath, modelPoints, coordinateSystems)
        {
            _application = application;
        }

        /// <summary>
        /// Reads the data from the file.
        /// </summary>
        public override Task ReadData()
        {
            // Strips a parenthesised suffix from a header, so "X (ft)" gives "X" and "Name" stays
            // unchanged; with no end anchor, "A (b) c" also gives "A".
            const string headerPattern = @"^(.*?)\s*\(.*?\)";

            // Cleared before any work, so the view can tell that a load is under way until the
            // flag is set again at the end.
            IsDataAlreadyLoaded = false;
            Family pointFamily = null;
            // The family lookup runs here, before the background task starts, so the worker below
            // only reads the file; the result is captured and shared by every imported point.
            TransactionUtils.WrapInTransaction(_application.ActiveUIDocument.Document, () =>
            {
                pointFamily = FamilyUtils.GetFamily(_application.ActiveUIDocument.Document, "m_FieldPoint.rfa");
            }, "Load Field Point Family");


            // The returned task completes only after the final flag update has run through the
            // Dispatcher.
            return Task.Run(async () =>
            {
                try
                {
                    // FileShare.ReadWrite lets the file be opened even while another program has
                    // it open for writing.
                    using (var fileStream = new System.IO.FileStream(FilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                    using (var reader = new System.IO.StreamReader(fileStream))
                    {
                        // Comma is only the starting value; DefineDelimiter may change it from the
                        // header line, and the same delimiter is then used for every row.
                        char delimiter = ',';
                        // Line counter; only the value zero matters, marking the header line, and
                        // it advances for skipped rows too.
                        int j = 0;
                        string[] csvHeaders = null;
                        string line;
                        while ((line = await reader.ReadLineAsync()) != null)
                        {
                            if (j == 0)
                            {
                                // When the header line does not yield a usable delimiter, reading
                                // stops and no points are imported.
                                if (!DefineDelimiter(line, ref delimiter))
                                    break;

                                 // A plain split with no quote handling, so a delimiter inside a
                                 // cell starts a new field.
                                 csvHeaders = line.Split(delimiter);
                                if (csvHeaders != null && !csvHeaders.Any())
                                    break;
                            }
                            else
                            {
                                string[] points = line.Split(delimiter);
                                if (!points.Any())
                                    break;

                                bool existing = false;
                                // A row is used only when its field count equals the header count;
                                // other rows are skipped without notice, so a row with an extra
                                // delimiter is lost.
                                if (csvHeaders.Length == points.Length)
                                {
                                    // Cell i is paired with header i, so column order in the file
                                    // does not matter except for Name and VersionType.
                                    var importedPoint = new FieldPointImportedViewModel_Revit(_application, pointFamily);
                                    var customProperties = new Dictionary<string, FieldPointCustomPropertyViewModel>();
                                    for (int i = 0; i < csvHeaders.Length; i++)
                                    {
                                        string csvHeader = csvHeaders[i];
                                        string propertyValue = points[i];
                                        string propertyName = csvHeader;

                                        // The stripped name chooses how the cell is handled, but
                                        // the unit text in the suffix is never read.
                                        Match match = Regex.Match(propertyName, headerPattern);
                                        if (match.Success)
                                        {
                                            propertyName = match.Groups[1].Value;
                                        }

                                        // Main property names are compared exactly, ignoring no
                                        // case, so a header of "name" is treated as a custom
                                        // property.
                                        if (_pointMainPropertiesToImport.Any(p => string.Equals(p, propertyName)))
                                        {
                                            if (propertyName == "Name")
                                            {
                                                // The first model point whose name matches exactly
                                                // makes this row an update of that point rather than
                                                // a new one.
                                                var existingModelFieldPoint = _modelPoints.FirstOrDefault(p => string.Equals(p.Name, propertyValue));
                                                if (existingModelFieldPoint != null)
                                                {
                                                    existing = true;
                                                    importedPoint.SetModelData(existingModelFieldPoint);
                                                }
                                                else
                                                {
                                                    importedPoint.Name = propertyValue;
                                                }
                                            }
                                            else if (propertyName == "VersionType")
                                            {
                                                // Because existing is set only by the Name cell, a
                                                // VersionType column placed before Name is applied
                                                // even when the row later matches an existing model
                                                // point.
                                                if (!existing)
                                                {
                                                    // Any text that does not parse to a version type,
                                                    // including an empty cell, falls back to New.
                                                    if (Enum.TryParse(propertyValue, out FieldPointVersionType versionType))
                                                    {
                                                        importedPoint.VersionType = versionType;
                                                    }
                                                    else
                                                    {
                                                        importedPoint.VersionType = FieldPointVersionType.New;
                                                    }
                                                }
                                            }
                                            else if (propertyName == "X")
                                            {
                                                // Parsed with the invariant culture, so "12.5" and
                                                // "1.2E3" are read but "12,5" is not; the number is
                                                // stored as decimal feet whatever unit the header
                                                // names, so 10 under "X (m)" becomes 10 feet.
                                                if (!string.IsNullOrWhiteSpace(propertyValue) 
                                                    && double.TryParse(propertyValue, NumberStyles.Float, CultureInfo.InvariantCulture, out double x))
                                                {
                                                    importedPoint.ImportedX = new Length(x, LengthUnits.DecimalFeet);
                                                }
                                                else
                                                {
                                                    // A blank or unreadable cell becomes a length whose
                                                    // display text is empty, rather than a zero
                                                    // coordinate.
                                                    importedPoint.ImportedX = new Length(LengthUnits.DecimalFeet) {DisplayValue = string.Empty};
                                                }
                                            }
                                            else if (propertyName == "Y")
                                            {
                                                if (!string.IsNullOrWhiteSpace(propertyValue) 
                                                    && double.TryParse(propertyValue, NumberStyles.Float, CultureInfo.InvariantCulture, out double y))
                                                {
                                                    importedPoint.ImportedY = new Length(y, LengthUnits.DecimalFeet);
                                                }
                                                else
                                                {
                                                    importedPoint.ImportedY = new Length(LengthUnits.DecimalFeet) {DisplayValue = string.Empty};
                                                }
                                            }
                                            else if (propertyName == "Z")
                                            {
                                                if (!string.IsNullOrWhiteSpace(propertyValue) &&
                                                    double.TryParse(propertyValue, NumberStyles.Float, CultureInfo.InvariantCulture, out double z))
                                                {
                                                    importedPoint.ImportedZ = new Length(z, LengthUnits.DecimalFeet);
                                                }
                                                else
                                                {
                                                    importedPoint.ImportedZ = new Length(LengthUnits.DecimalFeet) { DisplayValue = string.Empty };
                                                }
                                            }
                                            else if (propertyName == "Description")
                                            {
                                                // The description is taken as is, including an empty
                                                // cell.
                                                importedPoint.ImportedDescription = propertyValue;
                                            }
                                            else if (propertyName == "Type")
                                            {
                                                // A blank or whitespace type is stored as "None".
                                                if (!string.IsNullOrWhiteSpace(propertyValue))
                                                {
                                                    importedPoint.ImportedType = propertyValue;
                                                }
                                                else
                                                {
                                                    importedPoint.ImportedType = "None";
                                                }
                                            }
                                            else if (propertyName == "Status")
                                            {
                                                // An unreadable or empty status falls back to
                                                // FieldPointStatus.None.
                                                if (Enum.TryParse(propertyValue, out FieldPointStatus versionStatus))
                                                {
                                                    importedPoint.ImportedStatus = versionStatus;
                                                }
                                                else
                                                {
                                                    importedPoint.ImportedStatus = FieldPointStatus.None;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Custom cells are keyed by the full original header,
                                            // suffix included, while the stripped name is used for
                                            // display.
                                            importedPoint.ImportedCustomProperties.Add(csvHeader, new FieldPointCustomPropertyViewModel(propertyName, propertyValue));
                                        }
                                    }

                                    // Invoke waits until the UI thread has added the point, so
                                    // points appear one row at a time in file order.
                                    Dispatcher.Invoke(() =>
                                    {
                                        Points.Add(importedPoint);
                                    });
                                }
                            }
                            // Advances for every line read, including skipped rows.
                            j++;
                        }
                    }
                }
                catch (Exception)
                {
                    
                }
                
                // Reached whether reading finished or an exception ended it, since the catch above
                // swallows every exception; points added before a failure stay in Points.
                Dispatcher.Invoke(() =>
                {
                    IsDataAlreadyLoaded = true;
                });
            });
        }
    }
}
