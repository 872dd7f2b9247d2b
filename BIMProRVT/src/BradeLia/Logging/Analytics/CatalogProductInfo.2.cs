/*
 * Data shapes for analytics payloads, most of them snapshots of the machine's network state read
 * through System.Net.NetworkInformation. Constructing NetworkInfo drives the whole snapshot: it
 * builds one IPGlobalInfo for host-wide settings and IPv4/IPv6 counters, then one
 * NetworkInterfaceInfo per adapter, which in turn builds that adapter's IPStatisticsInfo and
 * IPPropertiesInfo. In the network types every value is read once inside a constructor and copied
 * into plain properties, so a snapshot never refreshes itself and must be rebuilt to see new
 * counters. CatalogProductInfo maps name/count pairs onto nullable fields, while ManageSpoolsInfo
 * and ModelProjectInfo are plain settable property bags.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BradeLia.Logging.Analytics
{
	/// <summary>
	/// Counts for five fixed items. Each property stays null unless the constructor finds a
	/// matching name, and NullValueHandling.Ignore then leaves that key out of the JSON entirely
	/// instead of writing null.
	/// </summary>
	public class CatalogProductInfo
	{
		/// <summary>
		/// The serialized key is the attribute's string, not the C# property name, so renaming the
		/// property does not change the JSON but editing the string does.
		/// </summary>
		[JsonProperty("1/4\" Bang-It", NullValueHandling = NullValueHandling.Ignore)]
		public int? BangIt_1_4 { get; set; }

		[JsonProperty("3/8\" Bang-It", NullValueHandling = NullValueHandling.Ignore)]
		public int? BangIt_3_8 { get; set; }

		[JsonProperty("1/2\" Bang-It", NullValueHandling = NullValueHandling.Ignore)]
		public int? BangIt_1_2 { get; set; }

		[JsonProperty("5/8\" Bang-It", NullValueHandling = NullValueHandling.Ignore)]
		public int? BangIt_5_8 { get; set; }

		[JsonProperty("3/4\" Bang-It", NullValueHandling = NullValueHandling.Ignore)]
		public int? BangIt_3_4 { get; set; }

		/// <summary>
		/// Takes (name, count) pairs. A null collection, or a pair whose name is null, throws
		/// NullReferenceException before any later pairs are read.
		/// </summary>
		public CatalogProductInfo(IEnumerable<System.Tuple<string ,int>> collection)
		{
			foreach(var item in collection)
			{
				// The incoming name is lower-cased and all labels are lower-case, so the case of
				// the input does not matter. Names matching no label are skipped silently. If the
				// same label appears twice, the later pair's count overwrites the earlier one:
				// counts 2 then 5 leave 5.
				switch(item.Item1.ToLower())
				{
					case "1/4\" bang-it+":
						BangIt_1_4 = item.Item2;
						break;
					case "3/8\" bang-it+":
						BangIt_3_8 = item.Item2;
						break;
					case "1/2\" bang-it+":
						BangIt_1_2 = item.Item2;
						break;
					case "5/8\" bang-it+":
						BangIt_5_8 = item.Item2;
						break;
					case "3/4\" bang-it+":
						BangIt_3_4 = item.Item2;
						break;
				}
			}
		}
	}

	/// <summary>
	/// Flat bag of settings flags and view counts grouped by prefix. All members are value types,
	/// so anything not set serializes as false or 0 rather than being omitted.
	/// </summary>
	public class ManageSpoolsInfo
	{
		public bool UploadSettings_FamilySubComponents { get; set; }
		public bool UploadSettings_FabricationPartAncillaries { get; set; }
		public bool UploadSettings_HangerCuts { get; set; }
		public bool AssignPackage { get; set; }
		public bool ColumnFilterSetting_IsSpoolTemplateColumnVisible { get; set; }
		public bool ColumnFilterSetting_IsAreaColumnVisible { get; set; }
		public bool ColumnFilterSetting_IsHasSheetColumnVisible { get; set; }
		public bool ColumnFilterSetting_IsHasPdfColumnVisible { get; set; }
		public bool ColumnFilterSetting_IsPdfPathColumnVisible { get; set; }
		public bool ColumnFilterSetting_IsMAJPathColumnVisible { get; set; }
		public bool ColumnFilterSetting_IsPrintSettingsColumnVisible { get; set; }
		public bool ColumnFilterSetting_IsUploadedDateTimeColumnVisible { get; set; }
		public bool ColumnFilterSetting_IsServerStatusColumnVisible { get; set; }
		public bool ColumnFilterSetting_IsWorkFlowColumnVisible { get; set; }
		public bool ColumnFilterSetting_IsPercentCompleteColumnVisible { get; set; }
		public bool ColumnFilterSetting_IsDueDateColumnVisible { get; set; }
		public bool ColumnFilterSetting_IsFabCompletedOnColumnVisible	{ get; set; }
		public bool ColumnFilterSetting_IsFpBudgetColumnVisible	{ get; set; }
		public bool ColumnFilterSetting_IsHoursLeftColumnVisible { get; set; }
		public bool ColumnFilterSetting_IsEstimatedHoursColumnVisible { get; set; }
		public bool ColumnFilterSetting_IsWorkItemsColumnVisible { get; set; }
		public bool Titleblock_CustomTitleblock { get; set; }
		public bool Titleblock_PickAreaActive { get; set; }
		/// <summary>
		/// Counts of views by kind, not flags; they default to 0.
		/// </summary>
		public int ViewCount_Isomentric { get; set; }
		public int ViewCount_Plan { get; set; }
		public int ViewCount_Elevation { get; set; }
		public bool DimensionSettings_Angle { get; set; }
		public bool DimensionSettings_Rotation { get; set; }
		public bool DimensionSettings_Hangers { get; set; }
		public bool DimensionSettings_OverallRuns { get; set; }
		public bool DimensionSettings_OveralEdgeToEdge { get; set; }
		public bool DimensionSettings_RollingOffsets { get; set; }
		public bool DimensionSettings_Straights { get; set; }
		public bool DimensionSettings_PipeOlets { get; set; }
		public bool DimensionSettings_DuctOffSets { get; set; }
		public bool DimensionSettings_DuctTaps { get; set; }
		public bool SpoolSheetSettings_ShowBOM { get; set; }
		public bool SpoolSheetSettings_ShowCutList { get; set; }
		public bool SpoolSheetSettings_ShowJointTreacking { get; set; }
		public bool SpoolSheetSettings_ConduitScheduleSettings { get; set; }
		public bool SpoolSheetSettings_OtherTabSettings { get; set; }
	}

	/// <summary>
	/// All strings default to null and nothing here validates or formats them.
	/// </summary>
	public class ModelProjectInfo
	{
		public string Name { get; set; }
		public string Number { get; set; }
		public string Status { get; set; }
		public string IssueDate { get; set; }
		public string ClientName { get; set; }
		public string OrganizationName { get; set; }
		public string OrganizationDescription { get; set; }
		public string BuildingName { get; set; }
		public string Address { get; set; }
	}

	/// <summary>
	/// Root of the network snapshot; everything under it is captured when this object is
	/// constructed.
	/// </summary>
	public class NetworkInfo
	{	
		public IPGlobalInfo IPGlobalInfo { get; set; }

		public List<NetworkInterfaceInfo> NetworkInterfacesInfo { get; set; }

		/// <summary>
		/// Builds the global info first, then wraps the interfaces in the order
		/// GetAllNetworkInterfaces returns them.
		/// </summary>
		public NetworkInfo()
		{
			// Filled in a local list and assigned at the end, so NetworkInterfacesInfo stays null
			// until every interface is wrapped; if any wrapper throws, the whole constructor
			// fails.
			List<NetworkInterfaceInfo> networks = new List<NetworkInterfaceInfo>();
			
			System.Net.NetworkInformation.NetworkInterface[] networkInterfaces = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();

			IPGlobalInfo = new IPGlobalInfo();

			foreach(var interfae in networkInterfaces)
			{
				networks.Add(new NetworkInterfaceInfo(interfae));
			}
			NetworkInterfacesInfo = networks;
		}
	}

	/// <summary>
	/// Per-adapter DNS settings and address lists, stored as text for serialization.
	/// </summary>
	public class IPPropertiesInfo
	{
		public string DNSSuffix { get; set; }

		public bool IsDNSEnabled { get; set; }

		public bool IsDynamicDnsEnabled { get; set; }

		/// <summary>
		/// The initializers give empty lists, and AssignAddresses then replaces all three, so an
		/// adapter with no addresses of a kind ends up with an empty list, never null.
		/// </summary>
		public List<string> DNSAddresses { get; set; } = new List<string>();

		public List<string> GatewayAddresses { get; set; } = new List<string>();

		public List<string> DHCPAddresses { get; set; } = new List<string>();

		public IPPropertiesInfo(System.Net.NetworkInformation.IPInterfaceProperties ipProperties)
		{
			IsDNSEnabled = ipProperties.IsDnsEnabled;
			IsDynamicDnsEnabled = ipProperties.IsDynamicDnsEnabled;
			DNSSuffix = ipProperties.DnsSuffix;
			AssignAddresses(ipProperties);	
		}

		/// <summary>
		/// Converts each address to its text form. Gateways go through their Address member because
		/// that collection holds gateway information objects rather than bare addresses.
		/// </summary>
		void AssignAddresses(System.Net.NetworkInformation.IPInterfaceProperties ipProperties)
		{
			var dnsList = new List<string>();
			var gatewaysList = new List<string>();
			var dhcpList = new List<string>();

			foreach(var dnsAddress in ipProperties.DnsAddresses)
			{
				dnsList.Add(dnsAddress.ToString());
			}

			foreach(var address in ipProperties.GatewayAddresses)
			{
				gatewaysList.Add(address.Address.ToString());
			}

			foreach(var dhcpAddress in ipProperties.DhcpServerAddresses)
			{
				dhcpList.Add(dhcpAddress.ToString());
			}

			DNSAddresses = dnsList;
			GatewayAddresses = gatewaysList;	
			DHCPAddresses = dhcpList;
		}		
	}

	/// <summary>
	/// Host-wide IP counters for one address family, copied from the framework statistics object.
	/// </summary>
	public class IPGlobalStatisticsInfo
	{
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
		/// Holds the count of received packets with an unknown protocol, as the constructor's last
		/// assignment shows; renaming it changes the serialized key.
		/// </summary>
		public long DefaulReceivedPacketsWithUnknownProtocoltTtl { get; set; }

		/// <summary>
		/// Plain field-by-field copy. The long properties keep the 64-bit counters without
		/// narrowing.
		/// </summary>
		public IPGlobalStatisticsInfo(System.Net.NetworkInformation.IPGlobalStatistics globalStatistics)
		{
			DefaultTtl = globalStatistics.DefaultTtl;
			OutputPacketsDiscarded = globalStatistics.OutputPacketsDiscarded;
			OutputPacketsWithNoRoute = globalStatistics.OutputPacketsWithNoRoute;
			OutputPacketRoutingDiscards = globalStatistics.OutputPacketRoutingDiscards;
			OutputPacketRequests = globalStatistics.OutputPacketRequests;
			ReceivedPacketsForwarded = globalStatistics.ReceivedPacketsForwarded;
			ReceivedPacketsDelivered = globalStatistics.ReceivedPacketsDelivered;
			ReceivedPacketsDiscarded = globalStatistics.ReceivedPacketsDiscarded;
			PacketReassemblyTimeout = globalStatistics.PacketReassemblyTimeout;
			PacketReassembliesRequired = globalStatistics.PacketReassembliesRequired;
			PacketsReassembled = globalStatistics.PacketsReassembled;
			PacketsFragmented = globalStatistics.PacketsFragmented;
			PacketFragmentFailures = globalStatistics.PacketFragmentFailures;
			ForwardingEnabled = globalStatistics.ForwardingEnabled;
			NumberOfInterfaces = globalStatistics.NumberOfInterfaces;
			NumberOfRoutes = globalStatistics.NumberOfRoutes;
			NumberOfIPAddresses = globalStatistics.NumberOfIPAddresses;
			ReceivedPacketsWithAddressErrors = globalStatistics.ReceivedPacketsWithAddressErrors;
			ReceivedPacketsWithHeadersErrors = globalStatistics.ReceivedPacketsWithHeadersErrors;
			DefaulReceivedPacketsWithUnknownProtocoltTtl = globalStatistics.ReceivedPacketsWithUnknownProtocol;
		}
	}

	/// <summary>
	/// Host-wide IP settings plus separate IPv4 and IPv6 counters.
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
			// Both statistics objects are fetched before any property is set, so a failure there
			// leaves no partly filled object.
			var globalProperties = System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties();

			var iPV4GlobalStatistics = globalProperties.GetIPv4GlobalStatistics();
			var iPV6GlobalStatistics = globalProperties.GetIPv6GlobalStatistics();

			DhcpScopeName = globalProperties.DhcpScopeName;

			DomainName = globalProperties.DomainName;

			HostName = globalProperties.HostName;

			IsWinsProxy = globalProperties.IsWinsProxy;

			// Stored as the enum member's name, such as Hybrid, rather than its number;
			// Enum.GetName returns null for a value with no named member.
			NodeType = System.Enum.GetName(typeof(System.Net.NetworkInformation.NetBiosNodeType), globalProperties.NodeType);

			// IPv4 and IPv6 use the same wrapper type, so both have identical shapes and differ
			// only in their source.
			IPV4Statistics = new IPGlobalStatisticsInfo(iPV4GlobalStatistics);

			IPV6Statistics = new IPGlobalStatisticsInfo(iPV6GlobalStatistics);
		}
	}

	/// <summary>
	/// Traffic counters for a single adapter, copied from its IPInterfaceStatistics.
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

		public IPStatisticsInfo(System.Net.NetworkInformation.IPInterfaceStatistics ipStatistics)
		{
			OutputQueueLength = ipStatistics.OutputQueueLength;
			BytesReceived = ipStatistics.BytesReceived;
			BytesSent = ipStatistics.BytesSent;
			UnicastPacketsSent = ipStatistics.UnicastPacketsSent;
			UnicastPacketsReceived = ipStatistics.UnicastPacketsReceived;
			NonUnicastPacketsSent = ipStatistics.NonUnicastPacketsSent;
			NonUnicastPacketsReceived = ipStatistics.NonUnicastPacketsReceived;
			IncomingPacketsDiscarded = ipStatistics.IncomingPacketsDiscarded;
			IncomingPacketsWithErrors = ipStatistics.IncomingPacketsWithErrors;
			IncomingUnknownProtocolPackets = ipStatistics.IncomingUnknownProtocolPackets;
		}
	}

	/// <summary>
	/// One adapter's identity, state and counters; its nested IP objects are built in the
	/// constructor.
	/// </summary>
	public class NetworkInterfaceInfo
	{
		public string Id { get; set; }
		
		public string Name { get; set; }
		
		public string Description { get; set; }

		public string MAC { get; set; }

		public string InterfaceType { get; set; }

		public string OperationalStatus { get; set; }

		public long Speed { get; set; }

		public bool SupportsMulticast { get; set; } 
		
		public bool IsReceiveOnly { get; set; }

		public IPStatisticsInfo IPStatistics { get; set; }

		public IPPropertiesInfo IPPropertiesInfo { get; set; }

		/// <summary>
		/// Statistics and properties are fetched first, and the nested wrappers are built from them
		/// last.
		/// </summary>
		public NetworkInterfaceInfo(System.Net.NetworkInformation.NetworkInterface networkInterface)
		{
			var ipStatistics = networkInterface.GetIPStatistics();
			var ipProperties = networkInterface.GetIPProperties();

			Id = networkInterface.Id;
			Name = networkInterface.Name;
			Description = networkInterface.Description;
			MAC = GetMACAdress(networkInterface);
			Speed = networkInterface.Speed;
			SupportsMulticast = networkInterface.SupportsMulticast;
			IsReceiveOnly = networkInterface.IsReceiveOnly;
			// Interface type and operational status are stored as enum names for readable JSON.
			InterfaceType = System.Enum.GetName(typeof(System.Net.NetworkInformation.NetworkInterfaceType), networkInterface.NetworkInterfaceType);
			OperationalStatus = System.Enum.GetName(typeof(System.Net.NetworkInformation.OperationalStatus), networkInterface.OperationalStatus);
			IPStatistics = new IPStatisticsInfo(ipStatistics);
			IPPropertiesInfo = new IPPropertiesInfo(ipProperties);
		}

		/// <summary>
		/// Formats the hardware address as two upper-case hex digits per byte joined by hyphens, so
		/// bytes 0x00, 0x1A, 0xFF give "00-1A-FF". The hyphen is skipped after the last byte, and
		/// an adapter with no hardware address gives an empty string.
		/// </summary>
		static string GetMACAdress(System.Net.NetworkInformation.NetworkInterface networkInterface)
		{
			string result = "";
			var bytes = networkInterface.GetPhysicalAddress().GetAddressBytes();
			for(int i = 0; i < bytes.Length; i++)
			{
				result += string.Format("{0}", bytes[i].ToString("X2"));
				if(i != bytes.Length - 1)
				{
					result += "-";
				}
			}
			return result;
		}
	}

}
