/*
 * Sets the welded beam attachment name on every rod to "Welded Beam Attachment" when moving
 * settings from 0.0.3 to 0.0.4, and to "Default Welded Beam Attachment" when rolling back. A mono
 * hanger has one Rod and a trapeze hanger a list of them. Update runs only when the version
 * differs from 0.0.4, and both paths end by writing the settings to the hanger.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Utils;
using System.ComponentModel.Composition;

namespace DirectShapeControl.Compatibility.Updaters
{
    [Export(typeof(ICompatibilityUpdater))]
    internal class CompatibilityUpdater_0_0_3 : ICompatibilityUpdater
    {

        public int Order => 3;
        public string FromVersion => "0.0.3";
        public string ToVersion => "0.0.4";
        public bool IsImportant => true;

        public void Update(DirectShape hanger, HangerSettings hangerSettings)
        {
            if (!hangerSettings.Version.Equals(this.ToVersion))
            {
                hangerSettings.Version = this.ToVersion;
                if (hangerSettings is MonoHangerSettings monoSettings)
                {
                    // The new name is fixed text, so any earlier value on the rod is overwritten,
                    // not mapped.
                    monoSettings.Rod.WeldedBeamAttachment = "Welded Beam Attachment";
                }
                else if (hangerSettings is TrapezeHangerSettings trapezeSettings)
                {
                    trapezeSettings.Rods.ForEach(rod => rod.WeldedBeamAttachment = "Welded Beam Attachment");
                }
                HangerParametersUtils.SetHangerProperties(hanger, hangerSettings);
            }
        }

        public void Rollback(DirectShape hanger, HangerSettings hangerSettings)
        {
            var oldWeldedBeamAttachment = "Default Welded Beam Attachment";
            hangerSettings.Version = this.FromVersion;
            if (hangerSettings is MonoHangerSettings monoSettings)
            {
                monoSettings.Rod.WeldedBeamAttachment = oldWeldedBeamAttachment;
            }
            else if (hangerSettings is TrapezeHangerSettings trapezeSettings)
            {
                // The trapeze rollback writes to RodsData, while Update writes to Rods.
                trapezeSettings.RodsData.ForEach(rod => rod.WeldedBeamAttachment = oldWeldedBeamAttachment);
            }
            HangerParametersUtils.SetHangerProperties(hanger, hangerSettings);
        }

    }
}
