/*
 * A Revit dynamic updater whose Execute passes each change set's added, deleted and modified ids
 * to four updater actions in a fixed order, running only for a BIMPro user and, for the field
 * point action, only while its static switch is on. A static IsRunning flag wraps the work so a
 * nested call returns early, and IsDisabled lets outside code skip it. onDocumentChanged
 * separately keeps the per-document ElementCache in step with model changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

using Dimensions_Revit;

using ObroLix.HELPERS.Creation;

using BradeLia.Fab;
using BradeLia.Fab.Authentication;
using BradeLia.Logging;

using BradeLia.Revit.Extensions;

using ViewFrames_Revit;


namespace ObroLix.HELPERS.Updaters
{
 internal class BIMProUpdater : IUpdater
 {
  /// <summary>
  /// These are static, so every instance shares them; each constructor call replaces both, and
  /// GetUpdaterId returns whatever the last construction set.
  /// </summary>
  static AddInId _appId;
  static UpdaterId _updaterId;

  internal static bool IsRunning { get; private set; } = false;
  internal static bool IsDisabled { get; set; } = false;

  internal static bool IsFieldPointUpdaterEnabled { get; set; } = true;

  static String _updaterName = "BIMPro Updater";

  public BIMProUpdater(AddInId id)
  {
   _appId = id;
   _updaterId = new UpdaterId(_appId, new Guid("5A80BE35-4E95-413D-AE78-757817830639"));
  }

  public void Execute(UpdaterData data)
  {
   // A call that arrives while an earlier Execute is still in progress, or while outside code has
   // set IsDisabled, changes nothing.
   if (IsRunning || IsDisabled)
   {
    return;
   }

   using (BradeLia.Logging.Analytics.ResultTracker tracker = new BradeLia.Logging.Analytics.ResultTracker("Updater Base"))
   {
    IsRunning = true;
    try
    {
     Document document = data.GetDocument();

     ICollection<ElementId> addedElementIds = data.GetAddedElementIds();
     ICollection<ElementId> deletedElementIds = data.GetDeletedElementIds();
     ICollection<ElementId> modifiedElementIds = data.GetModifiedElementIds();

     // Field point and hanger actions run before the spool sheet and reference point actions; each
     // Create may return null, which the ?. call skips.
     if (BradeLiaFabRestClient.Instance.IsBIMProUser)
     {
      if (IsFieldPointUpdaterEnabled)
      {
       FieldPoint_UpdaterAction.Create(addedElementIds, deletedElementIds, modifiedElementIds)?.ExecuteUpdaterAction(document);
      }
      HangerAttachment_UpdaterAction.Create(addedElementIds, deletedElementIds, modifiedElementIds)?.ExecuteUpdaterAction(document);
     }

     if (BradeLiaFabRestClient.Instance.IsBIMProUser)
     {
      SpoolSheet_UpdaterAction.Create(addedElementIds, deletedElementIds, modifiedElementIds)?.ExecuteUpdaterAction(document);
      ReferencePoint_UpdaterAction.Create(addedElementIds, deletedElementIds, modifiedElementIds)?.ExecuteUpdaterAction(document);
     }
    }
    catch (Exception exc)
    {
     // Errors are logged and swallowed, so Revit sees the updater finish normally.
     Log.Instance.Error(exc, "BIMProUpdater");
    }
   }
   // This is reached after the catch, so the flag is cleared even when an action threw.
   IsRunning = false;
  }

  public string GetAdditionalInformation()
  {
   return "";
  }

  public ChangePriority GetChangePriority()
  {
   return ChangePriority.MEPSystems;
  }

  public UpdaterId GetUpdaterId()
  {
   return _updaterId;
  }

  public string GetUpdaterName()
  {
   return _updaterName;
  }

  internal static void onDocumentChanged(Object sender, DocumentChangedEventArgs e)
  {
   // Cache upkeep is skipped entirely until the logger exists.
   if (Log.Instance == null) return;
   try
   {
    Document doc = e.GetDocument();
    var elementCache = ElementCache.Instance(doc);

    // Elements Added
    foreach (ElementId id in e.GetAddedElementIds().Where(p => p != null && p != ElementId.InvalidElementId))
    {
     elementCache.Add(id);
    }

    // Elements Modified
    foreach (ElementId id in e.GetModifiedElementIds().Where(p => p != null && p != ElementId.InvalidElementId))
    {
     elementCache.Add(id);
    }

    // Elements Deleted
    foreach (ElementId id in e.GetDeletedElementIds().Where(p => p != null && p != ElementId.InvalidElementId))
    {
     // Remove accepts both instance and type ids, so a deleted type also drops its instances'
     // entries.
     elementCache.Remove(id);
    }
   }
   catch (Exception exc)
   {
    Log.Instance.Error(exc, "onDocumentChanged");
   }
  }
 }
}
