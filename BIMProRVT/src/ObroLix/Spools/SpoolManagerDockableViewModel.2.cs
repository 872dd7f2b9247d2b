/*
 * Keeps one spool manager data model per open Revit project document and tracks which one belongs
 * to the active view. Revit application events drive it. Opening or creating a non-family document
 * builds a model, after setting up the storage schema and loading three XML settings files, and
 * makes it active. A view switch between documents raises IsDocumentChanging and then swaps
 * ActiveDocumentSpoolModel, and closing a document disposes its model and drops it. Models are
 * keyed by the document's hash code and share one external event handler, while RefreshSpoolsData
 * and SetAutoRefreshSpools reach every stored model only while IsFeatureEnabled is true.
 */
using System.Collections.Generic;
using Autodesk.Revit.UI;
using ObroLix.LoginZ;
using BradeLia.ViewModels;
using Autodesk.Revit.DB;
using BradeLia.Revit.Utilities;
using BradeLia.Util.SystemHelpers;
using ObroLix.Spools.Views;
using ObroLix.HELPERS;
using SpoolsManagement;
using EvteRex.DataModels.DrawingAndProductivity;
using Spooling;
using System.Linq;

namespace ObroLix.Spools
{
    public class SpoolManagerDockableViewModel: IViewModel
    {
        private readonly UIControlledApplication uiControlApp;
        /// <summary>
        /// Created once in the constructor and handed to every model built in the opened handler,
        /// so all documents share the same external event handler.
        /// </summary>
        private readonly ActionableEventHandler spoolManagerExEventHandler;

        public Dictionary<int, SpoolManagerDataModel_Revit> DocumentSpoolModels { get; private set; } //Dictionary<Document.GetHashCode(), SpoolManagerDataModel_Revit>
        public SpoolManagerDataModel_Revit ActiveDocumentSpoolModel
        {
            get { return Get<SpoolManagerDataModel_Revit>(); }	
            set { SetNotify(value); }
        }

        /// <summary>
        /// Set to true by the activating handler when a view switch crosses documents, and back to
        /// false by the activated handler once the new document's model is chosen; a switch within
        /// one document leaves it unchanged.
        /// </summary>
        public bool IsDocumentChanging
        {
            get { return Get<bool>(); }
            set { SetNotify(value); }
        }

        public bool IsFeatureEnabled
        {
            get { return Get<bool>(); }
            set { SetNotify(value); }
        }

        public SpoolManagerDockableViewModel(UIControlledApplication uiControlApplication)
        {
            // The dictionary is created before the events are subscribed because the handlers read
            // and write it.
            DocumentSpoolModels = new Dictionary<int, SpoolManagerDataModel_Revit>();
            this.uiControlApp = uiControlApplication;
            //Attach events here
            this.uiControlApp.ViewActivating += UiControlApp_ViewActivating;
            this.uiControlApp.ViewActivated += UiControlApp_ViewActivated;
            this.uiControlApp.ControlledApplication.DocumentOpened += ControlledApplication_DocumentOpened;
            // Document creation reuses the opened handler, so new documents get a model the same
            // way opened ones do.
            this.uiControlApp.ControlledApplication.DocumentCreated += ControlledApplication_DocumentOpened;
            this.uiControlApp.ControlledApplication.DocumentClosing += ControlledApplication_DocumentClosing;

            spoolManagerExEventHandler = ExternalEventUtils.CreateExternalEventHandler();
        }

        internal void SetIsFeatureEnabled(bool isEnabled)
        {
            IsFeatureEnabled = isEnabled;
        }

        internal void RefreshSpoolsData()
        {
            // Does nothing when the feature is off or no document has a model yet.
            if (IsFeatureEnabled && DocumentSpoolModels.Any())
            {
                foreach (KeyValuePair<int, SpoolManagerDataModel_Revit> docData in DocumentSpoolModels)
                {
                    var model = docData.Value;
                    if (model != null)
                    {
                        // Each model is reinitialized first and only then has auto refresh
                        // switched on, whatever its earlier setting.
                        model.InitializeData();
                        model.SetAutoRefreshSpools(true);
                    }
                }
            }
        }

        internal void SetAutoRefreshSpools(bool autoRefresh)
        {
            // Same guard as RefreshSpoolsData, but only the auto refresh flag is passed on and no
            // data is reloaded.
            if (IsFeatureEnabled && DocumentSpoolModels.Any())
            {
                foreach (KeyValuePair<int, SpoolManagerDataModel_Revit> docData in DocumentSpoolModels)
                {
                    var model = docData.Value;
                    if (model != null)
                    {
                        model.SetAutoRefreshSpools(autoRefresh);
                    }
                }
            }
        }

        #region Events
        private void UiControlApp_ViewActivating(object sender, Autodesk.Revit.UI.Events.ViewActivatingEventArgs e)
        {
            Document prevActiveDoc = e.CurrentActiveView?.Document;
            Document activeDoc = e.NewActiveView?.Document;
            // When either view is null, for example when there was no current view before, the
            // flag is left as it was.
            if (prevActiveDoc != null && activeDoc != null)
            {
                var previousActiveGuid = prevActiveDoc.GetHashCode();
                var currentActiveGuid = activeDoc.GetHashCode();
                if (previousActiveGuid != currentActiveGuid)
                {
                    IsDocumentChanging = true;
                }
            }
        }
        private void UiControlApp_ViewActivated(object sender, Autodesk.Revit.UI.Events.ViewActivatedEventArgs e)
        {
            Document prevActiveDoc = e.PreviousActiveView?.Document;
            Document activeDoc = e.CurrentActiveView?.Document;
            if (prevActiveDoc != null && activeDoc != null)
            {
                var previousActiveGuid = prevActiveDoc.GetHashCode();
                var currentActiveGuid = activeDoc.GetHashCode();
                if (previousActiveGuid != currentActiveGuid)
                {
                    SpoolManagerDataModel_Revit model;
                    // A document without a stored model, such as a family document, keeps the
                    // previous model active, but the flag below is still cleared.
                    if (DocumentSpoolModels.TryGetValue(currentActiveGuid, out model))
                    {
                        ActiveDocumentSpoolModel = model;
                    }
                    IsDocumentChanging = false;
                }
            }
        }

        private void ControlledApplication_DocumentOpened(object sender, Autodesk.Revit.DB.Events.RevitAPIPostDocEventArgs e)
        {
            Document activeDocument = e.Document;
            if (activeDocument != null )
            {
                // Family documents get no model and do not change the active model.
                if (activeDocument.IsFamilyDocument) return;
                var docHash = activeDocument.GetHashCode();
                SpoolManagerDataModel_Revit model_revit;
                // A document already keyed by this hash keeps its existing model, and only the
                // active model is reassigned.
                if (!DocumentSpoolModels.TryGetValue(docHash, out model_revit))
                {
                    //Initialize Schema 
                    TransactionUtils.WrapInTransaction(activeDocument, () => {
                        // The storage schema is set up in its own transaction before the model is
                        // built for this document.
                        ObroLix.HELPERS.Application.BimProExtensibleStorageManager.Instance.Initialize(activeDocument, out bool isCancelled, out string failureMessage);
                    },Title: "Initialize BIMPro Schema");

                    // All three settings objects read from the same settings location, and that
                    // location is also passed to the model.
                    var programDataPath = BradeLia.Revit.Application.RevitRunTime.SettingsFileLocation;
                    //Get settings
                    var settings = new BradeLia.XMLSettings.SettingsXML<SpoolManagerSettings>(programDataPath);
                    var columnFilterSettings = new BradeLia.XMLSettings.SettingsXML<ColumnFilterSettings>(programDataPath);

                    var exportMajSettings = new BradeLia.XMLSettings.SettingsXML<ExportMAJSettings>(programDataPath);
                    //Create models and update this verywhere with autorefresh 
                    model_revit = new BIMProSpoolManagerDataModel(activeDocument, uiControlApp, spoolManagerExEventHandler, settings, columnFilterSettings, exportMajSettings, programDataPath);
                    DocumentSpoolModels.Add(docHash,model_revit);
                }

                //set active model
                ActiveDocumentSpoolModel = model_revit;
            }
        }

        private void ControlledApplication_DocumentClosing(object sender, Autodesk.Revit.DB.Events.DocumentClosingEventArgs e)
        {
            Document activatedDocument = e.Document;
            if (activatedDocument != null)
            {
                if (activatedDocument.IsFamilyDocument) return;
                var hashValue = activatedDocument.GetHashCode();

                SpoolManagerDataModel_Revit docModel;
                // Only models added by the opened handler are found here, so closing an unknown
                // document does nothing.
                if(DocumentSpoolModels.TryGetValue(hashValue, out docModel))
                {
                    if (docModel != null)
                    {
                        docModel.Dispose(); // remove events
                    }
                    // Removing the entry stops a later document with the same hash from picking up
                    // this disposed model in the opened handler; ActiveDocumentSpoolModel is not
                    // changed here.
                    DocumentSpoolModels.Remove(hashValue);
                }
            }
        }
        #endregion
    }
}
