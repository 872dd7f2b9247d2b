/*
 * Upgrade step with order 10 taking hangers from 0.0.10 to 0.0.11 by giving rods explicit
 * top-hardware choices: Clamp for side-beam attachment and Weld for center-beam attachment. Update
 * sets these on the RodsData entries of any settings that implement IHasRods. It separately sets
 * them on the rod objects of trapeze or mono settings, then writes the settings back. Rollback
 * sets both attachments to None.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Utils;
using DirectShapeModel.Enums;
using System.ComponentModel.Composition;

namespace DirectShapeControl.Compatibility.Updaters
{
    [Export(typeof(ICompatibilityUpdater))]
    class CompatibilityUpdater_0_0_10 : ICompatibilityUpdater
    {
        int m_order = 10;
        public int Order => m_order;

        string _fromVersion = "0.0.10";
        public string FromVersion => _fromVersion;

        string _toVersion = "0.0.11";
        public string ToVersion => _toVersion;

        public bool IsImportant => true;

        public void Update(DirectShape hanger, HangerSettings hangerSettings)
        {
            hangerSettings.Version = ToVersion;
            // Two passes are needed because the RodsData list and the trapeze Rods or mono Rod are
            // reached through different members; both receive the same values.
            UpdateRodsData(hangerSettings);
            UpdateRods(hangerSettings);
            HangerParametersUtils.SetHangerProperties(hanger, hangerSettings);
        }

        public void Rollback(DirectShape hanger, HangerSettings hangerSettings)
        {
            hangerSettings.Version = FromVersion;

            // Only the RodsData entries are reset here; the trapeze Rods and the mono Rod are not
            // walked on rollback.
            if (hangerSettings is IHasRods hasRods)
            {
                foreach (var rod in hasRods.RodsData)
                {
                    rod.SideBeamAttachment = RodTopHardware.None;
                    rod.CenterBeamAttachment = RodTopHardware.None;
                }
            }
            HangerParametersUtils.SetHangerProperties(hanger, hangerSettings);
        }

        private void UpdateRodsData(HangerSettings hangerSettings)
        {
            if (hangerSettings is IHasRods hasRods)
            {
                foreach (var rod in hasRods.RodsData)
                {
                    rod.SideBeamAttachment = RodTopHardware.Clamp;
                    rod.CenterBeamAttachment = RodTopHardware.Weld;
                }
            }
        }

        /// <summary>
        /// Trapeze is tested before mono; settings of any other type pass through unchanged.
        /// </summary>
        private void UpdateRods(HangerSettings hangerSettings)
        {
            if (hangerSettings is TrapezeHangerSettings trapezeSettings)
            {
                foreach (var trapezeRod in trapezeSettings.Rods)
                {
                    trapezeRod.SideBeamAttachment = RodTopHardware.Clamp;
                    trapezeRod.CenterBeamAttachment = RodTopHardware.Weld;
                }
            }
            else if (hangerSettings is MonoHangerSettings monoSettings)
            {
                monoSettings.Rod.SideBeamAttachment = RodTopHardware.Clamp;
                monoSettings.Rod.CenterBeamAttachment = RodTopHardware.Weld;
            }
        }
    }
}
