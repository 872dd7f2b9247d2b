/*
 * Shows a dialog where the user picks a job, then writes that job's id, number and name into the
 * document's extensible storage and empties the package, delivery, customer, location and due-date
 * settings. Project information can also be overwritten with the job's number and name. GetResult
 * is the only entry point. The whole run sits in one transaction group, which is assimilated into
 * a single undo step. Cancelling the dialog returns Cancelled and changes nothing; an exception
 * while writing is logged, the inner transaction is rolled back, and the method still returns
 * Succeeded.
 */
#region Using
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using ObroLix.HELPERS.Extensions;
using BradeLia.Logging;
using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using ObroLix.ProjectManagement.UI;
using PriraFen.Controllers_2_5;
using System.IO;
using System.Windows.Forms;
using DataGridColumn = System.Windows.Controls.DataGridColumn;
using ObroLix.HELPERS.Application;
using Revit_Core.Application;
using Revit_Core.Commands;
#endregion

namespace Revit_Core.Application
{
    class JobManager : IGetsRevitResult
    {
        public Result GetResult()
        {
            return getJob();
        }

        private Document Doc { get; }
        private IEnumerable<Autodesk.Revit.DB.Element> Elements { get; }


        public JobManager(Document doc, IEnumerable<Autodesk.Revit.DB.Element> elements)
        {
            Doc = doc;
            this.Elements = elements;
        }




        private Result getJob()
        {
            bool bim360 = false;
            // Returning from inside this block, as on cancel, disposes the group without
            // Assimilate, so Revit rolls it back.
            using (TransactionGroup tg = new TransactionGroup(Doc, "Setting Current Job"))
            {
                tg.Start();

                // The BIM 360 check and the job currently stored on the document only seed the
                // dialog.
                var bim360Check = Doc.IsBIM360Model();
                RunJobsDlg runjobs = new RunJobsDlg(Doc.GetAssignedJob(),bim360Check);
                runjobs.ShowDialog();
                if (runjobs.DialogResult != true)
                {
                    return Result.Cancelled;
                }

                Job job = runjobs.SelectedJob;
                bool overrideProjectInfo = runjobs.OverrideProjectInfo;
                // This value from the dialog is overwritten with false before anything is stored,
                // so the user's choice never reaches the model.
                bim360 = runjobs.AssociateWithBim360;

                using (var trans = new Transaction(Doc, "Setting Current Job"))
                {
                    trans.Start();
                    try
                    {
                        string jobName = job.JobName;
                        string jobNum = job.JobNumber;
                        // The package and delivery fields are reset on every run, so choosing a
                        // new job clears any package that was set under the previous one.
                        Dictionary<BimProExtensibleStorageManager.Settings, object> jobsDict = new Dictionary<BimProExtensibleStorageManager.Settings, object>
                        {
                            {BimProExtensibleStorageManager.Settings.JobID, job.Id.ToString()},
                            {BimProExtensibleStorageManager.Settings.JobNumber, jobNum},
                            {BimProExtensibleStorageManager.Settings.JobName, jobName },
                            {BimProExtensibleStorageManager.Settings.PackageName, string.Empty},
                            {BimProExtensibleStorageManager.Settings.PackageID, 0},
                            {BimProExtensibleStorageManager.Settings.DeliveryInstructions, string.Empty},
                            {BimProExtensibleStorageManager.Settings.Customer, string.Empty},
                            {BimProExtensibleStorageManager.Settings.Location, string.Empty},
                            {BimProExtensibleStorageManager.Settings.DueDate, string.Empty},

                        };

                        bim360 = false; //We don't want to change the status of the bim360 field on the model. This field is entirely handled on the project management page. 
                        jobsDict.Add(BimProExtensibleStorageManager.Settings.AssociatedWithBim360, bim360);
                        // All settings are written in one call, inside the open transaction.
                        BimProExtensibleStorageManager.Instance.SetValues(jobsDict);

                        if (overrideProjectInfo)
                        {
                            ProjectInfo info = Doc.ProjectInformation;
                            info.Number = jobNum;
                            info.Name = jobName;
                            // An existing building name is kept; only a blank one is filled from
                            // the file name, e.g. a PathName ending in Tower.rvt gives "Tower".
                            if (string.IsNullOrWhiteSpace(info.BuildingName))
                                info.BuildingName = Path.GetFileNameWithoutExtension(Doc.PathName);
                        }

                        trans.Commit();
                    }
                    catch (Exception e)
                    {
                        // Rolling back discards only this transaction, and execution still goes on
                        // to assimilate the empty group.
                        trans.RollBack();
                        Log.Instance.Error(e);
                    }
                }
                tg.Assimilate();
            }
            // Reached after both a commit and a caught error, but not on cancel, because that path
            // returns earlier.
            TransactionHistory.Instance.TrackAddedOrModifiedIds = true;
            return Result.Succeeded;
        }

    }
}
