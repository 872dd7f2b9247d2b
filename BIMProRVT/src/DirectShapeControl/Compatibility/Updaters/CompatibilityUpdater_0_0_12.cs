/*
 * Upgrade step with order 12 taking hangers from 0.0.12 to 0.0.13 by filling each rod's Anchor
 * text. For every rod of a mono or trapeze hanger, a primary anchor is looked up by rod top
 * hardware and diameter, and its description is used when one is found. Otherwise, the value
 * stored in the hanger's anchor parameter is kept if it names a known anchor and cleared if not.
 * Rollback resets trapeze channel depths from their tier sizes.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Anchors.Management;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Utils;
using DirectShapeModel.PrimaryAnchors;
using DirectShapeModel.PrimaryAnchors.Models;
using BradeLia.Revit.ElementDistillation;
using System.ComponentModel.Composition;
using System.Linq;

namespace DirectShapeControl.Compatibility.Updaters
{
    [Export(typeof(ICompatibilityUpdater))]
    class CompatibilityUpdater_0_0_12 : ICompatibilityUpdater
    {
        int m_order = 12;
        public int Order => m_order;

        string _fromVersion = "0.0.12";
        public string FromVersion => _fromVersion;

        string _toVersion = "0.0.13";
        public string ToVersion => _toVersion;

        public bool IsImportant => true;

        public void Update(DirectShape hanger, HangerSettings hangerSettings)
        {
            if (!hangerSettings.Version.Equals(ToVersion))
            {
                hangerSettings.Version = ToVersion;
                // The anchor parameters are read before any settings change. Mono hangers use the
                // first entry and trapeze hangers the entry at each rod's position, so there must
                // be at least as many entries as rods.
                Parameter[] anchorParameters = DirectShapeParameters.HangerSettingsParameters.GetHangerParameters(hanger, DirectShapeParameters.HangerSettingsParameters.Hangers_Anchor_Name);

                if (hangerSettings is MonoHangerSettings monoSettings)
                {
                    var rod = monoSettings.Rod;
                    PrimaryAnchor primaryAnchor = PrimaryAnchorManager.GetInstance().GetAnchor(rod.RodTopHardware, rod.Diameter);
                    if (primaryAnchor == null)
                    {
                        string bangItDescription = anchorParameters[0].AsStringSafe();
                        rod.Anchor = GetNameCatalogFromBangIt(bangItDescription);
                    }
                    else
                    {
                        rod.Anchor = primaryAnchor?.Description;
                    }
                }
                else if (hangerSettings is TrapezeHangerSettings trapezeSettings)
                {
                    var trapezeRods = trapezeSettings.Rods;

                    // index counts rods in enumeration order to pair each rod with its parameter
                    // entry.
                    int index = 0;
                    foreach (var rod in trapezeRods)
                    {
                        PrimaryAnchor primaryAnchor = PrimaryAnchorManager.GetInstance().GetAnchor(rod.RodTopHardware, rod.Diameter);
                        if (primaryAnchor == null)
                        {
                            string bangItDescription = anchorParameters[index].AsStringSafe();
                            rod.Anchor = GetNameCatalogFromBangIt(bangItDescription);
                        }
                        else
                        {
                            rod.Anchor = primaryAnchor.Description;
                        }
                        index++;
                    }
                }
                HangerParametersUtils.SetHangerProperties(hanger, hangerSettings);
            }
        }

        public void Rollback(DirectShape hanger, HangerSettings hangerSettings)
        {
            hangerSettings.Version = FromVersion;
            if (hangerSettings is TrapezeHangerSettings hangerSettings2)
            {
                // Conditions is read with the same index as Trapezes, so it needs at least as many
                // entries. Each entry's ChannelDepth is reset from its own TierSize.
                for (int index = 0; index < hangerSettings2.Trapezes.Count; index++)
                {
                    hangerSettings2.Trapezes[index].ChannelDepth = hangerSettings2.Trapezes[index].TierSize.ChannelDepth;
                    hangerSettings.Conditions[index].ChannelDepth = hangerSettings.Conditions[index].TierSize.ChannelDepth;
                }
            }
            HangerParametersUtils.SetHangerProperties(hanger, hangerSettings);
        }

        /// <summary>
        /// Returns the input only when some anchor's Description equals it exactly (ordinal,
        /// case-sensitive). Otherwise it returns an empty string, so an unknown stored value leaves
        /// the rod with no anchor name.
        /// </summary>
        private string GetNameCatalogFromBangIt(string bangItDescription)
        {
            var anchor = AnchorManager.GetInstance().Anchors
                .FirstOrDefault(a => string.Equals(a.Description, bangItDescription));
            if (anchor == null)
            {
                return string.Empty;
            }
            return anchor.Description;
        }
    }
}
