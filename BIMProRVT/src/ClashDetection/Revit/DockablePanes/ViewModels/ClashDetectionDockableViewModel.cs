/*
 * Extends the shared clash detection view model with Revit document tracking. Each opened or
 * created project document gets one per-document clash model, stored in DocumentClashModels under
 * the document's hash code and made active. View activation events raise IsDocumentChanging while
 * the user moves between documents and swap the active model once the move completes. Closing
 * disposes and drops a document's model, saving and save-as persist its clash tests when
 * authenticated, and disabling the feature cancels any clash test still loading. One external
 * event handler is created here and shared by every document model.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using ClashDetection.UI.ViewModels;
using ObroLix.HELPERS;
using BradeLia.Revit.Application;

namespace ClashDetection.Revit.DockablePanes.ViewModels
{
  public class ClashDetectionDockableViewModel : ClashDetectionViewModel
  {
    private readonly UIControlledApplication uiControlApp;
    private readonly ActionableEventHandler clashDetectionExEventHandler;

    public ClashDetectionDockableViewModel(UIControlledApplication uiControlApplication)
    {
      uiControlApp = uiControlApplication;

      uiControlApp.ViewActivating += UiControlApp_ViewActivating;
      uiControlApp.ViewActivated += UiControlApp_ViewActivated;

      uiControlApp.ControlledApplication.DocumentOpened += ControlledApplication_DocumentOpened;
      uiControlApp.ControlledApplication.DocumentCreated += ControlledApplication_DocumentOpened;
      uiControlApp.ControlledApplication.DocumentClosing += ControlledApplication_DocumentClosing;
      uiControlApp.ControlledApplication.DocumentSaving += ControlledApplication_DocumentSaving;
      uiControlApp.ControlledApplication.DocumentSavingAs += ControlledApplication_DocumentSavingAs;

      clashDetectionExEventHandler = ExternalEventUtils.CreateExternalEventHandler();
    }

    internal void SetIsFeatureEnabled(bool isEnabled)
    {
      // Enabling only sets the flag; disabling also cancels every test still loading data in all
      // tracked documents, skipping null models and null tests.
      IsFeatureEnabled = isEnabled;
      if (!isEnabled && DocumentClashModels.Any())
      {
        foreach (KeyValuePair<int, ClashDetectionDocumentViewModel> documentViewModel in DocumentClashModels)
        {
          ClashDetectionDocumentViewModel clashDocumentViewModel = documentViewModel.Value;
          if (clashDocumentViewModel is null || !clashDocumentViewModel.ClashTests.Any()) continue;

          foreach (ClashTestViewModel clashTestViewModel in clashDocumentViewModel.ClashTests)
          {
            if (clashTestViewModel is null || !clashTestViewModel.IsDataLoading) continue;
            clashTestViewModel.CancelClashTest();
          }
        }
      }
    }

    private void UiControlApp_ViewActivating(object sender, ViewActivatingEventArgs e)
    {
      Document currentDocument = e.CurrentActiveView?.Document;
      Document newDocument = e.NewActiveView?.Document;
      if (currentDocument is not null && newDocument is not null)
      {
        // Documents are compared by hash code, the same key DocumentClashModels uses; switching
        // views inside one document leaves the flag unchanged.
        int currentDocHashCode = currentDocument.GetHashCode();
        int newDocHashCode = newDocument.GetHashCode();
        if (currentDocHashCode != newDocHashCode)
        {
          IsDocumentChanging = true;
        }
      }
    }

    private void UiControlApp_ViewActivated(object sender, ViewActivatedEventArgs e)
    {
      Document previousDocument = e.PreviousActiveView?.Document;
      Document newDocument = e.CurrentActiveView?.Document;
      if (previousDocument is not null && newDocument is not null)
      {
        int previousDocHashCode = previousDocument.GetHashCode();
        int newDocHashCode = newDocument.GetHashCode();
        if (previousDocHashCode != newDocHashCode)
        {
          // A document with no tracked model, such as a family document, keeps the previous active
          // model, while the flag is still cleared.
          if (DocumentClashModels.TryGetValue(newDocHashCode, out ClashDetectionDocumentViewModel documentClashModel))
            ActiveDocumentClashModel = documentClashModel;

          IsDocumentChanging = false;
        }
      }
    }

    private void ControlledApplication_DocumentOpened(object sender, RevitAPIPostDocEventArgs e)
    {
      Document document = e.Document;
      if (document is not null)
      {
        if (document.IsFamilyDocument) return;

        int documentHashCode = document.GetHashCode();

        // A document whose hash code is already tracked reuses its model instead of calling Add
        // with a duplicate key, which Dictionary.Add would reject with an exception.
        if (!DocumentClashModels.TryGetValue(documentHashCode, out ClashDetectionDocumentViewModel documentClashModel))
        {
          documentClashModel = new ClashDetectionDocumentViewModel_Revit(document, uiControlApp, clashDetectionExEventHandler);
          DocumentClashModels.Add(documentHashCode, documentClashModel);
        }

        ActiveDocumentClashModel = documentClashModel;
      }
    }

    private void ControlledApplication_DocumentClosing(object sender, DocumentClosingEventArgs e)
    {
      Document document = e.Document;
      if (document is not null)
      {
        int documentHashCode = document.GetHashCode();
        // The model is disposed and then removed, so a later document with the same hash code
        // starts with a new model; untracked documents are ignored.
        if (DocumentClashModels.TryGetValue(documentHashCode, out ClashDetectionDocumentViewModel documentClashModel))
        {
          documentClashModel.Dispose();
          DocumentClashModels.Remove(documentHashCode);
        }
      }
    }

    private void ControlledApplication_DocumentSaving(object sender, DocumentSavingEventArgs e)
    {
      Document document = e.Document;
      // IsValidObject keeps a document the API no longer treats as valid from reaching the storage
      // update.
      if (document is not null && document.IsValidObject)
        OnDocumentSaving(document);
    }

    private void ControlledApplication_DocumentSavingAs(object sender, DocumentSavingAsEventArgs e)
    {
      Document document = e.Document;
      if (document is not null && document.IsValidObject)
        OnDocumentSaving(document);
    }

    private void OnDocumentSaving(Document document)
    {
      // Without authentication nothing is written to the document.
      if (!RevitRunTime.IsAuthenticated) return;

      int documentHashCode = document.GetHashCode();
      // Only Revit-backed document models can write their clash tests into the document, so other
      // model types are passed over.
      if (DocumentClashModels.TryGetValue(documentHashCode, out ClashDetectionDocumentViewModel documentClashModel) &&
          documentClashModel is ClashDetectionDocumentViewModel_Revit clashDocumentViewModel_Revit)
      {
        clashDocumentViewModel_Revit?.UpdateClashTestsStorage();
      }
    }
  }
}
