/*
 * Upgrade step with order 1 taking hangers from 0.0.1 to 0.0.2. For trapeze hangers it derives the
 * clear span between rods into a new MepGroupSettings and copies the hanger's strut value onto
 * both rods before writing the settings back. Other hanger kinds only get the version stamp.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Utils;
using System.ComponentModel.Composition;

namespace DirectShapeControl.Compatibility.Updaters
{
    [Export(typeof(ICompatibilityUpdater))]
    class CompatibilityUpdater_0_0_1 : ICompatibilityUpdater
    {
        int m_order = 1;
        public int Order => m_order;

        string _fromVersion = "0.0.1";
        public string FromVersion => _fromVersion;

        string _toVersion = "0.0.2";
        public string ToVersion => _toVersion;

        public bool IsImportant => true;

        public void Update(DirectShape hanger, HangerSettings hangerSettings)
        {
            hangerSettings.Version = ToVersion;
            if (hangerSettings is TrapezeHangerSettings hangerSettings2)
            {
                // The span is the width minus both rod diameters minus two strut widths. For
                // example, width 24, diameters 0.5 and 0.5, and strut 1.625 give 24 − 0.5 − 0.5 −
                // 3.25 = 19.75.
                double trapezeSpan = hangerSettings2.Width - hangerSettings2.LeftRod.Diameter - hangerSettings2.RightRod.Diameter - (hangerSettings2.Strut * 2);
                hangerSettings2.MepGroupSettings = new MepGroupSettings(trapezeSpan);
                hangerSettings2.LeftRod.Strut = hangerSettings2.RightRod.Strut = hangerSettings2.Strut;
            }
            HangerParametersUtils.SetHangerProperties(hanger, hangerSettings);
        }

        public void Rollback(DirectShape hanger, HangerSettings hangerSettings)
        {
            // Rollback restores only the version; the MepGroupSettings and rod strut values stay
            // as Update set them.
            hangerSettings.Version = FromVersion;
            HangerParametersUtils.SetHangerProperties(hanger, hangerSettings);
        }
    }
}
