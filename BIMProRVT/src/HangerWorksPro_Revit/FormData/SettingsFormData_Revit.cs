/*
 * Builds the MEP content list for the settings form from selected Revit elements. The constructor
 * stores the document and the current settings before calling getMEPContents, which needs both;
 * ServiceMaps is not assigned here.
 */
using Autodesk.Revit.DB;
using HangerWorksPro.FormData;
using HangerWorksPro.Settings;
using HangerWorksPro_Revit.Spacing;
using BradeLia.Revit.ElementData;
using System.Collections.Generic;
using System.Linq;

namespace HangerWorksPro_Revit.FormData
{
    internal class SettingsFormData_Revit : ISettingsFormData
    {
        public List<MEPContent_Settings> MEPContents { get; set; }
        public List<ServiceMapping_Settings> ServiceMaps { get; set; }
        public bool ShowMaterialAndServiceTabs { get; } // not implemented for Revit

        private Document Doc { get; }
        private HWPSettings ExistingSettings { get; }

        public SettingsFormData_Revit(Document doc, List<Element> elements, HWPSettings existingSettings)
        {
            Doc = doc;
            ExistingSettings = existingSettings;
            MEPContents = getMEPContents(elements);
        }

        /// <summary>
        /// Yields one entry per distinct content key, in the order elements are first seen.
        /// Elements without a key are skipped; a key with a saved setting reuses that object,
        /// otherwise a new entry takes the family name and the offset form type from
        /// HangerSpaceable_Revit.
        /// </summary>
        private List<MEPContent_Settings> getMEPContents(List<Element> elements)
        {
            List<MEPContent_Settings> mepContents = new List<MEPContent_Settings>();
            var pool = new MEPElementPool(Doc);
            List<Element_MEP_Revit> mepElements = elements.AsElement_GalriNix_Revit(pool);

            // Returns an empty list when none of the elements convert to MEP elements.
            if (mepElements.Count == 0)
                return mepContents;

            foreach (var mepElement in mepElements)
            {
                string key = mepElement.GetMEPContent_Key();
                if (key == null)
                    continue;

                if (mepContents.Any(x => x.Key == key))
                    continue;

                var exSetting = ExistingSettings.MEPContentSettings.FirstOrDefault(x => x.Key == key);
                if (exSetting != null)
                {
                    mepContents.Add(exSetting);
                }
                else
                {
                    var setting = new MEPContent_Settings()
                    {
                        Key = key,
                        Name = mepElement.FamilyName,
                        OffsetFormType = new HangerSpaceable_Revit(mepElement).OffsetFormType,
                    };

                    mepContents.Add(setting);
                }
            }

            return mepContents;
        }
    }
}
