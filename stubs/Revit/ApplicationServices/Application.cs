// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.ApplicationServices
{
    /// <summary>
    /// The host application. Its settings keep what the host program sets; its events are raised
    /// by the host program through the Raise... methods, with the application as sender.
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

        /// <summary>The documents open in the host: each one opened or created through the Raise... methods, until it closes.</summary>
        public IList<Document> Documents { get; } = new List<Document>();

        public Autodesk.Revit.Creation.Application Create { get; } = new Autodesk.Revit.Creation.Application();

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

        /// <summary>No shared parameter file is read here: the answer is the one for a file that cannot be read (null).</summary>
        public DefinitionFile OpenSharedParameterFile()
        {
            return null;
        }

        public void RaiseApplicationInitialized() => ApplicationInitialized?.Invoke(this, new ApplicationInitializedEventArgs());

        /// <summary>The document becomes one of this application's open documents, then DocumentOpened is raised.</summary>
        public void RaiseDocumentOpened(Document document)
        {
            open(document);
            DocumentOpened?.Invoke(this, new DocumentOpenedEventArgs(document));
        }

        /// <summary>The document becomes one of this application's open documents, then DocumentCreated is raised.</summary>
        public void RaiseDocumentCreated(Document document)
        {
            open(document);
            DocumentCreated?.Invoke(this, new DocumentCreatedEventArgs(document));
        }

        /// <summary>DocumentClosing is raised, then the document is no longer open.</summary>
        public void RaiseDocumentClosing(Document document)
        {
            DocumentClosing?.Invoke(this, new DocumentClosingEventArgs(document));
            Documents.Remove(document);
        }

        public void RaiseDocumentSaving(Document document) => DocumentSaving?.Invoke(this, new DocumentSavingEventArgs(document));

        public void RaiseDocumentSaved(Document document) => DocumentSaved?.Invoke(this, new DocumentSavedEventArgs(document));

        public void RaiseDocumentSavingAs(Document document) => DocumentSavingAs?.Invoke(this, new DocumentSavingAsEventArgs(document));

        public void RaiseDocumentSavedAs(Document document) => DocumentSavedAs?.Invoke(this, new DocumentSavedAsEventArgs(document));

        public void RaiseDocumentSynchronizedWithCentral(Document document) => DocumentSynchronizedWithCentral?.Invoke(this, new DocumentSynchronizedWithCentralEventArgs(document));

        /// <summary>For the document stand-in to report a committed change.</summary>
        internal void RaiseDocumentChanged(DocumentChangedEventArgs e) => DocumentChanged?.Invoke(this, e);

        /// <summary>For the document stand-in to let handlers process the failures of a commit.</summary>
        internal void RaiseFailuresProcessing(FailuresProcessingEventArgs e) => FailuresProcessing?.Invoke(this, e);

        private void open(Document document)
        {
            document.Application = this;
            if (!Documents.Contains(document))
                Documents.Add(document);
        }
    }

    /// <summary>
    /// The host application as an add-in sees it at start-up: its versions and events are those of
    /// the Application it is made with (raise them there).
    /// </summary>
    public class ControlledApplication
    {
        private readonly Application _application;

        public ControlledApplication(Application application)
        {
            _application = application;
        }

        public string VersionName => _application.VersionName;

        public string VersionNumber => _application.VersionNumber;

        public string VersionBuild => _application.VersionBuild;

        public string SubVersionNumber => _application.SubVersionNumber;

        public event EventHandler<ApplicationInitializedEventArgs> ApplicationInitialized
        {
            add => _application.ApplicationInitialized += value;
            remove => _application.ApplicationInitialized -= value;
        }

        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened
        {
            add => _application.DocumentOpened += value;
            remove => _application.DocumentOpened -= value;
        }

        public event EventHandler<DocumentCreatedEventArgs> DocumentCreated
        {
            add => _application.DocumentCreated += value;
            remove => _application.DocumentCreated -= value;
        }

        public event EventHandler<DocumentChangedEventArgs> DocumentChanged
        {
            add => _application.DocumentChanged += value;
            remove => _application.DocumentChanged -= value;
        }

        public event EventHandler<DocumentClosingEventArgs> DocumentClosing
        {
            add => _application.DocumentClosing += value;
            remove => _application.DocumentClosing -= value;
        }

        public event EventHandler<DocumentSavingEventArgs> DocumentSaving
        {
            add => _application.DocumentSaving += value;
            remove => _application.DocumentSaving -= value;
        }

        public event EventHandler<DocumentSavedEventArgs> DocumentSaved
        {
            add => _application.DocumentSaved += value;
            remove => _application.DocumentSaved -= value;
        }

        public event EventHandler<DocumentSavingAsEventArgs> DocumentSavingAs
        {
            add => _application.DocumentSavingAs += value;
            remove => _application.DocumentSavingAs -= value;
        }

        public event EventHandler<DocumentSavedAsEventArgs> DocumentSavedAs
        {
            add => _application.DocumentSavedAs += value;
            remove => _application.DocumentSavedAs -= value;
        }

        public event EventHandler<DocumentSynchronizedWithCentralEventArgs> DocumentSynchronizedWithCentral
        {
            add => _application.DocumentSynchronizedWithCentral += value;
            remove => _application.DocumentSynchronizedWithCentral -= value;
        }

        public event EventHandler<FailuresProcessingEventArgs> FailuresProcessing
        {
            add => _application.FailuresProcessing += value;
            remove => _application.FailuresProcessing -= value;
        }
    }
}
