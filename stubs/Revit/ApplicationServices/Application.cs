// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.ApplicationServices
{
    /// <summary>
    /// The host application as a document sees it. Its settings keep what the host program sets;
    /// its events are raised by the host program through the Raise... methods.
    /// </summary>
    public class Application
    {
        public string VersionName { get; set; }

        public string VersionNumber { get; set; }

        public string VersionBuild { get; set; }

        public string SubVersionNumber { get; set; }

        public string Username { get; set; }

        public double AngleTolerance { get; set; }

        public double ShortCurveTolerance { get; set; }

        public AddInId ActiveAddInId { get; set; }

        public string AllUsersAddinsLocation { get; set; }

        public string CurrentUserAddinsLocation { get; set; }

        public string CurrentUsersAddinsDataFolderPath { get; set; }

        public string RecordingJournalFilename { get; set; }

        public string SharedParametersFilename { get; set; }

        /// <summary>The documents open in the host.</summary>
        public IList<Document> Documents { get; } = new List<Document>();

        public Autodesk.Revit.Creation.Application Create { get; } = new Autodesk.Revit.Creation.Application();

        public event EventHandler<DocumentChangedEventArgs> DocumentChanged;

        public event EventHandler<FailuresProcessingEventArgs> FailuresProcessing;

        /// <summary>No shared parameter file is read here: the answer is the one for a file that cannot be read (null).</summary>
        public DefinitionFile OpenSharedParameterFile()
        {
            return null;
        }

        public void RaiseDocumentChanged(DocumentChangedEventArgs e) => DocumentChanged?.Invoke(this, e);

        public void RaiseFailuresProcessing(FailuresProcessingEventArgs e) => FailuresProcessing?.Invoke(this, e);
    }

    /// <summary>
    /// The host application as an add-in sees it at start-up. Its events are raised by the host
    /// program through the Raise... methods, with the Application as sender.
    /// </summary>
    public class ControlledApplication
    {
        public ControlledApplication(Application application)
        {
            Application = application;
        }

        internal Application Application { get; }

        public string VersionName => Application.VersionName;

        public string VersionNumber => Application.VersionNumber;

        public string VersionBuild => Application.VersionBuild;

        public string SubVersionNumber => Application.SubVersionNumber;

        public event EventHandler<ApplicationInitializedEventArgs> ApplicationInitialized;

        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened;

        public event EventHandler<DocumentCreatedEventArgs> DocumentCreated;

        public event EventHandler<DocumentChangedEventArgs> DocumentChanged;

        public event EventHandler<DocumentClosingEventArgs> DocumentClosing;

        public event EventHandler<DocumentSavingEventArgs> DocumentSaving;

        public event EventHandler<DocumentSavedEventArgs> DocumentSaved;

        public event EventHandler<DocumentSavingAsEventArgs> DocumentSavingAs;

        public event EventHandler<DocumentSavedAsEventArgs> DocumentSavedAs;

        public event EventHandler<DocumentSynchronizedWithCentralEventArgs> DocumentSynchronizedWithCentral;

        public event EventHandler<FailuresProcessingEventArgs> FailuresProcessing;

        public void RaiseApplicationInitialized(ApplicationInitializedEventArgs e) => ApplicationInitialized?.Invoke(Application, e);

        public void RaiseDocumentOpened(DocumentOpenedEventArgs e) => DocumentOpened?.Invoke(Application, e);

        public void RaiseDocumentCreated(DocumentCreatedEventArgs e) => DocumentCreated?.Invoke(Application, e);

        public void RaiseDocumentChanged(DocumentChangedEventArgs e) => DocumentChanged?.Invoke(Application, e);

        public void RaiseDocumentClosing(DocumentClosingEventArgs e) => DocumentClosing?.Invoke(Application, e);

        public void RaiseDocumentSaving(DocumentSavingEventArgs e) => DocumentSaving?.Invoke(Application, e);

        public void RaiseDocumentSaved(DocumentSavedEventArgs e) => DocumentSaved?.Invoke(Application, e);

        public void RaiseDocumentSavingAs(DocumentSavingAsEventArgs e) => DocumentSavingAs?.Invoke(Application, e);

        public void RaiseDocumentSavedAs(DocumentSavedAsEventArgs e) => DocumentSavedAs?.Invoke(Application, e);

        public void RaiseDocumentSynchronizedWithCentral(DocumentSynchronizedWithCentralEventArgs e) => DocumentSynchronizedWithCentral?.Invoke(Application, e);

        public void RaiseFailuresProcessing(FailuresProcessingEventArgs e) => FailuresProcessing?.Invoke(Application, e);
    }
}
