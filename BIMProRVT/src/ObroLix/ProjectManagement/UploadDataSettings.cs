/*
 * XML-serialisable settings that carry a version and a list of ViewView entries; the list starts
 * empty rather than null.
 */
using System;
using BradeLia.XMLSettings;

namespace ObroLix.ProjectManagement
{
    [Serializable]
    public class UploadDataSettings : ISettingsXML
    {
        public BRADELIA_Version SettingsVersion { get; set; }

        public System.Collections.Generic.List<ViewView> SpoolingViewViews { get; set; }
            = new System.Collections.Generic.List<ViewView>();
    }
}
