/*
 * Reads the processor ID and baseboard serial number through WMI once, when the type is first
 * used. Both values stay in static properties for the rest of the process.
 */
using System.Linq;
using System.Management;

namespace BradeLia.Fab.Authentication
{
    internal class MachineData
    {
        public static string ProcessorID { get; } = getProcessorID();
        public static string SerialNumber { get; } = getMotherboardSerialNumber();

        private static string getProcessorID()
        {
            return getManagementObjectInfo("SELECT * FROM Win32_Processor", "ProcessorId");
        }

        private static string getMotherboardSerialNumber()
        {
            return getManagementObjectInfo("SELECT * FROM Win32_Baseboard", "SerialNumber");
        }

        private static string getManagementObjectInfo(string query, string property)
        {
            try
            {
                var search = 
                    new ManagementObjectSearcher("root\\CIMV2", query);

                var collection = 
                    search.Get();

                // When several instances are returned, the last non-null value wins.
                var value =
                    collection
                        ?.OfType<ManagementObject>()
                        ?.Select(x => x[property]?.ToString())
                        ?.LastOrDefault(x => x != null);
                
                // A missing value or any failure, including a failed WMI query, yields "NotFound",
                // so callers always get a string.
                return value ?? "NotFound";
            }
            catch
            {
                return "NotFound";
            }
        }
    }
}
