/*
 * Holds settings stored through ISettingsXML: a version, per-content overrides and saved parameter
 * sets, where each ContentItem points at one parameter set by its Guid key.
 */
using BradeLia.XMLSettings;
using System;
using System.Collections.Generic;

namespace ContentManager.Settings
{
    public class ContentManagerSettings: ISettingsXML
    {
        public BRADELIA_Version SettingsVersion { get; set; }
        public List<ContentItem> ContentOverrides { get; set; } = new List<ContentItem>();
        public List<ParameterSet> ParameterSets { get; set; } = new List<ParameterSet>();
    }

    public class ContentItem : IContentKey
    {
        public string ContentKey { get; set; }
        public string ContentName { get; set; }
        public Guid ParameterSetKey { get; set; }

        public ContentItem() { }

        public ContentItem(IContentItem contentItem) 
        {
            this.ContentKey = contentItem.ContentKey;
            this.ContentName = contentItem.ContentName;
            // New items start on the default set, whose key is Guid.Empty.
            this.ParameterSetKey = ParameterSet.Default.Key;
        }

        public override bool Equals(object obj)
        {
            ContentItem item = obj as ContentItem;

            // Identity is ContentKey alone, so entries that differ only in name or parameter set
            // count as duplicates.
            return item != null && ContentKey == item.ContentKey;
        }

        public override int GetHashCode()
        {
            return 1025375889 + EqualityComparer<string>.Default.GetHashCode(ContentKey);
        }
    }
}
