/*
 * Exports fabrication parts to a MAJ fabrication job file. The parts come from
 * Selections.GetSelectedOrActiveViewElements, filtered to FabricationPart. RunMethod may first
 * show a job-info dialog over an ExportMAJDataModel loaded from the ExportMAJSettings XML, then
 * asks for a save path. Once a path is chosen it runs two separate Revit transactions, Fabrication
 * Notes first and spool names second. FabricationPart.SaveAsFabricationJob then writes the file
 * and the target folder is opened. RunExportMAJ_Options decides whether the dialog and the save
 * run, and ISetUtils supplies the HashSet conversion used for the element IDs.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Fabrication;
using Autodesk.Revit.UI;
using ObroLix.DrawingAndProductivity;
using ObroLix;
using ObroLix.DrawingAndProductivity.UI;
using ObroLix.HELPERS;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;
using EvteRex.DataModels.DrawingAndProductivity;
using BradeLia.XMLSettings;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;


namespace BP.Commands.DataTools
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    public class RunExportMAJ : IBIMProCommand
    {
        internal static string ToolTipDes = "Exports selected items to MAJ.";

        internal override bool RequireNetwork
        {
            get
            {
                return true;
            }
        }

        internal override bool RequireLogin
        {
            get
            {
                return true;
            }
        }

        internal override bool RequireJob
        {
            get
            {
                return false;
            }
        }

        internal override bool RequirePackage
        {
            get
            {
                return false;
            }
        }

        internal override string ClassName
        {
            get
            {
                return "RunExportMAJ";
            }
        }

        /// <summary>
        /// A new stacked-button description is built on every read of this property, with ButtonID
        /// reusing the command's Name.
        /// </summary>
        internal override BradeLiaButton Button {
            get
            {

                return new BradeLiaStackedButton()
                {
                    ButtonName = "Export\nto MAJ",
                    ButtonID = Name,
                    GroupName = "Data Tools",
                    Order = 6.1,
                    SmallIcon = EmbeddedResource.ValidateMAJ_16_Variation_1.IntPtr,
                    LargeIcon = EmbeddedResource.ValidateMAJ_32_Variation_1.IntPtr,
                    LargeDarkIcon = EmbeddedResource.ValidateMAJ_32_Dark_Variation_1.IntPtr,
                    SmallDarkIcon = EmbeddedResource.ValidateMAJ_16_Dark_Variation_1.IntPtr,
                    ToolTip = ToolTipDes,
                    VisibilityPredicate = new Func<bool>(() => RibbonBuilder.VisibilityDefault())
                };
            }
        }

        /// <summary>
        /// Set by either constructor. RunMethod reads only DisplayJobInfo and SaveLocally from it.
        /// The notes text, whether to write notes and whether to include dynamic holes all come
        /// from the settings data model instead.
        /// </summary>
        internal RunExportMAJ_Options Options { get; set; }

        private protected override Result RunMethod()
        {
            // The exact-type comparison lets through only FabricationPart itself, never a
            // subclass. Where is deferred, so the filter is applied again each time
            // selectedFabParts is enumerated: by Any, by both transactions and by the save.
            var selectedFabParts = Selections.GetSelectedOrActiveViewElements(ActiveUIDoc)
                                                .Where(x => x.GetType() == typeof(FabricationPart));

            if (selectedFabParts.Any())
            {
                // The model wraps the ExportMAJSettings XML read from SettingsFolderPath. Its
                // WriteToFabricationNotes, FabricationNotes and IncludeDynamicHoles values drive
                // the export steps below.
                var uidm = new ExportMAJDataModel(new SettingsXML<ExportMAJSettings>(SettingsFolderPath).XMLSettings);
                if(Options.DisplayJobInfo)
                {
                    var majDlg = new RunExportMAJDlg(uidm);
                    majDlg.ShowDialog();
                    // DialogResult is compared with true, so both false and an unset result cancel
                    // the export. No transaction has started at this point, so the document is
                    // untouched and Succeeded is still returned.
                    if (majDlg.DialogResult != true)
                    {
                        return Result.Succeeded;
                    }
                }

                // When SaveLocally is false, no transaction runs and no file is written, even
                // after the job-info dialog was confirmed.
                if(Options.SaveLocally)
                {
                    System.Windows.Forms.SaveFileDialog saveFileDialog_MAJ = new System.Windows.Forms.SaveFileDialog();
                    saveFileDialog_MAJ.Filter = "MAJ File|*.MAJ";
                    saveFileDialog_MAJ.Title = "Save an MAJ File";
                    saveFileDialog_MAJ.ShowDialog();

                    // Cancelling the save dialog leaves FileName empty, which ends the command
                    // before any transaction starts.
                    if (string.IsNullOrEmpty(saveFileDialog_MAJ.FileName))
                    {
                        return Result.Succeeded;
                    }

                    if (uidm.WriteToFabricationNotes)
                    {
                        // write job info to Fabrication Notes
                        writeToFabricationNotes(selectedFabParts, uidm.FabricationNotes);
                    }
                    // Runs after the notes transaction and before the save, so the parts already
                    // hold both updates when the job file is written.
                    writeSpoolName(selectedFabParts);
                    saveMAJFile(selectedFabParts, saveFileDialog_MAJ.FileName, uidm.IncludeDynamicHoles);
                    // Opens the folder that holds the saved file through the shell.
                    Process.Start(System.IO.Path.GetDirectoryName(saveFileDialog_MAJ.FileName));
                }
            }
            return Result.Succeeded;

        }

        /// <summary>
        /// Defaults: save locally, show the job-info dialog, write notes and include dynamic holes,
        /// with PushToFabPro off.
        /// </summary>
        public RunExportMAJ() 
        {
            Options = new RunExportMAJ_Options()
            {
                SaveLocally = true,
                DisplayJobInfo = true,
                WriteToFabricationNotes = true,
                PushToFabPro = false,
                IncludeDynamicHoles = true,
            };
        }

        /// <summary>
        /// The given options are stored as is. They must be non-null, because RunMethod reads their
        /// flags as soon as any fabrication part is found.
        /// </summary>
        public RunExportMAJ(RunExportMAJ_Options options)
        {
            Options = options;
        }

        /// <summary>
        /// Writes the same notes text into the "Fabrication Notes" parameter of every part inside
        /// one transaction, so all updates commit together. The cast relies on the caller's
        /// exact-type filter. Parts without that parameter are skipped by the null-conditional Set.
        /// </summary>
        private void writeToFabricationNotes(IEnumerable<Element> fabPartElements, string fabricationNotes)
        {
            using (Autodesk.Revit.DB.Transaction tr = new Autodesk.Revit.DB.Transaction(ActiveUIDoc.Document, "Export MAJ - Updating Fabrication Notes"))
            {
                tr.Start();
                foreach (var fab in fabPartElements)
                {
                    var fabricationNotesParameter = ((FabricationPart)fab).LookupParameter("Fabrication Notes");
                    fabricationNotesParameter?.Set(fabricationNotes);
                }

                tr.Commit();
            }
        }

        /// <summary>
        /// Copies each part's FABRICATION_PART_BUNDLE_CODE string into its SpoolName within one
        /// transaction. A part without that parameter keeps its current spool name.
        /// </summary>
        private void writeSpoolName(IEnumerable<Element> fabPartElements)
        {
            using (var tr = new Autodesk.Revit.DB.Transaction(ActiveUIDoc.Document, "Export MAJ - Updating Spool Name"))
            {
                tr.Start();

                foreach (var fab in fabPartElements.OfType<FabricationPart>())
                {
                    var spoolName = fab.get_Parameter(BuiltInParameter.FABRICATION_PART_BUNDLE_CODE);
                    if (spoolName != null)
                    {
                        fab.SpoolName = spoolName.AsString();
                    }
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// Collects the part IDs into a HashSet through ISetUtils.ToHashSet, which keeps each ID
        /// once. The job is then written to filePath with dynamic holes included or left out
        /// according to includeDynamicHoles.
        /// </summary>
        private void saveMAJFile(IEnumerable<Element> fabPartElements, string filePath, bool includeDynamicHoles)
        {
            var majOptions = new FabricationSaveJobOptions(includeDynamicHoles);
            FabricationPart.SaveAsFabricationJob(Doc,
                                                    fabPartElements.Select(x => x.Id).ToHashSet(),
                                                    filePath,
                                                    majOptions);

        }

    }

    /// <summary>
    /// Holds the switches RunExportMAJ can be built with. WriteToFabricationNotes and
    /// IncludeDynamicHoles start as true through their initializers, and the other switches start
    /// as false unless a constructor sets them.
    /// </summary>
    public class RunExportMAJ_Options
    {
        internal bool SaveLocally { get; set; }

        internal bool DisplayJobInfo { get; set; }

        internal bool PushToFabPro { get; set; }

        internal bool WriteToFabricationNotes { get; set; } = true;

        internal bool IncludeDynamicHoles { get; set; } = true;

    }

    static class ISetUtils
    {
        /// <summary>
        /// Projects source through elementSelector into a new HashSet, so items that project to
        /// equal values are kept once. For example, IDs 5, 7, 5 yield a set of two. A null comparer
        /// makes HashSet use the default equality comparer for TElement. A null source or selector
        /// throws ArgumentNullException before anything is enumerated.
        /// </summary>
        internal static HashSet<TElement> ToHashSet<TSource, TElement>(this IEnumerable<TSource> source, Func<TSource, TElement> elementSelector, IEqualityComparer<TElement> comparer)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            if (elementSelector == null)
                throw new ArgumentNullException(nameof(elementSelector));

            return new HashSet<TElement>(source.Select(elementSelector), comparer);
        }

        internal static HashSet<TSource> ToHashSet<TSource>(this IEnumerable<TSource> source)
        {
            // Uses an identity projection and the default comparer, so equal items collapse to
            // one.
            return ToHashSet(source, item => item, null);
        }
    }
}
