/*
 * Reads the processor id and the baseboard serial number through WMI once, when the class is first
 * used, and keeps them as static values.
 */
using System.Linq;
using System.Management;

namespace BradeLia.Fab.Authentication
{
    internal class MachineData
    {
        /// <summary>
        /// Gets the CPU unique identifier.
        /// </summary>
        private static string getProcessorID() => getManagementObjectInfo("SELECT * FROM Win32_Processor", "ProcessorId");

        private static string getMotherboardSerialNumber() => getManagementObjectInfo("SELECT * FROM Win32_Baseboard", "SerialNumber");

        private static string getManagementObjectInfo(string query, string property)
        {
            try
            {
                var mbs = new ManagementObjectSearcher("root\\CIMV2", query);
                // Several instances can match; the last non-null value wins, and no match or any
                // failure gives "NotFound".
                var info = mbs.Get()?.OfType<ManagementObject>()?.Select(x => x[property]?.ToString())?.LastOrDefault(x => x != null);
                if (info == null)
                    info = "NotFound";

                return info;

            }
            catch
            {
                return "NotFound";
            }
        }

        public static string ProcessorID { get; } = getProcessorID();
        public static string SerialNumber { get; } = getMotherboardSerialNumber();
    }
}
