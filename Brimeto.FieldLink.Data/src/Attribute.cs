/*
 * Stores a named, ordered value attached to one DesignPoint, which it references only by
 * DesignPointId. Both Create overloads require a name with at least one non-whitespace character
 * and a non-null designPoint. The value and sequence are taken as given.
 */
using System;
using System.Text.Json.Serialization;
using Brimeto.Library.Data.Core;

namespace Brimeto.FieldLink.Data
{
    public class Attribute : DataEntity
    {
        public Attribute()
        {
        }

        [JsonConstructor]
        public Attribute(Guid id)
            : base(id)
        {
        }

        /// <summary>
        /// Settable only inside the assembly but included in JSON, so deserialization restores the
        /// link to the owning point.
        /// </summary>
        [JsonInclude]
        public Guid DesignPointId { get; internal set; }

        public string Name { get; set; }

        /// <summary>
        /// No range is enforced; any int is accepted, including negative or repeated values.
        /// </summary>
        public int Sequence { get; set; }

        public string Value { get; set; }

        public static Attribute Create(string name, string value, int sequence, DesignPoint designPoint)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException($"{nameof(name)} cannot be null or whitespace", nameof(name));
            }

            if (designPoint == null)
            {
                throw new ArgumentNullException(nameof(designPoint));
            }

            return new Attribute
            {
                Name = name,
                Value = value,
                Sequence = sequence,
                DesignPointId = designPoint.Id,
            };
        }

        /// <summary>
        /// Uses the same validation as the overload above, with the supplied id given to the base
        /// constructor.
        /// </summary>
        public static Attribute Create(Guid id, string name, string value, int sequence, DesignPoint designPoint)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException($"{nameof(name)} cannot be null or whitespace", nameof(name));
            }

            if (designPoint == null)
            {
                throw new ArgumentNullException(nameof(designPoint));
            }

            return new Attribute(id)
            {
                Name = name,
                Value = value,
                Sequence = sequence,
                DesignPointId = designPoint.Id,
            };
        }
    }
}
