/*
 * Sends a snapshot of the host application, its loaded applications and the current domain's
 * assemblies as one log event. Callers fill an EnvironmentInfo through its settable properties,
 * and AddInIdInfo, ApplicationInfo and AssemblyInfo are plain holders for its entries. The event
 * derives its environment and service fields the same way API call events do, while service and
 * status are fixed to "Environment_Info".
 */
using BradeLia.Common.Products;
using BradeLia.Fab.Authentication;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace BradeLia.Logging.Analytics.DataDog
{
    /// <summary>
    /// Reports the host and add-in environment. Post also copies it as an error-level entry into
    /// the tracker on top of the stack, if there is one.
    /// </summary>
    public class EnvironmentInfoEvent : LogEnvironmentData, IDataDogLogEvent
    {
        public string service { get; } = "Environment_Info";
        public string dd_environment => BradeLiaFabRestClient.Instance?.CurrentEnvironment ?? "anonymous";
        public string dd_service => "BradeLia_" + dd_environment + "_" + BradeLiaProducts.ApplicationProduct?.Name;
        public string ddsource => dd_service;
        /// <summary>
        /// The message embeds the JSON text of the snapshot, produced by EnvironmentInfo.ToString.
        /// </summary>
        public string message => $"{CommandStack.ActionChain} >> EnvironmentInfo: {EnvironmentInfo}";
        /// <summary>
        /// ddtags and hostname have neither a setter nor an initializer, so they are always null.
        /// </summary>
        public string ddtags { get; }
        public string hostname { get; }
        public string status { get; } = "Environment_Info";
        public EnvironmentInfo EnvironmentInfo { get; set; }

        public EnvironmentInfoEvent(EnvironmentInfo environmentInfo)
        {
            // The snapshot is held by reference, so changes made to it before Post appear in what
            // is sent.
            this.EnvironmentInfo = environmentInfo;
        }

        public void Post()
        {
            DataDogClient.PostAsync(this);
            var lastResultTracker = CommandStack.LastTracker;
            lastResultTracker?.AddLog(LogStatus.Error, EnvironmentInfo.ToString());
        }
    }

    public class EnvironmentInfo
    {
        public AddInIdInfo UiApp_ActiveAddInId { get; set; }
        /// <summary>
        /// Both dictionaries start empty, so callers can add entries without creating them first.
        /// </summary>
        public Dictionary<string, ApplicationInfo> UiApp_LoadedApplications { get; set; } = new Dictionary<string, ApplicationInfo>();

        public Dictionary<string, AssemblyInfo> CurrentDomain_Assemblies { get; set ; } = new Dictionary<string, AssemblyInfo>();
        public string App_AllUsersAddinsLocation { get; set; }
        public string App_CurrentUserAddinsLocation { get; set; }
        public string App_CurrentUsersAddinsDataFolderPath { get; set; }
        public string App_RecordingJournalFilename { get; set; }

        public EnvironmentInfo()
        {
        }

        /// <summary>
        /// The text form is JSON, and it is also the form written into the tracker log.
        /// </summary>
        public override string ToString() => Serialization.SerializeOneToJson(this);
    }

    public class AddInIdInfo
    {
        public string Name { get; set; }
        public string Guid { get; set; }

        public AddInIdInfo()
        {
        }
    }
    public class ApplicationInfo
    {
        public string FullName { get; set; }

        public ApplicationInfo()
        {
        }
    }

    public class AssemblyInfo
    {
        public string FullName { get; set; }
        public string Location { get; set; }

        public AssemblyInfo()
        {
        }
    }
}
