using System;
using System.ComponentModel.Composition;
using Autodesk.Revit.DB;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Utils;

namespace DirectShapeControl.Compatibility.Updaters
{
    /// <summary>
    /// MEF picks this class up through the export, and Order 1 puts it first in every chain.
    /// Because it is important, any hanger at 0.0.1 makes ShouldBeUpdated return true.
    /// </summary>
    [Export(typeof(ICompatibilityUpdater))]
    class CompatibilityUpdater_0_0_1 : ICompatibilityUpdater
    {
        public int Order { get => 1; }

        public string FromVersion => "0.0.1";

        public string ToVersion => "0.0.2";

        public bool IsImportant => true;

        public void Update(DirectShape hanger, HangerSettings hangerSettings)
        {
            // update hanger version
            hangerSettings.Version = ToVersion;

            if (hangerSettings is TrapezeHangerSettings trapezeSettings)
            {
                // there us no way to get real rod offset before this update. 
                var mepTolerance = trapezeSettings.Width -
                    trapezeSettings.LeftRod.Diameter -
                    trapezeSettings.RightRod.Diameter -
                    trapezeSettings.Strut * 2;
                trapezeSettings.MepGroupSettings = new MepGroupSettings(mepTolerance);
                // Set rods strut depend with a main strut, was removed in new algorithm
                trapezeSettings.LeftRod.Strut = trapezeSettings.RightRod.Strut = trapezeSettings.Strut;
            }

            // setting back into the hanger with parameters update for new version in new Compatibility
            hanger.SetHangerProperties(hangerSettings);
        }

        /// <summary>
        /// Only the version is restored. The MEP group settings and rod struts set by Update stay
        /// in hangerSettings as they are.
        /// </summary>
        public void Rollback(DirectShape hanger, HangerSettings hangerSettings)
        {
            // change the version of the settings to the old version
            hangerSettings.Version = FromVersion;
            //setting back into the hanger
            hanger.SetHangerProperties(hangerSettings);
        }
    }
}
