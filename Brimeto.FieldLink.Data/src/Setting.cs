/*
 * Has the same shape as Metadata, a name and value pair under INameValueEntity, but is a separate
 * entity type.
 */
using System;
using System.Text.Json.Serialization;
using Brimeto.Library.Data.Core;

namespace Brimeto.FieldLink.Data
{
    public class Setting : DataEntity, INameValueEntity
    {
        public Setting()
        {
        }

        [JsonConstructor]
        public Setting(Guid id)
            : base(id)
        {
        }

        public string Name { get; set; }

        public string Value { get; set; }
    }
}
