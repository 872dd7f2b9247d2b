/*
 * Reacts to document changes reported through Revit's updater framework. Execute hands the change
 * data to Update, which looks for modified views that have a view template assigned and, if it
 * finds any, notifies both view controllers with the document. Two static flags gate the work:
 * IsSuppressed lets other code switch it off, and IsRunning blocks re-entry while a pass is in
 * progress.
 */
using Autodesk.Revit.DB;
using BradeLia.Logging;
using BradeLia.Revit.Controllers;
using System;
using System.Collections.Generic;

namespace BradeLia.Revit.Updaters
{
    class ViewTemplateChangeUpdater : IUpdater
    {
        #region constructors
        /// <summary>
        /// The updater id pairs the caller's add-in id with a fixed GUID, so every construction
        /// with the same add-in id yields the same updater id.
        /// </summary>
        internal ViewTemplateChangeUpdater(AddInId appId)
        {
            updaterId = new UpdaterId(appId, new Guid("567FB590-775C-47CB-970D-22492BCEC697"));
        }
        #endregion

        #region properties
        internal static bool IsRunning { get; private set; }
        internal static bool IsSuppressed { get; set; }
        #endregion

        #region methods
        public void Execute(UpdaterData data)
        {
            try
            {
                Update(data);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string GetAdditionalInformation()
        {
            return UpdaterName;
        }

        public ChangePriority GetChangePriority()
        {
            return ChangePriority.Views;
        }

        public UpdaterId GetUpdaterId()
        {
            return updaterId;
        }

        public string GetUpdaterName()
        {
            return UpdaterName;
        }

        private void Update(UpdaterData data)
        {
            if (IsRunning || IsSuppressed)
            {
                return;
            }

            Document doc = data.GetDocument();
            if (doc == null)
            {
                return;
            }

            // The flag is set only after the document check, and the finally block clears it even
            // when an exception escapes, so one failure does not leave later passes blocked.
            IsRunning = true;

            try
            {
                ICollection<Autodesk.Revit.DB.ElementId> modified = data.GetModifiedElementIds();
                List<Autodesk.Revit.DB.ElementId> views = new List<ElementId>();

                // Only views with a template assigned are kept. A modified wall plus one templated
                // plan gives one entry, and the controllers are notified once per pass, not once
                // per view.
                foreach (var e in modified)
                {
                    Autodesk.Revit.DB.View view = doc.GetElement(e) as Autodesk.Revit.DB.View;
                    if (view != null && view.ViewTemplateId != ElementId.InvalidElementId)
                    {
                        views.Add(view.Id);
                    }
                }

                if (views.Count > 0)
                {
                    ViewsController.NotifyViewTemplateApplied(doc);
                    ViewController.NotifyViewTemplateApplied(doc);
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                IsRunning = false;
            }
        }
        #endregion

        #region fields
        private const string UpdaterName = "DALRONO BRADELIA View Template Change";
        private readonly UpdaterId updaterId;
        #endregion
    }
}
