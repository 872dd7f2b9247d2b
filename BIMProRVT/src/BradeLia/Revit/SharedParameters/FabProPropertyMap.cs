using System.Collections.Generic;

namespace BradeLia.Revit.SharedParameters
{
    /// <summary>
    /// Pairs a property of a cloud item, by its JSON name, with the shared parameter that carries
    /// it in the model: its current name and the name it had before the parameters were renamed
    /// (null where it had none).
    /// </summary>
    public class FabProPropertyMap
    {
        public string JsonPropertyName { get; }
        public string ParameterName_New { get; }
        public string ParameterName_Old { get; }

        public FabProPropertyMap(string jsonPropertyName, string parameterName_New, string parameterName_Old)
        {
            JsonPropertyName = jsonPropertyName;
            ParameterName_New = parameterName_New;
            ParameterName_Old = parameterName_Old;
        }

        /// <summary>
        /// Every cloud item property that has a parameter of its own; the old names are those the
        /// parameter transition maps to the new parameters.
        /// </summary>
        public static List<FabProPropertyMap> AllMappings { get; } = new List<FabProPropertyMap>
        {
            new FabProPropertyMap("area", "m_area", "FP Area"),
            new FabProPropertyMap("end_prep_1", "m_end_prep_1", "End Prep 1"),
            new FabProPropertyMap("end_prep_2", "m_end_prep_2", "End Prep 2"),
            new FabProPropertyMap("end_prep_3", "m_end_prep_3", "End Prep 3"),
            new FabProPropertyMap("end_prep_4", "m_end_prep_4", "End Prep 4"),
            new FabProPropertyMap("gauge", "m_gauge", null),
            new FabProPropertyMap("hanger_size", "m_hanger_size", null),
            new FabProPropertyMap("insulation", "m_insulation_name", "FP Insulation Name"),
            new FabProPropertyMap("insulation_gauge", "m_insulation_gauge", null),
            new FabProPropertyMap("job_id", "m_job_id", "FP Job ID"),
            new FabProPropertyMap("job_name", "m_job_name", "FP Job Name"),
            new FabProPropertyMap("job_number", "m_job_number", "FP Job Number"),
            new FabProPropertyMap("material_name", "m_material_name", "FP Material Name"),
            new FabProPropertyMap("package_id", "m_package_id", "Element Package Id"),
            new FabProPropertyMap("package_name", "m_package_name", "Element Package Name"),
            new FabProPropertyMap("random_length", "m_random_length", "FP Random Length"),
            new FabProPropertyMap("rod_size", "m_rod_size", "FP Rod Size"),
            new FabProPropertyMap("service_color_name", "m_service_color_name", "FP Service Color Name"),
            new FabProPropertyMap("service_name", "m_service_name", "FP Service Name"),
            new FabProPropertyMap("size", "m_size", "FP Size"),
            new FabProPropertyMap("status", "m_status", "FP Status"),
            new FabProPropertyMap("support_rod_length", "m_support_rod_length_1", "FP Rod Length 1"),
            new FabProPropertyMap("support_rod_length_2", "m_support_rod_length_2", "FP Rod Length 2"),
            new FabProPropertyMap("tag_number", "m_tag_number", "FP Tag Number"),
            new FabProPropertyMap("vendor", "m_vendor", null),
            new FabProPropertyMap("weight", "m_weight", null),
        };
    }
}
