/*
 * Property definition that exposes the element's m_job_id value as a nullable int.
 */
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using System.Collections.Generic;

namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    public class JobId : BradeLiaFab_PropertyDefinition<int?>
    {
        public const string Type = "BradeLiaFabProperty_JobId";

        #region Constructors

        /// <summary>
        /// The key pairs the Type constant with the name JobId and an empty data list.
        /// </summary>
        public JobId() : base
        (
            new PropertyKey
            (
                type: Type,
                name: "JobId",
                data: new List<string>()
            )
        )
        { }

        #endregion

        #region Methods

        public override int? ReadPropertyValue(Element source, Element prop)
        {
            // Gives null when m_job_id is missing or its value is not a boxed int.
            return PropDefs.BIMPro.m_job_id.GetProperty(source)?.Value as int?;
        }

        #endregion
    }
}
