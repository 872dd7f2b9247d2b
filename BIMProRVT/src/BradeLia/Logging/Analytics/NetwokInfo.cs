/*
 * Takes a one-time snapshot of the machine's network state through System.Net.NetworkInformation
 * and stores it in plain objects with settable properties. Constructing NetworkInfo does all the
 * work: it builds IPGlobalInfo, which reads host-wide properties and wraps the IPv4 and IPv6
 * statistics, then wraps every network interface the system reports. IPPropertiesInfo turns an
 * interface's address collections into string lists, and IPStatisticsInfo copies per-interface
 * counters. Values are read once in constructors and never refreshed, so a later change on the
 * machine needs a new instance.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace BradeLia.Logging.Analytics;

public class NetworkInfo
{
    public IPGlobalInfo IPGlobalInfo { get; set; }
    public List<NetworkInterfaceInfo> NetworkInterfacesInfo { get; set; }

    /// <summary>
    /// Global information is read before the interfaces are enumerated; each interface becomes one
    /// NetworkInterfaceInfo in the order the system returns them, and an empty array yields an
    /// empty list.
    /// </summary>
    public NetworkInfo()
    {
        var list = new List<NetworkInterfaceInfo>();
        // The interface list is fetched once here, so interfaces that appear afterwards are not
        // included.
        var InterfaceArray = NetworkInterface.GetAllNetworkInterfaces();
        this.IPGlobalInfo = new IPGlobalInfo();
        foreach (var Interface in InterfaceArray)
        {
            list.Add(new NetworkInterfaceInfo(Interface));
        }
        this.NetworkInterfacesInfo = list;
    }
}

public class IPPropertiesInfo
{
    //These properties require a lot of special consideration when collecting them https://docs.microsoft.com/en-us/dotnet/api/system.net.networkinformation.ipinterfaceproperties?view=netframework-4.7.2
    public List<string> DNSAddresses { get; set; } = new List<string>();
    /// <summary>
    /// These initial empty lists are always replaced by AssignAddresses, which the constructor
    /// calls.
    /// </summary>
    public List<string> GatewayAddresses { get; set; } = new List<string>();
    public List<string> DHCPAddresses { get; set; } = new List<string>();

    public string DNSSuffix { get; set; }
    public bool IsDNSEnabled { get; set; }
    public bool IsDynamicDnsEnabled { get; set; }

    /// <summary>
    /// Copies the DNS flags and suffix directly, then converts the three address collections to
    /// strings.
    /// </summary>
    public IPPropertiesInfo(IPInterfaceProperties ipProperties)
    {
        this.IsDNSEnabled = ipProperties.IsDnsEnabled;
        this.IsDynamicDnsEnabled = ipProperties.IsDynamicDnsEnabled;
        this.DNSSuffix = ipProperties.DnsSuffix;
        AssignAddresses(ipProperties);
    }
    /// <summary>
    /// Builds each list locally and assigns all three at the end; an interface with no addresses of
    /// a kind leaves that list empty rather than null.
    /// </summary>
    private void AssignAddresses(IPInterfaceProperties ipProperties)
    {
        
        var dns = new List<string>();
        var gateway = new List<string>();
        var dhcp = new List<string>();

        // Order within each list follows the collection the system returns.
        foreach (var address in ipProperties.DnsAddresses)
        {
            dns.Add(address.ToString());
        }
        foreach (var address in ipProperties.GatewayAddresses)
        {
            // Gateway entries wrap their address in a GatewayIPAddressInformation, so .Address is
            // read first, while DNS and DHCP entries are IPAddress values and are stringified
            // directly.
            gateway.Add(address.Address.ToString());
        }
        foreach (var address in ipProperties.DhcpServerAddresses)
        {
            dhcp.Add(address.ToString());
        }
        this.DNSAddresses = dns;
        this.GatewayAddresses = gateway;
        this.DHCPAddresses = dhcp;
    }
}
/// <summary>
/// Copies one address family's host-wide IP counters field by field; IPGlobalInfo creates one
/// instance for IPv4 and one for IPv6.
/// </summary>
public class IPGlobalStatisticsInfo
{
    //Several of the values such as time are not serializable
    public int DefaultTtl { get; set; }
    public long OutputPacketsDiscarded { get; set; }
    public long OutputPacketsWithNoRoute { get; set; }
    public long OutputPacketRoutingDiscards { get; set; }
    public long OutputPacketRequests { get; set; }
    public long ReceivedPacketsForwarded { get; set; }
    public long ReceivedPacketsDelivered { get; set; }
    public long ReceivedPacketsDiscarded { get; set; }
    public long PacketReassemblyTimeout { get; set; }
    public long PacketReassembliesRequired { get; set; }
    public long PacketsReassembled { get; set; }
    public long PacketsFragmented { get; set; }
    public long PacketFragmentFailures { get; set; }
    public bool ForwardingEnabled { get; set; }
    public int NumberOfInterfaces { get; set; }
    public int NumberOfRoutes { get; set; }
    public int NumberOfIPAddresses { get; set; }
    public long ReceivedPacketsWithAddressErrors { get; set; }
    public long ReceivedPacketsWithHeadersErrors { get; set; }
    /// <summary>
    /// Filled from ReceivedPacketsWithUnknownProtocol in the constructor.
    /// </summary>
    public long DefaulReceivedPacketsWithUnknownProtocoltTtl { get; set; }

    /// <summary>
    /// Counter properties are long to match the source values, while DefaultTtl and the three
    /// Number counts are int.
    /// </summary>
    public IPGlobalStatisticsInfo(IPGlobalStatistics globalStatistics)
    {
        this.DefaultTtl = globalStatistics.DefaultTtl;
        this.OutputPacketsDiscarded = globalStatistics.OutputPacketsDiscarded;
        this.OutputPacketsWithNoRoute = globalStatistics.OutputPacketsWithNoRoute;
        this.OutputPacketRoutingDiscards = globalStatistics.OutputPacketRoutingDiscards;
        this.OutputPacketRequests = globalStatistics.OutputPacketRequests;
        this.ReceivedPacketsForwarded = globalStatistics.ReceivedPacketsForwarded;
        this.ReceivedPacketsDelivered = globalStatistics.ReceivedPacketsDelivered;
        this.ReceivedPacketsDiscarded = globalStatistics.ReceivedPacketsDiscarded;
        this.PacketReassemblyTimeout = globalStatistics.PacketReassemblyTimeout;
        this.PacketReassembliesRequired = globalStatistics.PacketReassembliesRequired;
        this.PacketsReassembled = globalStatistics.PacketsReassembled;
        this.PacketsFragmented = globalStatistics.PacketsFragmented;
        this.PacketFragmentFailures = globalStatistics.PacketFragmentFailures;
        this.ForwardingEnabled = globalStatistics.ForwardingEnabled;
        this.NumberOfInterfaces = globalStatistics.NumberOfInterfaces;
        this.NumberOfRoutes = globalStatistics.NumberOfRoutes;
        this.NumberOfIPAddresses = globalStatistics.NumberOfIPAddresses;
        this.ReceivedPacketsWithAddressErrors = globalStatistics.ReceivedPacketsWithAddressErrors;
        this.ReceivedPacketsWithHeadersErrors = globalStatistics.ReceivedPacketsWithHeadersErrors;
        this.DefaulReceivedPacketsWithUnknownProtocoltTtl = globalStatistics.ReceivedPacketsWithUnknownProtocol;
        
    }
}
/// <summary>
/// Host-wide IP settings plus both address families' statistics, all captured when the constructor
/// runs.
/// </summary>
public class IPGlobalInfo
{
    public string DhcpScopeName { get; set; }
    public string DomainName { get; set; }
    public string HostName { get; set; }
    public bool IsWinsProxy { get; set; }
    public string NodeType { get; set; }
    public IPGlobalStatisticsInfo IPV4Statistics { get; set; }
    public IPGlobalStatisticsInfo IPV6Statistics { get; set; }

    public IPGlobalInfo()
    {
        // One IPGlobalProperties instance supplies the host values and both statistics objects,
        // which are wrapped after the plain fields are copied.
        var ipProperties = IPGlobalProperties.GetIPGlobalProperties();
        var _IPV4Statistics = ipProperties.GetIPv4GlobalStatistics();
        var _IPV6Statistics = ipProperties.GetIPv6GlobalStatistics();
        this.DhcpScopeName = ipProperties.DhcpScopeName;
        this.DomainName = ipProperties.DomainName;
        this.HostName = ipProperties.HostName;
        this.IsWinsProxy = ipProperties.IsWinsProxy;
        // Stores the enum member name as text; Enum.GetName returns null when the value matches no
        // defined NetBiosNodeType member.
        this.NodeType = Enum.GetName(typeof(NetBiosNodeType), ipProperties.NodeType);
        this.IPV4Statistics = new IPGlobalStatisticsInfo(_IPV4Statistics);
        this.IPV6Statistics = new IPGlobalStatisticsInfo(_IPV6Statistics);
    }
}

/// <summary>
/// Copies ten per-interface counters from IPInterfaceStatistics; nothing here refreshes them after
/// construction.
/// </summary>
public class IPStatisticsInfo
{
	public long OutputQueueLength { get; set; }
	public long BytesSent { get; set; }
    public long BytesReceived { get; set; }

    public long UnicastPacketsSent { get; set; }
    public long UnicastPacketsReceived { get; set; }
    public long NonUnicastPacketsSent { get; set; }
    public long NonUnicastPacketsReceived { get; set; }
    public long IncomingUnknownProtocolPackets { get; set; }
    public long IncomingPacketsDiscarded { get; set; }
    public long IncomingPacketsWithErrors { get; set; }

    public IPStatisticsInfo(IPInterfaceStatistics ipStatistics)
    {
		this.OutputQueueLength = ipStatistics.OutputQueueLength;
		this.BytesReceived = ipStatistics.BytesReceived;
        this.BytesSent = ipStatistics.BytesSent;
        this.UnicastPacketsSent = ipStatistics.UnicastPacketsSent;
        this.UnicastPacketsReceived = ipStatistics.UnicastPacketsReceived;
        this.NonUnicastPacketsSent = ipStatistics.NonUnicastPacketsSent;
        this.NonUnicastPacketsReceived = ipStatistics.NonUnicastPacketsReceived;
        this.IncomingPacketsDiscarded = ipStatistics.IncomingPacketsDiscarded;
        this.IncomingPacketsWithErrors = ipStatistics.IncomingPacketsWithErrors;
        this.IncomingUnknownProtocolPackets = ipStatistics.IncomingUnknownProtocolPackets;
    }
}
