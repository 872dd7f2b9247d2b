/*
 * Moves a hanger from 0.0.4 to 0.0.5 by clearing the values of eleven parameters looked up by
 * fixed GUIDs. Rollback instead clears eleven rod parameters from PropDefs.BIMPro: rod quantity,
 * rod size, and the upper attachment, length extension and length of rods 1 to 3. In both
 * directions the version is changed first, then the parameter values are cleared, and only then
 * are the settings written back through HangerParametersUtils.SetHangerProperties.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using BradeLia.Revit.PropertyData;

namespace DirectShapeControl.Compatibility.Updaters
{
    [Export(typeof(ICompatibilityUpdater))]
    internal class CompatibilityUpdater_0_0_4 : ICompatibilityUpdater
    {
        /// <summary>
        /// Cleared by Update; the parameters stay on the element and only their values go.
        /// </summary>
        private List<Guid> parametersToRemove = new List<Guid>
        {
            // Parameters to remove values from
            new Guid("0528f706-7d01-44a3-a818-439f997e5d92"),
            new Guid("ff1ac12c-5474-4c2f-bcbc-78f0ee03a3f2"),
            new Guid("c44d0e59-90f7-4fa7-ac14-feb95e78b2a7"),
            new Guid("7bd17082-80d1-4289-a952-d8bd64a996aa"),
            new Guid("42f63242-099e-422c-a7a7-2cdc1e6f8431"),
            new Guid("12e9528a-b755-42d2-bf18-74702b0ade89"),
            new Guid("79d71690-55dd-4f08-be85-1384d77e4a3b"),
            new Guid("f3e68dcc-3431-48b4-89dc-b589b36b6807"),
            new Guid("116ef4eb-6169-4564-93b1-bc581350dfdf"),
            new Guid("083245e2-929a-4396-a5ed-5b758efb2818"),
            new Guid("5496dce4-a83d-4ed4-bcee-06cd62217628")
        };
        /// <summary>
        /// Cleared by Rollback, the reverse of parametersToRemove.
        /// </summary>
        private List<Guid> parametersToRollback = new List<Guid>
        {
            // Parameters to set values to their default
            PropDefs.BIMPro.m_hanger_rod_quantity.Guid,
            PropDefs.BIMPro.m_hanger_rod_size.Guid,
            PropDefs.BIMPro.m_hanger_rod_1_upper_attachment.Guid,
            PropDefs.BIMPro.m_hanger_rod_2_upper_attachment.Guid,
            PropDefs.BIMPro.m_hanger_rod_3_upper_attachment.Guid,
            PropDefs.BIMPro.m_hanger_rod_1_length_extension.Guid,
            PropDefs.BIMPro.m_hanger_rod_2_length_extension.Guid,
            PropDefs.BIMPro.m_hanger_rod_3_length_extension.Guid,
            PropDefs.BIMPro.m_hanger_rod_1_length.Guid,
            PropDefs.BIMPro.m_hanger_rod_2_length.Guid,
            PropDefs.BIMPro.m_hanger_rod_3_length.Guid
        };

        public int Order => 4;
        public string FromVersion => "0.0.4";
        public string ToVersion => "0.0.5";
        public bool IsImportant => true;

        public void Update(DirectShape hanger, HangerSettings hangerSettings)
        {
            if (!hangerSettings.Version.Equals(this.ToVersion))
            {
                hangerSettings.Version = this.ToVersion;

                // Clearing runs before SetHangerProperties, so values that call sets are not wiped
                // afterwards.
                RemoveParametersValue(hanger, parametersToRemove);
                HangerParametersUtils.SetHangerProperties(hanger, hangerSettings);
            }
        }

        public void Rollback(DirectShape hanger, HangerSettings hangerSettings)
        {
            // Rollback runs without a version check.
            hangerSettings.Version = this.FromVersion;

            RemoveParametersValue(hanger, parametersToRollback);
            HangerParametersUtils.SetHangerProperties(hanger, hangerSettings);
        }

        private void RemoveParametersValue(DirectShape hanger, List<Guid> parameters)
        {
            // Clear parameter's value
            foreach (var parameterGuid in parameters)
            {
                // A GUID not found on the element gives null and is skipped, so hangers missing
                // some of these parameters still migrate.
                hanger.get_Parameter(parameterGuid)?.ClearValue();
            }
        }
    }
}
