using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using FieldPoints.Revit.FieldPointsControl.Updaters;
using System;
using System.Linq;

namespace FieldPoints.Revit.FieldPointsControl
{
	/// <summary>
	/// Main class to serve as Revit Controlled Application level entry for Status Control
	/// </summary>
	public static class FieldPointsController
	{
		/// <summary>
		/// Set in Initialize and dereferenced unconditionally in Dispose, so Dispose must only run
		/// after Initialize.
		/// </summary>
		private static ControlledApplication _controlledApp;
		private static InstalledPointsUpdater _installedPointsUpdater = null;

		/// <summary>
		/// Shared by the failure definition and the FailuresProcessing filter; changing one without
		/// the other stops the warning being recognised and deleted.
		/// </summary>
		private static readonly Guid _failureDefinitionGuid = new Guid("14D0B669-18A3-498D-ADBA-548400A337F7");
		private static FailureDefinition _failureDefinition = null;
		private static FailureMessage _failureMessage = null;

		/// <summary>
		/// Called when BIMPro Addin is loaded in Revit
		/// </summary>
		/// <param name="uiControlApp"></param>
		internal static void Initialize(UIControlledApplication uiControlApp)
		{
			//Initialise Failure Definition that will be used to process the failure message if changes are not allowed for a given element.
			FailureDefinitionId failureDefinitionId = new FailureDefinitionId(_failureDefinitionGuid);
			// Created as a Warning, because the FailuresProcessing handler only deletes messages
			// of Warning severity with this guid.
			_failureDefinition = FailureDefinition.CreateFailureDefinition(failureDefinitionId, FailureSeverity.Warning,
				$"Selected elements have installed field points and couldn't be modified.");
			_failureDefinition.AddResolutionType(FailureResolutionType.SkipElements, $"Skip Elements", typeof(DeleteElements));
			_failureDefinition.SetDefaultResolutionType(FailureResolutionType.SkipElements);

			// A single message instance is handed to the updater and posted for every rejected
			// change.
			_failureMessage = new FailureMessage(failureDefinitionId);

			// Get controlled application from the UIControlledApplication
			_controlledApp = uiControlApp.ControlledApplication;

			//Event Handler for processing the failure
			_controlledApp.FailuresProcessing += controlledApp_FailuresProcessing;

			//Initialise InstalledPointsUpdater after Revit has initialised so that we can get the correct addinId from the application.
			_controlledApp.ApplicationInitialized += controlledApp_ApplicationInitialized;

			//Update UpdaterRegistry after Rvt Project has been initialised, so that triggers can be added accordingly
			_controlledApp.DocumentCreated += controlledApp_DocumentInitialized;
			_controlledApp.DocumentOpened += controlledApp_DocumentInitialized;
			_controlledApp.DocumentClosing += controlledApp_DocumentClosing;
		}

		/// <summary>
		/// Releases the failure objects, unregisters the updater and detaches the event handlers.
		/// </summary>
		internal static void Dispose()
		{
			// Failure objects are released before the updater is unregistered, although the
			// updater still holds a reference to the message.
			_failureMessage?.Dispose();
			_failureDefinition?.Dispose();

			//Unregister the updater
			if (_installedPointsUpdater != null && UpdaterRegistry.IsUpdaterRegistered(_installedPointsUpdater.GetUpdaterId()))
			{
				UpdaterRegistry.UnregisterUpdater(_installedPointsUpdater.GetUpdaterId());
			}

			_controlledApp.FailuresProcessing -= controlledApp_FailuresProcessing;
			_controlledApp.ApplicationInitialized -= controlledApp_ApplicationInitialized;
			_controlledApp.DocumentCreated -= controlledApp_DocumentInitialized;
			_controlledApp.DocumentOpened -= controlledApp_DocumentInitialized;
			_controlledApp.DocumentClosing -= controlledApp_DocumentClosing;
		}

		/// <summary>
		/// Failure processing event to check and suppress warning messages.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private static void controlledApp_FailuresProcessing(object sender, FailuresProcessingEventArgs e)
		{
			FailuresAccessor failuresAccessor = e.GetFailuresAccessor();
			if (failuresAccessor == null)
			{
				return;
			}

			// ToList takes a snapshot, so deleting warnings inside the loop does not change the
			// sequence being enumerated.
			foreach (FailureMessageAccessor failure in failuresAccessor.GetFailureMessages().ToList())
			{
				FailureSeverity failureSeverity = failure.GetSeverity();
				FailureDefinitionId failureDefinitionId = failure.GetFailureDefinitionId();
				// Only this add-in's warning is removed; every other failure is left to normal
				// processing.
				if (failureSeverity == FailureSeverity.Warning && failureDefinitionId != null && failureDefinitionId.Guid == _failureDefinitionGuid)
				{
					failuresAccessor.DeleteWarning(failure);
					// Continue is set only when at least one matching warning was deleted;
					// otherwise the result is left untouched.
					e.SetProcessingResult(FailureProcessingResult.Continue);
				}
			}
		}

		/// <summary>
		/// Event handler that creates and registers the installed points updater once Revit has initialised.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private static void controlledApp_ApplicationInitialized(object sender, ApplicationInitializedEventArgs e)
		{
			// The add-in id is only read from the running Application, so the updater cannot be
			// built earlier than this event.
			if (sender is Autodesk.Revit.ApplicationServices.Application app)
			{
				_installedPointsUpdater = new InstalledPointsUpdater(_failureMessage, app.ActiveAddInId);

				//Register only once and use with all documents (projects and families.) 
				if (!UpdaterRegistry.IsUpdaterRegistered(_installedPointsUpdater.GetUpdaterId()))
				{
					// The second argument marks the updater as optional, which lets documents open
					// without the add-in being present.
					UpdaterRegistry.RegisterUpdater(_installedPointsUpdater, true);
				}
			}
		}

		/// <summary>
		/// Event Handler for processing Document triggers for Project Documents after they are initialized
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private static void controlledApp_DocumentInitialized(object sender, RevitAPIPostDocEventArgs e)
		{
			// Documents opened before ApplicationInitialized ran get no trigger, because the
			// updater is still null then.
			if (e.Document.IsFamilyDocument || _installedPointsUpdater == null)
			{
				return;
			}

			//Register the change types against the element.
			UpdaterRegistry.AddTrigger(_installedPointsUpdater.GetUpdaterId(),
				new ElementIsElementTypeFilter(true),
				Element.GetChangeTypeGeometry());
		}

		/// <summary>
		/// Event Handler for removing Project Document triggers for Project Documents before they are closed in Revit.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private static void controlledApp_DocumentClosing(object sender, DocumentClosingEventArgs e)
		{
			// Mirrors the check in the initialise handler, so triggers are removed only for
			// documents that could have had them added.
			if (e.Document.IsFamilyDocument || _installedPointsUpdater == null)
			{
				return;
			}

			//When a document is closed, we have to also remove the triggers associated with it.
			UpdaterRegistry.RemoveDocumentTriggers(_installedPointsUpdater.GetUpdaterId(),e.Document);
		}
	}
}
