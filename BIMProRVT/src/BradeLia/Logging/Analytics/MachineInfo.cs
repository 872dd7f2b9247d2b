/*
 * Reads the user as user@domain, the machine name and the OS version when an instance is
 * constructed. Instance holds one copy, created when the type is initialized.
 */
using System;
using System.Net.NetworkInformation;

namespace BradeLia.Logging.Analytics
{
    public class MachineInfo
    {
        public string WindowsLogin { get; } = $"{Environment.UserName}@{Environment.UserDomainName}";
        public string MachineName { get; } = Environment.MachineName;
        public string OSVersion { get; } = Environment.OSVersion.ToString();

        public MachineInfo()
        {
        }

        public static MachineInfo Instance { get; } = new MachineInfo();
    }
}
