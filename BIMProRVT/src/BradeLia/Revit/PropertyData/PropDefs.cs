namespace BradeLia.Revit.PropertyData
{
    using PropertyDefinitions;
    using PropertyDefinitions.Parameters;
    using System;

    [Serializable]
    public static partial class PropDefs
    {
        internal static partial class BIMPro
        {
            /// <summary>
            /// Each alias reads the target on every access, so old and new names always resolve to
            /// the same definition object.
            /// </summary>
            public static SharedParameterDefinition m_job_name_family => BIMPro.m_job_id;

            /// <summary>
            /// This alias points at m_job_name, not m_job_id.
            /// </summary>
            public static SharedParameterDefinition m_job_number_family => BIMPro.m_job_name;

            public static SharedParameterDefinition m_spool_weight => BIMPro.m_weight;

            /// <summary>
            /// The print (PDF export) setting of a spool's drawing: written under this name, read
            /// back as m_print_setting.
            /// </summary>
            public static SharedParameterDefinition m_drawing_pdf_setting => BIMPro.m_print_setting;
        }
    }
}
