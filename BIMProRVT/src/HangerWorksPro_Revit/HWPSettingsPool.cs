/*
 * Keeps one settings object per Revit document, built on demand from the runtime settings file
 * location and the document title. A private singleton registers two functions for the Document
 * type: one builds the settings and one yields the document's title as its key.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace HangerWorksPro_Revit
{
  class HWPSettingsPool : Creation.IObjectPool<HWPSettings_Revit>
  {
    internal static HWPSettings_Revit GetSettings(Document doc) => Instances[doc];

    #region "Singleton Setup"
    static HWPSettingsPool _instances = new HWPSettingsPool();
    internal static HWPSettingsPool Instances => _instances;

    // NOTE: Constructors must be be private to prevent another object from creating instances of this object
    private HWPSettingsPool()
    {
      _objectGeneratorIdGetters = new Dictionary<Type, ValueTuple<Func<object, HWPSettings_Revit>, Func<object, string>>>{
        {typeof(Document), new ValueTuple<Func<object, HWPSettings_Revit>, Func<object, string>>(getSettings, getKey) },
      };
    }

    /// <summary>
    /// A null document returns null without reaching Get, so GetSettings(null) also gives null.
    /// </summary>
    internal HWPSettings_Revit this[Document doc] => doc == null ? null : Get(doc);

    private static string getKey(object document) => (document as Document)?.Title;
    private static HWPSettings_Revit getSettings(object document)
    {
      if (!(document is Document doc))
        return null;
      var settings_Revit = new HWPSettings_Revit(BradeLia.Revit.Application.RevitRunTime.SettingsFileLocation, doc.Title);
      return settings_Revit;
    }
    #endregion
  }
}
