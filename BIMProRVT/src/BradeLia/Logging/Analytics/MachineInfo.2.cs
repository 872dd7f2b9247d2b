/*
 * Captures the login as user@domain, the machine name and the OS version once, in a single shared
 * instance created at type initialisation.
 */
using System;
using System.Management;

namespace BradeLia.Logging.Analytics
{
    public class MachineInfo
    {
        public static MachineInfo Instance { get; } = new MachineInfo();

        public string WindowsLogin { get; } = $"{Environment.UserName}@{Environment.UserDomainName}";
        public string MachineName { get; } = Environment.MachineName;
        public string OSVersion { get; } = Environment.OSVersion.ToString();
    }
}
