/*
 * Gathers the hanger choices and rod-kit choices that a hanger form offers for a Revit document.
 * The constructor reads the document's global settings first, because getHangers uses their load
 * flags to decide whether family content and fabrication buttons are included. It then maps each
 * hanger's display settings to the Revit object behind it, exposes the map's keys as Hangers, and
 * fills two rod lists: one from the fabrication configuration's support rods and one from the
 * fixed family rod sizes. GetObjectByName later resolves a chosen hanger name back to its object.
 */
using Autodesk.Revit.DB;
using HangerWorksPro;
using HangerWorksPro.FormData;
using HangerWorksPro.Settings;
using HangerWorksPro_Revit.Families;
using HangerWorksPro_Revit.HangerRodSizing;
using BradeLia.Maths.Units;
using BradeLia.Revit.Utilities;
using BradeLia.UI.Extensions;
using ZalraVel.Hangers;
using System;
using System.Collections.Generic;
using System.Linq;
using BradeLia.Revit.Families;

namespace HangerWorksPro_Revit.FormData
{
    public class HangerFormData : IHangerFormData, IHangerObjectFormData<object>
    {
        public List<Hanger_Settings> Hangers { get; set; }
        public List<HangerSupport_Settings> ApplicationHangerSupports { get; set; }
        public List<HangerSupport_Settings> BradeLiaHangerSupports { get; set; }

        /// <summary>
        /// Maps each hanger setting shown on the form to its source, either a family content item
        /// or a FabricationServiceButton; Hangers is a copy of these keys taken in the constructor.
        /// </summary>
        internal Dictionary<Hanger_Settings, object> HangerObjects { get; set; }

        private GlobalSettings GlobalSettings { get; }

        internal HangerFormData(Document doc, List<Element> selectedElements = null)
        {
            // Null when no settings are pooled for the document; every flag later read through it
            // then falls back to true, so both content sources load.
            GlobalSettings = HWPSettingsPool.GetSettings(doc)?.HWPSettings?.GlobalSettings;
            
            HangerObjects = getHangers(doc, selectedElements);
            Hangers = HangerObjects.Keys.ToList();

            ApplicationHangerSupports = getFabHangerSupports(doc);
            BradeLiaHangerSupports = getFamilyHangerSupports();
        }

        #region Hangers

        private Dictionary<Hanger_Settings, object> getHangers(Document doc, List<Element> selectedElements)
        {
            // The ?? binds before ?:, so a missing setting counts as true. Content without a
            // FamilySymbol is dropped first because building its setting reads the symbol's
            // preview image.
            Dictionary<Hanger_Settings, object> results = GlobalSettings?.LoadBradeLiaContent ?? true ?
               doc.GetHWPro_HangerContent()
                  .Where(x => x.FamilySymbol is not null)
                  .ToDictionary(x => getFamilyHangerSetting(x), x => (object)x)
               : new Dictionary<Hanger_Settings, object>();

            if (GlobalSettings?.LoadITMContent ?? true)
            {
                var fabricationHangers = HangerUtils.GetFabricationHangerButtons(doc, selectedElements);
                foreach (var hanger in fabricationHangers)
                {
                    var hangerSetting = getFabHangerSetting(hanger);
                    // A fabrication button whose setting already exists as a key, by the key
                    // type's equality, is skipped, so family content added earlier takes
                    // precedence.
                    if (!results.ContainsKey(hangerSetting))
                    {
                        results.Add(hangerSetting, hanger);
                    }
                }
            }

            return results;
        }

        private Hanger_Settings getFamilyHangerSetting(RevitContent_Base content)
        {
            if (content?.FamilyName is null)
                return null;

            return new Hanger_Settings()
            {
                Name = content.HumanReadableName,
                ImageBase64 = content.FamilySymbol.GetPreviewImage(new System.Drawing.Size(100, 100)).AsBytes().AsBase64(),
                HangerType = new HangerType()
                {
                    CanSupportMultiRun = content is HangerWorksPro.HangerSizing.ISupportsMultiRun,
                    TypeName = "Hanger_BradeLia",
                    IsFamilyHanger = true
                }
            };
        }

        private Hanger_Settings getFabHangerSetting(FabricationServiceButton fabButton)
        {
            var name = fabButton.Name;
            var canSupportMultiRun = HangerUtilities.CanSupportMultiRun(fabButton.Name);
            var imageBase64 = fabButton.GetImage().AsBytes().AsBase64();

            return new Hanger_Settings()
            {
                Name = name,
                HangerType = new HangerType()
                {
                    CanSupportMultiRun = canSupportMultiRun,
                    IsFamilyHanger = false
                },
                ImageBase64 = imageBase64
            };
        }

        public object GetObjectByName(string name)
        {
            // The nullable cast only wraps the result: with no match FirstOrDefault yields a
            // default pair whose Value is null, so an unknown name returns null; the first exact
            // match wins.
            var hangerObj = (KeyValuePair<Hanger_Settings, object>?)HangerObjects.FirstOrDefault(x => x.Key.Name == name);
            return hangerObj?.Value;
        }

        #endregion

        #region Rods

        private List<HangerSupport_Settings> getFabHangerSupports(Document doc)
        {
            return getFabricationHangerRods(doc).Select(x => new HangerSupport_Settings()
            {
                Name = x.Key,
                ID = x.Value
            }).ToList();
        }
        /// <summary>
        /// IDs are the keys of RodSizable_Family.RodSizeOptions, the same table
        /// RodSizable_Family.AssignRodKit reads, so an ID chosen here resolves to its rod size
        /// there.
        /// </summary>
        private List<HangerSupport_Settings> getFamilyHangerSupports()
        {
            return RodSizable_Family.RodSizeOptions.Select(x => new HangerSupport_Settings()
            {
                Name = x.Value.DisplayValue,
                ID = x.Key
            }).ToList();
        }

        /// <summary>
        /// Returns an empty map, without even the Default entry, when the document has no valid
        /// fabrication configuration; otherwise Default maps to 0 and is followed by each support
        /// rod keyed by its ancillary name.
        /// </summary>
        private Dictionary<string, int> getFabricationHangerRods(Document doc)
        {
            var rodNameToIdMap = new Dictionary<string, int>();
            FabricationConfiguration fabricationConfiguration = FabricationConfiguration.GetFabricationConfiguration(doc);

            if (!fabricationConfiguration.HasValidConfiguration())
                return rodNameToIdMap;

            var hangerRods = fabricationConfiguration.GetAncillaries(Autodesk.Revit.DB.Fabrication.FabricationAncillaryType.SupportRod, true, true);
            var hangerRodExceptions = fabricationConfiguration.GetAncillaries(Autodesk.Revit.DB.Fabrication.FabricationAncillaryType.SupportRod, false, false);
            hangerRods = hangerRods.Except(hangerRodExceptions).ToList();

            rodNameToIdMap.Add("Default", 0);
            foreach (var hangerRod in hangerRods)
            {
                // A rod whose name cannot be read is skipped rather than aborting the whole list.
                try
                {
                    var rodName = fabricationConfiguration.GetAncillaryName(hangerRod);
                    // Names containing valve in any letter case are left out, and when two rods
                    // share a name the first one's ID is kept.
                    if (rodName.ToLower().Contains("valve"))
                        continue;

                    if (!rodNameToIdMap.ContainsKey(rodName))
                        rodNameToIdMap.Add(rodName, hangerRod);
                }
                catch (Exception) { continue; }
            }

            return rodNameToIdMap;
        }

        #endregion
    }
}
