/*
 * Reads a fabrication part's service name and service abbreviation from its element data,
 * returning the property value's text, or an empty string when the property or its value is
 * missing.
 */
using BradeLia.Data;

namespace ZalraVel.Data
{
    public static class ServiceComputableExtensions
    {
        public static string GetServiceName(this IServiceComputable serviceComputable)
        {
            return serviceComputable.ElementData.GetProperty(KeyDefs.Class.FabPart.ServiceName)?.Value?.ToString() ?? "";
        }

        public static string GetServiceAbbreviation(this IServiceComputable serviceComputable)
        {
            return serviceComputable.ElementData.GetProperty(KeyDefs.Class.FabPart.ServiceAbbreviation)?.Value?.ToString() ?? "";
        }
    }
}
