/*
 * Copies the details of one network adapter into plain settable properties. Enums are turned into
 * their names, and the IP statistics and properties are wrapped in their own info types, so the
 * whole object can be serialized.
 */
using System;
using System.Net.NetworkInformation;

namespace BradeLia.Logging.Analytics
{
    public class NetworkInterfaceInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string MAC { get; set; }
        public string InterfaceType { get; set; }
        public string OperationalStatus { get; set; }
        /// <summary>
        /// Copied from NetworkInterface.Speed, which reports bits per second.
        /// </summary>
        public long Speed { get; set; }
        public bool SupportsMulticast { get; set; }
        public bool IsReceiveOnly { get; set; }
        public IPStatisticsInfo IPStatistics { get; set; }
        public IPPropertiesInfo IPPropertiesInfo { get; set; }

        public NetworkInterfaceInfo(NetworkInterface networkInterface)
        {
            // Both IP queries run before any property is set, so if either one throws, the
            // constructor fails and no partly filled object is returned.
            var ipStats = networkInterface.GetIPStatistics();
            var ipProps = networkInterface.GetIPProperties();

            Id = networkInterface.Id;
            Name = networkInterface.Name;
            Description = networkInterface.Description;
            MAC = GetMACAdress(networkInterface);
            Speed = networkInterface.Speed;
            SupportsMulticast = networkInterface.SupportsMulticast;
            IsReceiveOnly = networkInterface.IsReceiveOnly;
            // Enum.GetName gives the member name, such as "Ethernet", or null for a value the enum
            // does not define.
            InterfaceType = Enum.GetName(typeof(NetworkInterfaceType), networkInterface.NetworkInterfaceType);
            OperationalStatus = Enum.GetName(typeof(OperationalStatus), networkInterface.OperationalStatus);
            IPStatistics = new IPStatisticsInfo(ipStats);
            IPPropertiesInfo = new IPPropertiesInfo(ipProps);
        }

        private static string GetMACAdress(NetworkInterface networkInterface)
        {
            var mac = "";
            // Each byte becomes two uppercase hex digits with "-" between bytes, so bytes 0x00,
            // 0x1A, 0x2B give "00-1A-2B". An empty address gives an empty string.
            var macBytes = networkInterface.GetPhysicalAddress().GetAddressBytes();
            for (int i = 0; i < macBytes.Length; i++)
            {

                mac += string.Format("{0}", macBytes[i].ToString("X2"));
                if (i != macBytes.Length - 1)
                {
                    mac += "-";
                }
            }
            return mac;
        }
    }
}
