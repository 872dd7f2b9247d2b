/*
 * Renumbers hangers from a ribbon command: RunMethod rebuilds the settings object and a data model
 * over the active document, and the dialog and the renumber step share that model. The dialog is
 * shown only when the model has hanger sets. Confirming saves the settings and then renumbers
 * inside one transaction. A Revit cancellation maps to Cancelled, and any other exception is
 * logged and maps to Failed.
 */
using System;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using ObroLix.DrawingAndProductivity.DataModel;
using ObroLix.DrawingAndProductivity.UI;
using BradeLia.Logging;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;
using BradeLia.XMLSettings;
using static System.Net.Mime.MediaTypeNames;
using System.Windows.Controls;
using BRADELIA.WPF.Dialogs;
using CydeVio.Dialogs.ViewModels.Message;
using System.Windows;

namespace BP.Commands.DrawingAndProductivity
{
    /// <summary>
    /// Ribbon command that renumbers hangers through a dialog, saves its settings, then applies the
    /// numbers in one transaction.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunReNumber : IBIMProCommand
    {
        internal static string ToolTipDes = "Renumber hangers and associated points and attachments.";
        /// <summary>
        /// Both fields are reassigned on every run, so nothing carries over between invocations
        /// except what the saved settings hold.
        /// </summary>
        private SettingsXML<ReNumberSettings> _xmlSettings;
        private ReNumberDataModel_Revit _dataModel;

        internal override bool RequireNetwork { get; } = false;

        internal override bool RequireJob { get; } = false;

        internal override bool RequirePackage { get; } = false;

        internal override BradeLiaButton Button => new BradeLiaSplitButton
        {
            ButtonName = "ITM Renumber\nHangers",
            ButtonID = Name,
            SplitName = "ITM Hangers",
            GroupName = "ITM Hangers",
            Order = 1.7,
            SmallIcon = EmbeddedResource.ItemNumber_16.IntPtr,
            LargeIcon = EmbeddedResource.ItemNumber_32.IntPtr,
            LargeDarkIcon = EmbeddedResource.ItemNumber_32_Dark.IntPtr,
            SmallDarkIcon = EmbeddedResource.ItemNumber_16_Dark.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault()
        };

        private protected override Result RunMethod()
        {
            try
            {
                _xmlSettings = new SettingsXML<ReNumberSettings>(SettingsFolderPath);
                _dataModel = new ReNumberDataModel_Revit(_xmlSettings, ActiveUIDoc);
                // The dialog is built before the hanger-set check, so it is created even on runs
                // where it is never shown.
                RunReNumberDlg dlg = new RunReNumberDlg(_dataModel);

                // With no hanger sets found, the dialog is never shown and the command returns
                // Succeeded.
                if (_dataModel.HangerSets.Any())
                {
                    dlg.ShowDialog();
                    // A null DialogResult, such as from closing the window without choosing,
                    // counts as cancel here.
                    if (!dlg.DialogResult.GetValueOrDefault())
                    {
                        return Result.Succeeded; // Exit the method if the user cancels the dialog
                    }
                    // Settings are saved once the user confirms, before renumbering, so they
                    // persist even if renumbering throws.
                    _xmlSettings.SerializeToXML();

                    // If RenumberElements throws, Commit is skipped and disposing the started
                    // transaction undoes its changes; the outer catch then logs and returns
                    // Failed.
                    using (Transaction t = new Transaction(Doc, "Re-Number"))
                    {
                        t.Start();
                        _dataModel.RenumberElements();
                        t.Commit();
                    }
                }

            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                // A Revit cancellation anywhere in the run, even inside the transaction, returns
                // Cancelled instead of Failed and is not logged.
                return Result.Cancelled;
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                return Result.Failed;
            }
            return Result.Succeeded;
        }
    }
}
