/*
 * Names a boundary on a Layer and groups its BoundaryPoints and a Surface. The Create factories
 * require a non-blank name and a non-null layer and copy only layer.Id. The Layer, BoundaryPoints
 * and Surface properties therefore stay null until code inside the assembly sets them.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Brimeto.Library.Data.Core;

namespace Brimeto.FieldLink.Data
{
    public class Boundary : DataEntity
    {
        public Boundary()
        {
        }

        [JsonConstructor]
        public Boundary(Guid id)
            : base(id)
        {
        }

        public Layer Layer { get; internal set; }

        /// <summary>
        /// Public, unlike Layer, so callers can repoint the boundary by id alone; this setter does
        /// not update the Layer reference.
        /// </summary>
        public Guid LayerId { get; set; }

        public string Name { get; set; }

        public IEnumerable<BoundaryPoint> BoundaryPoints { get; internal set; }

        public Surface Surface { get; internal set; }

        public static Boundary Create(string name, Layer layer)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException($"{nameof(name)} cannot be null or whitespace", nameof(name));
            }

            if (layer == null)
            {
                throw new ArgumentNullException(nameof(layer));
            }

            return new Boundary
            {
                Name = name,
                LayerId = layer.Id,
            };
        }

        /// <summary>
        /// Runs the same checks as the overload above, plus it takes a caller-chosen id.
        /// </summary>
        public static Boundary Create(Guid id, string name, Layer layer)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException($"{nameof(name)} cannot be null or whitespace", nameof(name));
            }

            if (layer == null)
            {
                throw new ArgumentNullException(nameof(layer));
            }

            return new Boundary(id)
            {
                Name = name,
                LayerId = layer.Id,
            };
        }
    }
}
