/*
 * Revit external event handler that applies the health-check pane's fix actions to the selected
 * hanger DirectShapes and reports the outcome of each action. Execute reads the actions and
 * selected hangers from the shared view model. For each action it runs a CorruptionManager on the
 * hangers that have that action's issue and records the outcome in a dictionary keyed by action.
 * All work runs inside one transaction group, after which a message box summarizes the results and
 * the health checker is refreshed. While work runs, the static isActive flag is set and the view
 * model is disabled; the normal path and the failure lambda both restore them.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DirectShapeControl.Compatibility;
using DirectShapeControl.CorruptionManagement;
using DirectShapeControl.DirectDockablePane.Logs;
using DirectShapeControl.Extensions;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Static;
using DirectShapeControl.UI.ViewModel.HealthCheck;
using DirectShapeControl.Utils;
using BradeLia.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace DirectShapeControl.DirectDockablePane.Events
{
	public class ApplyActionToFixCorruptionEvent : IExternalEventHandler
	{
		/// <summary>
		/// Static, so it is shared by every instance of the handler and read through IsActive.
		/// </summary>
		private static bool isActive;

		public static bool IsActive => isActive;

		public void Execute(UIApplication app)
		{
			var document = app?.ActiveUIDocument?.Document;
			if (document is null)
				return;
			// Collects one entry per action, and GetResultMessage formats it after the group
			// closes.
			var results = new Dictionary<CorruptedHangerAction, FixHangersInfo>();
			using (TransactionGroup trGr = new TransactionGroup(document, Constants.Transactions.FIX_HANGERS))
			{
				trGr.Start();
				ExceptionsExtensions.RunSafe(() =>
																	{
																		isActive = true;
																		HangerHealthCheckDockablePaneUtils.HangerHealthCheckViewModel.IsEnabled = false;
																		var actions = HangerHealthCheckDockablePaneUtils
																								 .HangerHealthCheckViewModel
																								 .Actions
																								 .Select(a => a.DataModel)
																								 .ToList();

																		var selectedHangers = HangerHealthCheckDockablePaneUtils
																													.HangerHealthCheckViewModel
																													.SelectedHangers
																													.ToList();
																		// Every action starts as canceled, so an action
																		// whose entry is never replaced is reported as
																		// "canceled.".
																		actions.ForEach(action => results.Add(action, new FixHangersInfo { IsCanceled = true }));
																		foreach (var action in actions)
																		{
																			ExceptionsExtensions.RunUnsafe(() =>
																																		 {
																																			 // Keeps only the selected hangers whose issues
																																			 // include this action's issue and whose element
																																			 // still resolves to a DirectShape.
																																			 var wrongHangers = selectedHangers.Where(h => h.DataModel.Issues.Contains(action.Issue))
																																																				 .Select(h => document.GetElement(new ElementId(h.ElementId)) as DirectShape)
																																																				 .Where(ds => ds != null)
																																																				 .ToList();
																																			 // The lambda passed after the message records this
																																			 // action as failed, so the loop continues with the
																																			 // next action.
																																			 var result = new CorruptionManager(action.Issue).FixHangers(document, wrongHangers.ToList());
																																			 UpdateResults(results, action, result);
																																		 },
																			                             "Apply fix actions: " + (action?.Action ?? "Unknown") + " action was failed.",
																			                             () => UpdateResults(results, action, new FixHangersInfo { IsFailed = true }));
																		}

																		// Hangers whose only issue is OutOfDate are handled
																		// separately from the per-action loop.
																		var outdatedHangers = selectedHangers.Where(h => h.DataModel.Issues.Count() == 1 && h.DataModel.Issues.Contains(HangerIssue.OutOfDate))
																		                                     .Select(h => document.GetElement(new ElementId(h.ElementId)) as DirectShape)
																		                                     .Where(ds => ds != null)
																		                                     .ToList();

																		// Of those, the hangers whose stored version already
																		// equals the current version are processed with the
																		// Valid issue.
																		var overwrittenHangers = outdatedHangers.Where(ds => ds != null &&
																		                                                     HangerParametersUtils.GetHangerProperties(ds).Version == CompatibilityManager.CurrentVersion).ToList();
																		if (overwrittenHangers.Count > 0)
																			new CorruptionManager(HangerIssue.Valid).FixHangers(document, overwrittenHangers);
																		isActive = false;
																		HangerHealthCheckDockablePaneUtils.HangerHealthCheckViewModel.IsEnabled = true;
																	},
																	"Apply fix actions: health checker was failed.",
																	() =>
																	{
																		isActive = false;
																		HangerHealthCheckDockablePaneUtils.HangerHealthCheckViewModel.IsEnabled = true;
																	});
				// Assimilate merges the transactions committed inside the group into a single undo
				// entry.
				trGr.Assimilate();
			}
			MessageBox.Show(GetResultMessage(results), Constants.UI.INFO_TITLE, MessageBoxButton.OK, MessageBoxImage.Information);
			HangerHealthCheckDockablePaneUtils.UpdateHealthChecker();
		}

		public string GetName() => "Apply actions to fix BRADELIA hanger's curruption External Event.";

		private static string GetResultMessage(Dictionary<CorruptedHangerAction, FixHangersInfo> results)
		{
			if (results.Count == 0)
				return Constants.UI.FIX_HANGERS_COMPLETED;

			// Example: an action with Success 3 and Error 1 adds the line " - <Action>: 3 success,
			// 1 errors.".
			var result = Constants.UI.FIX_HANGERS_COMPLETED_RESULTS;
			foreach (var res in results)
			{
				result += $"\n - {res.Key.Action}: ";
				// IsFailed is checked before IsCanceled, so a failed entry is reported as failed.
				result += res.Value.IsFailed ? "failed."
				: res.Value.IsCanceled ? "canceled."
				: $"{res.Value.Success} success, {res.Value.Error} errors.";
			}

			return result;
		}

		private static void UpdateResults(Dictionary<CorruptedHangerAction, FixHangersInfo> results, CorruptedHangerAction action, FixHangersInfo result)
		{
			if (results is null)
			{
				Log.Instance.Warn("Apply fix actions: failed to update results - results is null.");
				return;
			}
			if (action is null)
			{
				Log.Instance.Warn("Apply fix actions: failed to update results - action is null.");
				return;
			}
			if (result is null)
			{
				Log.Instance.Warn("Apply fix actions: failed to update results - result is null.");
				return;
			}
			// Replaces the pre-filled canceled entry, or adds a new entry when the action was not
			// pre-filled.
			if (results.ContainsKey(action))
				results[action] = result;
			else
				results.Add(action, result);
		}
	}
}
