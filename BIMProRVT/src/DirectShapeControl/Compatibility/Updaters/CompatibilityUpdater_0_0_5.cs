/*
 * Replaces a rod's inverted-clamp flag with a clamp angle when moving settings from 0.0.5 to
 * 0.0.6, and derives the flag from the angle on rollback. This covers the single rod of a mono
 * hanger or each rod of a trapeze hanger. Update skips settings already at 0.0.6, and both paths
 * set the version first and then write the settings to the hanger.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Utils;
using BradeLia.Maths;
using System;
using System.ComponentModel.Composition;

namespace DirectShapeControl.Compatibility.Updaters
{
    [Export(typeof(ICompatibilityUpdater))]
    internal class CompatibilityUpdater_0_0_5 : ICompatibilityUpdater
    {

        public int Order => 5;
        public string FromVersion => "0.0.5";
        public string ToVersion => "0.0.6";
        public bool IsImportant => true;

        public void Update(DirectShape hanger, HangerSettings hangerSettings)
        {
            if (!hangerSettings.Version.Equals(this.ToVersion))
            {
                hangerSettings.Version = this.ToVersion;
                if (hangerSettings is MonoHangerSettings monoSettings)
                {
                    // An inverted clamp becomes an angle of Math.PI radians, and any other clamp
                    // becomes 0.
                    monoSettings.Rod.ClampAngle = monoSettings.Rod.IsClampInverted ? Math.PI : 0;
                }
                else if (hangerSettings is TrapezeHangerSettings trapezeSettings)
                {
                    trapezeSettings.Rods.ForEach(rod => rod.ClampAngle = rod.IsClampInverted ? Math.PI : 0);
                }
                HangerParametersUtils.SetHangerProperties(hanger, hangerSettings);
            }
        }

        public void Rollback(DirectShape hanger, HangerSettings hangerSettings)
        {
            hangerSettings.Version = this.FromVersion;
            if (hangerSettings is MonoHangerSettings monoSettings)
            {
                // Only an angle within 1e-06 of Math.PI counts as inverted, so an angle such as
                // Math.PI / 2 rolls back to not inverted.
                monoSettings.Rod.IsClampInverted = monoSettings.Rod.ClampAngle.IsAlmostEqualTo(Math.PI, 1e-06);
            }
            else if (hangerSettings is TrapezeHangerSettings trapezeSettings)
            {
                trapezeSettings.Rods.ForEach(rod => rod.IsClampInverted = rod.ClampAngle.IsAlmostEqualTo(Math.PI, 1e-06));
            }
            HangerParametersUtils.SetHangerProperties(hanger, hangerSettings);
        }

    }
}
