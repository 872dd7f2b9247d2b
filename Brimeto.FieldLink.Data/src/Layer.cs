/*
 * Models a named layer with a visibility flag, which Boundary, DesignPoint and Station reference
 * by LayerId. Both Create factories reject a null or whitespace name and default IsVisible to
 * true.
 */
using System;
using System.Text.Json.Serialization;
using Brimeto.Library.Data.Core;

namespace Brimeto.FieldLink.Data
{
    public class Layer : DataEntity
    {
        public Layer()
        {
        }

        [JsonConstructor]
        public Layer(Guid id)
            : base(id)
        {
        }

        /// <summary>
        /// A Layer built with a constructor instead of Create starts with IsVisible false, the bool
        /// default.
        /// </summary>
        public bool IsVisible { get; set; }

        public string Name { get; set; }

        public static Layer Create(string name, bool isVisible = true)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException($"{nameof(name)} cannot be null or whitespace", nameof(name));
            }

            return new Layer
            {
                Name = name,
                IsVisible = isVisible,
            };
        }

        /// <summary>
        /// Uses the same name check as above, and passes the given id to the base constructor.
        /// </summary>
        public static Layer Create(Guid id, string name, bool isVisible = true)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException($"{nameof(name)} cannot be null or whitespace", nameof(name));
            }

            return new Layer(id)
            {
                Name = name,
                IsVisible = isVisible,
            };
        }
    }
}
