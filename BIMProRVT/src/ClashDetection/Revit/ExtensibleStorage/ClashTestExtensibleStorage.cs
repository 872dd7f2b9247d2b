/*
 * Reads and writes the document's clash test records as one JSON string in a single extensible
 * storage field. The read side falls back to an empty list, and both sides log failures and
 * swallow them.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using ClashDetection.Revit.DockablePanes.Models;
using DirectShapeControl.ExtensibleStorage;
using DirectShapeControl.Static;
using BradeLia.Logging;
using Newtonsoft.Json;

namespace ClashDetection.Revit.ExtensibleStorage
{
  internal static class ClashTestExtensibleStorage
  {
    internal static List<ClashTestStorageDataModel> GetClashTests(Document document)
    {
      string jsonValue = ExtensibleStorageDataRetriever.GetValue<string>(document, DirectShapeControl.Static.Constants.ClashTest.FIELD);
      // A missing or empty field means no tests have been saved yet, and is not treated as an
      // error.
      if (string.IsNullOrEmpty(jsonValue)) return new List<ClashTestStorageDataModel>();
      try
      {
        return JsonConvert.DeserializeObject<List<ClashTestStorageDataModel>>(jsonValue);
      }
      catch (Exception e)
      {
        Log.Instance.Error(e);
        return new List<ClashTestStorageDataModel>();
      }
    }

    internal static void UpdateClashTests(Document document, List<ClashTestStorageDataModel> data)
    {
      // A null list is ignored rather than stored, so existing stored data stays unchanged.
      if (data is null) return;

      try
      {
        string jsonValue = JsonConvert.SerializeObject(data);
        ExtensibleStorageDataRetriever.SetValue(document, DirectShapeControl.Static.Constants.ClashTest.FIELD, jsonValue, SpecTypeId.String.Text,
            "Update BradeLia Storage.");
      }
      catch (Exception e)
      {
        Log.Instance.Error(e);
      }
    }
  }
}
