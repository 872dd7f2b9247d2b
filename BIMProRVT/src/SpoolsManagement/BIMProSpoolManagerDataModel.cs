/*
 * Adds Revit file actions to the spool manager. These export each selected spool's sheet to PDF,
 * or attach existing PDF or MAJ files to the selected spools, from one picked file or from every
 * matching file in a picked folder. Each action first checks that spools are selected and runs its
 * dialogs on the calling thread. It then passes the document changes to
 * _externalEventHandler.Raise as a lambda. Files are matched to spools by comparing the file name
 * without its extension with SpoolName. Exceptions thrown in the attach methods are logged rather
 * than shown.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix;
using BradeLia.Logging;
using Microsoft.WindowsAPICodePack.Dialogs;
using EvteRex.DataModels.DrawingAndProductivity;
using Spooling;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Windows.Forms;
using System.IO;

using ObroLix.Spools.Views;
using ObroLix.Spools;
using ObroLix.HELPERS;
using TaskDialog = Autodesk.Revit.UI.TaskDialog;

namespace SpoolsManagement
{
    /// <summary>
    /// The document, the selection, the event handler and the settings all live in the base class;
    /// this subclass only forwards the constructor arguments and overrides the export and attach
    /// actions.
    /// </summary>
    class BIMProSpoolManagerDataModel : SpoolManagerDataModel_Revit
    {
        internal BIMProSpoolManagerDataModel(Document document, UIControlledApplication uiControlApplication, ActionableEventHandler actionableEventHandler, SpoolManagerSettings settings, ColumnFilterSettings columnFilterSettings, ExportMAJSettings exportMAJSettings, string settingFolderPath)
                                                                              : base(document, uiControlApplication, actionableEventHandler, settings, columnFilterSettings, exportMAJSettings, settingFolderPath)
        {}

        public override void ExportSelectedSheets()
        {
            if (SelectedSpools.Count() == 0)
            {
                MessageBox.Show("At least one spool must be selected to use this functionality.", "Export PDF");
                return;
            }

            // Returns here with no message of its own when any selected spool is invalid.
            if (AreAnySelectedSpoolsInvalid())
            {
                return;
            }

            // Captured as a list now, together with the selected element ids, before the folder
            // dialog and DeselectAll run. The lambda therefore works on this selection and can
            // restore it at the end through ApplySelection.
            var selectedSpools = SelectedSpools.ToList();

            var selectedElementIds = GetSelectedElementIds();
            // All sheets in the document; GetSpoolViewSheet picks each spool's sheet out of this
            // set.
            var viewSheets = new FilteredElementCollector(Document).OfClass(typeof(ViewSheet)).Cast<ViewSheet>();

            var openFileDialog = new CommonOpenFileDialog
            {
                Title = "Select a folder, where PDFs will be saved",
                IsFolderPicker = true
            };


            if (openFileDialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                // Cleared before the export; the ids saved above are selected again after every
                // spool has been processed.
                DeselectAll();

                _externalEventHandler.Raise(Document, (() =>
                {
                    string folderName = openFileDialog.FileName;
                    // Creates the folder when it is missing and leaves an existing folder as it
                    // is.
                    Directory.CreateDirectory(folderName);

                    foreach (var item in selectedSpools)
                    {
                        var spoolSheet = SpoolHelpers_Revit.GetSpoolViewSheet(item.Assembly, viewSheets);
                        if (spoolSheet == null)
                        {
                            MessageBox.Show("Unable to export a PDF for spool without sheet. Please create a sheet first and try again.", "Export PDF");
                            // This return ends the whole lambda: spools after this one are not
                            // exported, and ApplyFilters and ApplySelection below do not run.
                            return;
                        }


                        string printSetting = item.PrintSetting;

                        // A PrintSetting of "<Default>" gives fresh default options; any other
                        // value is looked up as a named PDF export setting in the document.
                        var options = printSetting == "<Default>" ? new PDFExportOptions() : ExportPDFSettings.FindByName(Document, printSetting).GetOptions();

                        // The export writes FileName plus ".pdf", so sheet "SP-012" exported to
                        // folder D becomes D\SP-012.pdf, which is the path checked below.
                        options.FileName = spoolSheet.Name;

                        var exported = Document.Export(folderName, new List<ElementId>() { spoolSheet.Id }, options);
                        if (exported)
                        {
                            var pdfPath = Path.Combine(folderName, options.FileName + ".pdf");
                            // A true result from Export is not enough by itself: the file must
                            // also exist at the expected path before the spool is marked as having
                            // a PDF.
                            if (File.Exists(pdfPath))
                            {
                                item.PdfPath = pdfPath;
                                item.HasPdf = true;
                                // wrapInEvent is false because this call already runs inside the
                                // lambda passed to Raise.
                                setPdfPathToSpool(item, pdfPath, wrapInEvent: false);
                                UpdateFilters();
                            }
                        }
                    }

                    ApplyFilters();

                    ApplySelection(selectedElementIds);
                }));
            }
        }

        public override void AddPdfForSelectedSpools()
        {
            // With one spool selected, the user picks a single file whose name is checked. With
            // two or more, the user picks a folder and files are matched to spools by name.
            int selectedSpoolsCount = SelectedSpools.Count();

            if (selectedSpoolsCount == 0)
            {
                MessageBox.Show("At least one spool must be selected to use this functionality.", "Add PDF");
                return;
            }

            if (selectedSpoolsCount > 1)
            {
                selectPdfFolder();
            }
            else
            {
                selectPdfFile();
            }
        }

        public override void AddMAJForSelectedSpools()
        {
            int selectedSpoolsCount = SelectedSpools.Count();

            if (selectedSpoolsCount == 0)
            {
                MessageBox.Show("At least one spool must be selected to use this functionality.", "Add MAJ");
                return;
            }

            if (selectedSpoolsCount > 1)
            {
                selectMAJFolder();
            }
            else
            {
                selectMAJFile();
            }
        }

        private void selectPdfFolder()
        {
            List<string> foundPDFPathes;
            try
            {
                CommonOpenFileDialog openFileDialog = new CommonOpenFileDialog();
                openFileDialog.Title = "Select Spools Folder";
                openFileDialog.IsFolderPicker = true;

                if (openFileDialog.ShowDialog() == CommonFileDialogResult.Ok)
                {
                    // Directory.GetFiles with only a pattern searches the folder's top level, not
                    // its subfolders.
                    foundPDFPathes = Directory.GetFiles(openFileDialog.FileName, "*.pdf").ToList();

                    var spoolNames = SelectedSpools.Select(y => y.SpoolName).ToList();

                    // A spool name counts as found when it occurs as a substring of any file's
                    // full path.
                    var notFoundPdfNames = spoolNames.Where(p => foundPDFPathes.All(p2 => !p2.Contains(p))).ToList();
                    if (notFoundPdfNames.Any())
                    {
                        TaskDialog missingMAJs = new TaskDialog("No PDFs Found");
                        missingMAJs.MainInstruction = "The folder selected has no PDFs matching the spool name(s)";
                        missingMAJs.MainContent = String.Join("\n", notFoundPdfNames);
                        missingMAJs.CommonButtons = TaskDialogCommonButtons.Close;
                        missingMAJs.DefaultButton = TaskDialogResult.Close;
                        // The dialog only informs the user; the files that were found are still
                        // attached below.
                        missingMAJs.Show();
                    }

                    _externalEventHandler.Raise(Document, (() =>
                    {
                        foreach (var pdfPath in foundPDFPathes)
                        {
                            var pdfFileName = Path.GetFileNameWithoutExtension(pdfPath);

                            // Matching is by exact, case-sensitive equality of the file name
                            // without extension with SpoolName; PDFs that match no selected spool
                            // are ignored.
                            var selectedSpool = SelectedSpools.FirstOrDefault(s => s.SpoolName == pdfFileName);
                            if (selectedSpool != null && File.Exists(pdfPath))
                            {
                                selectedSpool.HasPdf = true;
                                selectedSpool.PdfPath = pdfPath;
                                // Unwrapped for the same reason as in the export: the loop already
                                // runs inside the Raise lambda.
                                setPdfPathToSpool(selectedSpool, pdfPath, wrapInEvent: false);
                            }
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        private void selectPdfFile()
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog
                {
                    Title = "Select Spool PDF",
                    Filter = "PDF Files|*.pdf",
                    CheckFileExists = true,
                    CheckPathExists = true,
                    Multiselect = false
                };

                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    var majFilePath = openFileDialog.FileName;
                    var majFileName = Path.GetFileNameWithoutExtension(majFilePath);

                    // Only reached with exactly one spool selected, so First returns that spool.
                    var selectedSpool = SelectedSpools.First();

                    // The comparison is exact and case-sensitive, so "SP-01.pdf" is refused for a
                    // spool named "sp-01".
                    if (selectedSpool.SpoolName != majFileName)
                    {
                        MessageBox.Show("Name of spool and PDF file should be equal.", "Incorrect PDF name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    // The dialog's CheckFileExists already required the file; it is checked again
                    // here before any field is set.
                    if (File.Exists(majFilePath))
                    {
                        selectedSpool.HasPdf = true;
                        selectedSpool.PdfPath = majFilePath;
                        // Unlike the folder path, this runs straight from the UI callback, so the
                        // write itself is routed through the external event (wrapInEvent: true).
                        setPdfPathToSpool(selectedSpool, majFilePath, wrapInEvent: true);
                    }
                }
            }

            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        private void selectMAJFolder()
        {
            List<string> foundPathes;
            try
            {
                CommonOpenFileDialog openFileDialog = new CommonOpenFileDialog();
                openFileDialog.Title = "Select MAJ Folder";
                openFileDialog.IsFolderPicker = true;

                if (openFileDialog.ShowDialog() == CommonFileDialogResult.Ok)
                {
                    // Only top-level files with the MAJ extension are listed.
                    foundPathes = Directory.GetFiles(openFileDialog.FileName, "*.MAJ").ToList();

                    var spoolNames = SelectedSpools.Select(y => y.SpoolName).ToList();

                    // Same substring rule as for PDFs: a name is reported missing only when no
                    // file path contains it, and attaching continues afterwards.
                    var notFoundMajNames = spoolNames.Where(p => foundPathes.All(p2 => !p2.Contains(p))).ToList();
                    if (notFoundMajNames.Any())
                    {
                        TaskDialog.Show("No MAJs Found", "The selected folder has no MAJs matching the spool name(s)\n" + String.Join("\n", notFoundMajNames));
                    }

                    _externalEventHandler.Raise(Document, (() =>
                    {
                        foreach (var majPath in foundPathes)
                        {
                            var majFileName = Path.GetFileNameWithoutExtension(majPath);

                            var selectedSpool = SelectedSpools.FirstOrDefault(s => s.SpoolName == majFileName);
                            if (selectedSpool != null && File.Exists(majPath))
                            {
                                // A MAJ attachment sets only the path; there is no has-file flag
                                // here, unlike for PDFs.
                                selectedSpool.MAJPath = majPath;
                                // Called unwrapped because this runs inside the Raise lambda; the
                                // single-file method below wraps the same call in its own Raise.
                                setMAJPathToSpool(selectedSpool, majPath);
                            }
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }

        }

        private void selectMAJFile()
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog
                {
                    Title = "Select Spool MAJ",
                    Filter = "MAJ Files|*.MAJ",
                    CheckFileExists = true,
                    CheckPathExists = true,
                    Multiselect = false
                };

                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    var majFilePath = openFileDialog.FileName;
                    var majFileName = Path.GetFileNameWithoutExtension(majFilePath);

                    var selectedSpool = SelectedSpools.First();

                    if (selectedSpool.SpoolName != majFileName)
                    {
                        MessageBox.Show("Name of spool and MAJ file should be equal.","Incorrect MAJ name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    if (File.Exists(majFilePath))
                    {
                        selectedSpool.MAJPath = majFilePath;

                        // setMAJPathToSpool takes no wrap flag, so the single-file case raises the
                        // event itself.
                        _externalEventHandler.Raise(Document, (() =>
                        {
                            setMAJPathToSpool(selectedSpool, majFilePath);
                        }));
                    }
                }
            }

            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }
    }
}
