/*
 * Migrates a hanger's settings from version 0.0.14 to 0.0.15 by copying beam attachment values
 * from the rod settings onto each hanger condition, then writing the settings back to the
 * DirectShape. It is exported through MEF as an ICompatibilityUpdater and exposes its Order and
 * version pair. Rollback only restores the version string.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.Utils;
using System.ComponentModel.Composition;
using System.Linq;

namespace DirectShapeControl.Compatibility.Updaters
{
    [Export(typeof(ICompatibilityUpdater))]
    class CompatibilityUpdater_0_0_14 : ICompatibilityUpdater
    {
        int m_order = 14;
        public int Order => m_order;

        string _fromVersion = "0.0.14";
        public string FromVersion => _fromVersion;

        string _toVersion = "0.0.15";
        public string ToVersion => _toVersion;

        public bool IsImportant => true;

        public void Update(DirectShape hanger, HangerSettings hangerSettings)
        {
            // A hanger already at ToVersion is skipped, so a repeated run leaves its conditions
            // alone.
            if (!hangerSettings.Version.Equals(ToVersion))
            {
                // The version is set before SetHangerProperties below, so the saved parameters
                // carry the new version.
                hangerSettings.Version = ToVersion;
                if (hangerSettings is MonoHangerSettings monoHangerSettings)
                {
                    // Every condition takes its beam attachments from the single rod.
                    monoHangerSettings.Conditions.ForEach(c => 
                    { 
                        c.CenterBeamAttachment = monoHangerSettings.Rod.CenterBeamAttachment; 
                        c.SideBeamAttachment = monoHangerSettings.Rod.SideBeamAttachment; 
                    });
                }
                // Settings that match neither the mono nor the trapeze type get only the new
                // version.
                if (hangerSettings is TrapezeHangerSettings trapezeHangerSettings)
                {
                    // Trapeze conditions copy from the first rod only. With no rods, the
                    // conditions keep their current values.
                    var rod = trapezeHangerSettings.Rods.FirstOrDefault();
                    if (rod != null)
                    {
                        trapezeHangerSettings.Conditions.ForEach(c => 
                        { 
                            c.CenterBeamAttachment = rod.CenterBeamAttachment; 
                            c.SideBeamAttachment = rod.SideBeamAttachment; 
                        });
                    }
                }
                // Writes the updated version and condition attachments back onto the hanger
                // element.
                HangerParametersUtils.SetHangerProperties(hanger, hangerSettings);
            }

        }

        public void Rollback(DirectShape hanger, HangerSettings hangerSettings)
        {
            // Condition attachments set by Update are kept. Only the version is reverted.
            hangerSettings.Version = FromVersion;
            HangerParametersUtils.SetHangerProperties(hanger, hangerSettings);
        }
    }
}
