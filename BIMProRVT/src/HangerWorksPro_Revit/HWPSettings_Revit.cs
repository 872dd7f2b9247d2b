/*
 * Wraps the XML-backed settings for one model and runs the settings dialog against them.
 * SettingsUpdated takes a snapshot of the MEP content entries and then shows the dialog. On save
 * it merges changed offset forms into the settings, writes the XML and copies the global settings
 * to the pooled instance for the document.
 */
using Autodesk.Revit.DB;
using HangerWorksPro_Revit.FormData;
using HangerWorksPro.Settings;
using HangerWorksPro.UI;
using HangerWorksPro.ViewModels;
using BradeLia.XMLSettings;
using System.Collections.Generic;
using System.Linq;

namespace HangerWorksPro_Revit
{
  internal class HWPSettings_Revit
  {
    #region "Properties"
    SettingsXML<HWPSettings> Settings { get; }
    internal HWPSettings HWPSettings { get; }
    #endregion

    #region "Constructor"
    internal HWPSettings_Revit(string settingsFolderPath, string model)
    {
      Settings = new SettingsXML<HWPSettings>(settingsFolderPath, model, null, true);
      HWPSettings = Settings.XMLSettings;
    }
    #endregion

    #region "Methods"
    /// <summary>
    /// Returns true only when the dialog was closed with Save; otherwise nothing is merged or
    /// written.
    /// </summary>
    internal bool SettingsUpdated(Document doc, List<Element> elements)
    {
      var formData = new SettingsFormData_Revit(doc, elements, (HWPSettings)Settings);
      var settingsDlg = new SettingsDlg(new Settings_ViewModel(HWPSettings, formData));
      var originalMEPContents = new List<MEPContent_Settings>();
      // Clones are taken before the dialog opens so the snapshot keeps the values from before the
      // edit to compare against.
      formData.MEPContents.ForEach(x => originalMEPContents.Add(x.Clone()));
      settingsDlg.ShowDialog();
      if (settingsDlg.Save)
      {
        addUpdatedMEPContents(originalMEPContents, formData.MEPContents);
        // Merging runs before serializing so the merged offset forms are part of what gets
        // written.
        Settings.SerializeToXML();
        HWPSettingsPool.Instances[doc].HWPSettings.GlobalSettings = Settings.XMLSettings.GlobalSettings;

        return true;
      }
      return false;
    }

    // This function is called to compare the original MEPContent_Settings to the returned MEPContent_Settings of those elements found in the form. It will replace the Offset Defining Form in
    // the HWPSettings.xml file for only the element where changes were made.
    void addUpdatedMEPContents(IEnumerable<MEPContent_Settings> originalMEPContents, IEnumerable<MEPContent_Settings> returnedMEPContents)
    {
      foreach (var mepContent in returnedMEPContents)
      {
        var original = originalMEPContents.FirstOrDefault(x => x.Key == mepContent.Key);
        // Only entries whose OffsetFormType changed are touched: a settings entry with the same
        // Key gets the new form, and otherwise the whole returned entry is appended.
        if (mepContent.OffsetFormType != original.OffsetFormType)
        {
          var changedMEPContent_Settings = HWPSettings.MEPContentSettings.FirstOrDefault(x => x.Key == mepContent.Key);
          if (changedMEPContent_Settings != null)
            changedMEPContent_Settings.OffsetFormType = mepContent.OffsetFormType;
          else
            HWPSettings.MEPContentSettings.Add(mepContent);
        }
      }
    }
      #endregion
    }
}
