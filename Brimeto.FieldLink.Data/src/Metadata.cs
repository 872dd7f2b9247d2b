/*
 * A plain name and value pair, kept as a DataEntity and exposed through INameValueEntity; neither
 * field is validated.
 */
using System;
using System.Text.Json.Serialization;
using Brimeto.Library.Data.Core;

namespace Brimeto.FieldLink.Data
{
    public class Metadata : DataEntity, INameValueEntity
    {
        public Metadata()
        {
        }

        [JsonConstructor]
        public Metadata(Guid id)
            : base(id)
        {
        }

        public string Name { get; set; }

        public string Value { get; set; }
    }
}
