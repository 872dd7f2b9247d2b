/*
 * Holds a snapshot of loaded applications, the active add-in id, domain assemblies and several
 * folder and journal paths, and turns it into text through Serialization.SerializeOneToJson. The
 * dictionaries start empty, so callers can add entries without a null check.
 */
using BradeLia.Fab.Authentication;
using System;
using System.Collections.Generic;

namespace BradeLia.Logging.Analytics.DataDog
{
    public class EnvironmentInfo
    {
        public Dictionary<string, ApplicationInfo> UiApp_LoadedApplications { get; set; } = new Dictionary<string, ApplicationInfo>();
        public AddInIdInfo UiApp_ActiveAddInId { get; set; }
        /// <summary>
        /// Keyed by string: Add with a key that is already present throws, while the indexer
        /// overwrites the existing entry.
        /// </summary>
        public Dictionary<string, AssemblyInfo> CurrentDomain_Assemblies { get; set; } = new Dictionary<string, AssemblyInfo>();
        public string App_AllUsersAddinsLocation { get; set; }
        public string App_CurrentUserAddinsLocation { get; set; }
        public string App_CurrentUsersAddinsDataFolderPath { get; set; }
        public string App_RecordingJournalFilename { get; set; }


        public override string ToString()
        {
            return Serialization.SerializeOneToJson(this);
        }
    }
    public class AddInIdInfo
    {
        public string Name { get; set; }
        public string Guid { get; set; }
    }
    public class ApplicationInfo
    {
        public string FullName { get; set; }
    }

    public class AssemblyInfo
    {
        public string FullName { get; set; }
        public string Location { get; set; }
    }
}
