/*
 * Moves hanger settings from 0.0.8 to 0.0.9 by removing three legacy upper-attachment parameters
 * through CompatibilityUtils. Rollback restores them through the same helper, using the same GUID
 * map. After either step, the hanger properties are rewritten from the settings whose version was
 * just changed.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Utils;
using BradeLia.Revit.PropertyData;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace DirectShapeControl.Compatibility.Updaters
{
    [Export(typeof(ICompatibilityUpdater))]
    internal class CompatibilityUpdater_0_0_8 : ICompatibilityUpdater
    {
        public string FromVersion => "0.0.8";

        public string ToVersion => "0.0.9";

        public bool IsImportant => true;

        public int Order => 8;

        /// <summary>
        /// Keys are legacy parameter GUIDs, and values are the rod 1 to 3 upper-attachment
        /// parameter GUIDs. The helpers receive the whole map.
        /// </summary>
        private Dictionary<Guid, Guid> parametersToUpdate = new Dictionary<Guid, Guid>()
        {
            {new Guid("70b55221-af5e-4ad0-a2ce-925918028b32"), PropDefs.BIMPro.m_hanger_rod_1_upper_attachment.Guid},
            {new Guid("80366d24-69d4-47e0-b45f-e66d3c50722d"), PropDefs.BIMPro.m_hanger_rod_2_upper_attachment.Guid},
            {new Guid("42d86027-13d0-4ac7-81a6-866339a40cc0"), PropDefs.BIMPro.m_hanger_rod_3_upper_attachment.Guid},
        };

        public void Rollback(DirectShape hanger, HangerSettings hangerSettings)
        {
            // Unlike Update, Rollback has no version guard, so it sets the version and restores
            // the parameters every time it is called.
            hangerSettings.Version = FromVersion;
            CompatibilityUtils.RollbackParameters(hanger, parametersToUpdate);
            HangerParametersUtils.SetHangerProperties(hanger, hangerSettings);
        }

        public void Update(DirectShape hanger, HangerSettings hangerSettings)
        {
            // Guarded so that a hanger already at 0.0.9 is left untouched.
            if (!hangerSettings.Version.Equals(ToVersion))
            {
                hangerSettings.Version = ToVersion;
                CompatibilityUtils.RemoveParameters(hanger, parametersToUpdate);
                HangerParametersUtils.SetHangerProperties(hanger, hangerSettings);
            }
        }
    }
}
