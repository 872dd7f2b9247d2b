/*
 * Upgrade step with order 13 taking hangers from 0.0.13 to 0.0.14. It moves the value of one
 * shared parameter, named here by a fixed GUID, into the hanger size parameter as fractional-inch
 * text and deletes the old parameter. Like the other recent steps, it is skipped when the version
 * already matches. Rollback restores only the version string, not the deleted parameter.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Utils;
using BradeLia.Maths.Units;
using BradeLia.Revit.PropertyData;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace DirectShapeControl.Compatibility.Updaters
{
    [Export(typeof(ICompatibilityUpdater))]
    class CompatibilityUpdater_0_0_13 : ICompatibilityUpdater
    {
        int m_order = 13;
        public int Order => m_order;

        string _fromVersion = "0.0.13";
        public string FromVersion => _fromVersion;

        string _toVersion = "0.0.14";
        public string ToVersion => _toVersion;

        public bool IsImportant => true;

        /// <summary>
        /// The key is the source parameter GUID and the value is the target, matching what
        /// CompatibilityUtils reads as old and new.
        /// </summary>
        private Dictionary<Guid, Guid> parametersToUpdate = new Dictionary<Guid, Guid>()
        {
            { new Guid("45bb8822-e924-46cf-b732-a555d1db66fe"), PropDefs.BIMPro.m_hanger_size.Guid }
        };

        public void Update(DirectShape hanger, HangerSettings hangerSettings)
        {
            if (!hangerSettings.Version.Equals(ToVersion))
            {
                hangerSettings.Version = ToVersion;
                CompatibilityUtils.UpdateToLengthParameters(hanger, parametersToUpdate, LengthUnits.FractionalInches);
                HangerParametersUtils.SetHangerProperties(hanger, hangerSettings);
            }
        }

        public void Rollback(DirectShape hanger, HangerSettings hangerSettings)
        {
            hangerSettings.Version = FromVersion;
            HangerParametersUtils.SetHangerProperties(hanger, hangerSettings);
        }
    }
}
