/*
 * Migrates mono hanger settings from 0.0.2 to 0.0.3 by gathering the separate rod length,
 * diameter, anchor, welded beam attachment and clamp offset fields into one RodModel. On rollback
 * it copies length, diameter and anchor back out of that model. Settings of any other kind only
 * get their version changed. In both directions the version is set first and the result is written
 * to the hanger through HangerParametersUtils.SetHangerProperties, and Update skips settings
 * already at 0.0.3.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Utils;
using DirectShapeModel.Enums;
using System.ComponentModel.Composition;
using static DirectShapeControl.Static.Constants.Rods;

namespace DirectShapeControl.Compatibility.Updaters
{
    [Export(typeof(ICompatibilityUpdater))]
    internal class CompatibilityUpdater_0_0_2 : ICompatibilityUpdater
    {

        public int Order => 2;
        public string FromVersion => "0.0.2";
        public string ToVersion => "0.0.3";
        public bool IsImportant => true;

        public void Update(DirectShape hanger, HangerSettings hangerSettings)
        {
            // The guard keeps a second Update from rebuilding Rod from the flat fields, which
            // would replace any values set on Rod since.
            if (!hangerSettings.Version.Equals(this.ToVersion))
            {
                hangerSettings.Version = this.ToVersion;
                if (hangerSettings is MonoHangerSettings monoSettings)
                {
                    // The rod name is NAME_PATTERN formatted with 1, and both overrides are off.
                    // Fields with no 0.0.2 counterpart get fixed values: empty coupling
                    // attachment, Anchor top hardware, no close clamp, no beam type, and zero beam
                    // profile length and upper attachment width.
                    monoSettings.Rod = new RodModel(
                                                string.Format(
                                                    NAME_PATTERN,
                                                    1
                                                ),
                                                isLengthOverridden: false,
                                                length: monoSettings.RodLength,
                                                isDiameterOverridden: false,
                                                diameter: monoSettings.RodDiameter,
                                                anchor: monoSettings.Anchor,
                                                weldedBeamAttachment: monoSettings.WeldedBeamAttachment,
                                                couplingRodToRodAttachment: string.Empty,
                                                clampZOffset: monoSettings.ClampZOffset,
                                                rodTopHardware: RodTopHardware.Anchor,
                                                clampTopOfBeam: false,
                                                closeClampAttachment: SideTopClampAttachment.None,
                                                beamType: BeamTypes.None,
                                                beamProfileLength: 0,
                                                upperAttachmentWidth: 0
                                                );
                }
                HangerParametersUtils.SetHangerProperties(hanger, hangerSettings);
            }
        }

        public void Rollback(DirectShape hanger, HangerSettings hangerSettings)
        {
            hangerSettings.Version = this.FromVersion;
            if (hangerSettings is MonoHangerSettings monoSettings)
            {
                // Only length, diameter and anchor are restored; Rod itself stays on the settings.
                monoSettings.RodLength = monoSettings.Rod.Length;
                monoSettings.RodDiameter = monoSettings.Rod.Diameter;
                monoSettings.Anchor = monoSettings.Rod.Anchor;
            }
            HangerParametersUtils.SetHangerProperties(hanger, hangerSettings);
        }

    }
}
