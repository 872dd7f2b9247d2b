/*
 * Keeps one spool data model per open Revit project document, keyed by the document's hash code,
 * and points ActiveDocumentSpoolModel at the model for the document being viewed. The constructor
 * subscribes to view-activation events and to document open, create and close events. Opening or
 * creating a project document builds, initializes and stores a model. Switching views between
 * documents swaps the active model, and closing a document disposes and drops its model.
 * IsDocumentChanging is raised in ViewActivating and cleared in ViewActivated when the document
 * differs, and the internal methods apply refresh settings across every stored model only while
 * the feature is enabled.
 */
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using ObroLix.HELPERS.Application;
using ObroLix.Spools.Views;
using BradeLia;
using BradeLia.Revit.Application;
using BradeLia.Revit.Utilities;
using BradeLia.ViewModels;
using BradeLia.XMLSettings;
using EvteRex.DataModels.DrawingAndProductivity;
using Spooling;
using System;
using System.Collections.Generic;
using System.Linq;
using static ObroLix.HELPERS.ExternalEventUtils;

namespace ObroLix.Spools
{
    public class SpoolManagerDockableViewModel : IViewModel
    {
        private readonly UIControlledApplication uiControlApp;
        /// <summary>
        /// Created once in the constructor and passed to every data model built in the
        /// document-opened handler, so all documents share this one handler.
        /// </summary>
        private readonly HELPERS.ActionableEventHandler spoolManagerExEventHandler;

        /// <summary>
        /// Keys are Document.GetHashCode() values. Family documents are never added, and an entry
        /// is removed when its document closes.
        /// </summary>
        public Dictionary<int, SpoolManagerDataModel_Revit> DocumentSpoolModels { get; private set; }

        public SpoolManagerDataModel_Revit ActiveDocumentSpoolModel
        {
            get => Get<SpoolManagerDataModel_Revit>();
            set => SetNotify(value);
        }

        /// <summary>
        /// True only between a ViewActivating and the matching ViewActivated when the previous and
        /// new views belong to different documents.
        /// </summary>
        public bool IsDocumentChanging
        {
            get => Get<bool>();
            set => SetNotify(value);
        }

        public bool IsFeatureEnabled
        {
            get => Get<bool>();
            set => SetNotify(value);
        }

        #region Initialization Methods

        public SpoolManagerDockableViewModel(UIControlledApplication uiControlApplication)
        {
            DocumentSpoolModels = new Dictionary<int, SpoolManagerDataModel_Revit>();

            uiControlApp = uiControlApplication;
            uiControlApp.ViewActivating += UiControlApp_ViewActivating;
            uiControlApp.ViewActivated += UiControlApp_ViewActivated;
            uiControlApp.ControlledApplication.DocumentOpened += ControlledApplication_DocumentOpened;
            // Created documents go through the same handler as opened ones, so a new project also
            // gets a spool model.
            uiControlApp.ControlledApplication.DocumentCreated += ControlledApplication_DocumentOpened;
            uiControlApp.ControlledApplication.DocumentClosing += ControlledApplication_DocumentClosing;

            spoolManagerExEventHandler = CreateExternalEventHandler();
        }

        #endregion

        #region Public Methods

        internal void SetIsFeatureEnabled(bool isEnabled)
        {
            IsFeatureEnabled = isEnabled;
        }

        internal void RefreshSpoolsData()
        {
            // Does nothing when the feature is disabled or no document has a model yet.
            if (IsFeatureEnabled && DocumentSpoolModels.Any())
            {
                foreach (var documentSpoolModel in DocumentSpoolModels)
                {
                    var spoolManagerDataModel_Revit = documentSpoolModel.Value;
                    if (spoolManagerDataModel_Revit != null)
                    {
                        // Reloads the data and then forces auto-refresh on, whatever the model's
                        // earlier auto-refresh setting was.
                        spoolManagerDataModel_Revit.InitializeData();
                        spoolManagerDataModel_Revit.SetAutoRefreshSpools(true);
                    }

                }
            }
        }

        internal void SetAutoRefreshSpools(bool autoRefresh)
        {
            if (IsFeatureEnabled && DocumentSpoolModels.Any())
            {
                foreach (var documentSpoolModel in DocumentSpoolModels)
                {
                    var spoolManagerDataModel_Revit = documentSpoolModel.Value;
                    if (spoolManagerDataModel_Revit != null)
                    {
                        spoolManagerDataModel_Revit.SetAutoRefreshSpools(autoRefresh);
                    }
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Manage the different methods to initialize spool manager
        /// </summary>
        private void UiControlApp_ViewActivating(object sender, ViewActivatingEventArgs e)
        {
            var currentDoc = e.CurrentActiveView?.Document;
            var newActiveDoc = e.NewActiveView?.Document; 
                        
            // When either view has no document, for example when no view was active before, the
            // flag is left as it is.
            if (currentDoc != null && newActiveDoc != null)
            {
                // Get the hash code of current document
                var currentDocIndex = currentDoc.GetHashCode();

                // Get the hash code of the new active document
                var newDocIndex = newActiveDoc.GetHashCode();

                // Switching between two views of the same document leaves the flag false.
                if (currentDocIndex != newDocIndex)
                {
                    IsDocumentChanging = true;
                }
            }

        }

        /// <summary>
        /// Manage the different methods to initialize spool manager
        /// </summary>
        private void UiControlApp_ViewActivated(object sender, ViewActivatedEventArgs e)
        {
            var currentDoc = e.PreviousActiveView?.Document;
            var newActiveDoc = e.CurrentActiveView?.Document;

            if (currentDoc != null && newActiveDoc != null)
            {
                // Get the hash code of current document
                var currentDocIndex = currentDoc.GetHashCode();

                // Get the hash code of the new active document
                var newDocIndex = newActiveDoc.GetHashCode();

                if (currentDocIndex != newDocIndex)
                {
                    //check if document has been loaded
                    if (DocumentSpoolModels.TryGetValue(newDocIndex, out SpoolManagerDataModel_Revit dataModel))
                    {
                        ActiveDocumentSpoolModel = dataModel;
                    }

                    // Cleared even when no model was found, so the flag never stays set after a
                    // cross-document switch completes.
                    IsDocumentChanging = false;
                }
            }
        }

        /// <summary>
        /// Manage the different methods to initialize spool manager
        /// </summary>
        private void ControlledApplication_DocumentOpened(object sender, RevitAPIPostDocEventArgs e)
        {
            Autodesk.Revit.DB.Document activeDocument = e.Document;

            if (activeDocument != null)
            {
                // Ignore family documents
                if (activeDocument.IsFamilyDocument)
                {
                    return;
                }

                var docIndex = activeDocument.GetHashCode();

                //check if document has been loaded
                if (!DocumentSpoolModels.TryGetValue(docIndex, out SpoolManagerDataModel_Revit dataModel))
                {
                    // InitializeBIMPro
                    TransactionUtils.WrapInTransaction(activeDocument, () =>
                    {
                        // The storage schema is prepared inside its own transaction before the
                        // model is built. The compatibility flag and message it returns are not
                        // used here.
                        BimProExtensibleStorageManager.Instance.Initialize(activeDocument, out bool isCompatibilityMode, out string message);
                    }, "Initialize BIMPro Schema");

                    // Get common settings
                    var settingslocation = RevitRunTime.SettingsFileLocation;
                    // All three settings objects read from the same settings file location, which
                    // is also passed to the model.
                    var settings = new SettingsXML<SpoolManagerSettings>(settingslocation);
                    var columnFilterSettings = new SettingsXML<ColumnFilterSettings>(settingslocation);
                    var exportMAJSettings = new SettingsXML<ExportMAJSettings>(settingslocation);

                    dataModel = new SpoolsManagement.BIMProSpoolManagerDataModel(activeDocument, uiControlApp, spoolManagerExEventHandler, settings, columnFilterSettings, exportMAJSettings, settingslocation);

                    // Called before the model is stored, so the data may already be loaded when it
                    // becomes active below.
                    InitializeSpoolModel(dataModel);

                    DocumentSpoolModels.Add(docIndex, dataModel);
                }

                // Runs for both new and existing models, so the opened document's model always
                // becomes the active one.
                ActiveDocumentSpoolModel = dataModel;
            }
        }

        /// <summary>
        /// Manage the different methods to initialize spool manager
        /// </summary>
        private void ControlledApplication_DocumentClosing(object sender, DocumentClosingEventArgs e)
        {
            Autodesk.Revit.DB.Document activeDocument = e.Document;

            if (activeDocument != null)
            {
                // Ignore family documents
                if (activeDocument.IsFamilyDocument)
                {
                    return;
                }

                var docIndex = activeDocument.GetHashCode();

                //check if document has been loaded
                if (DocumentSpoolModels.TryGetValue(docIndex, out SpoolManagerDataModel_Revit dataModel))
                {
                    // The model is disposed before its entry is removed. ActiveDocumentSpoolModel
                    // is not cleared here and can still refer to the disposed model until another
                    // document becomes active.
                    dataModel?.Dispose();
                    DocumentSpoolModels.Remove(docIndex);
                }
            }
        }

        /// <summary>
        /// Initilizes the spool data when spooling is visibale or when spooling is activated
        /// </summary>
        private void InitializeSpoolModel(SpoolManagerDataModel_Revit dataModel)
        {
            // Identifies the dockable pane whose visibility decides whether data is loaded at open
            // time.
            var id = new DockablePaneId(new Guid("CA726A52-CFAA-4466-AB3E-0E67C67898DD"));

            // If the pane is not registered or does not exist, the model is still stored but its
            // data is not initialized here.
            if (!DockablePane.PaneIsRegistered(id) || !DockablePane.PaneExists(id))
            {
                return;
            }

            var dockablePane = RevitRunTime.UiApp?.GetDockablePane(id);

            // Data is loaded eagerly only when the pane is visible. Otherwise the model stays
            // uninitialized until something calls InitializeData, such as RefreshSpoolsData while
            // the feature is enabled.
            if (dockablePane != null && dockablePane.IsShown())
            {
                dataModel.InitializeData();
            }
        }

        #endregion
    }
}
