/*
 * Holds a string payload for one DesignPoint, linked by DesignPointId. The Create factories
 * perform no checks, so a default designPointId or null data is stored as given. The DesignPoint
 * navigation property stays null.
 */
using System;
using System.Text.Json.Serialization;
using Brimeto.Library.Data.Core;

namespace Brimeto.FieldLink.Data
{
    public class DesignPointProperty : DataEntity
    {
        public DesignPointProperty()
        {
        }

        [JsonConstructor]
        public DesignPointProperty(Guid id)
            : base(id)
        {
        }

        public string Data { get; set; }

        public Guid DesignPointId { get; set; }

        public DesignPoint? DesignPoint { get; set; }

        /// <summary>
        /// This overload passes the id to the base constructor; the one below uses the
        /// parameterless constructor.
        /// </summary>
        public static DesignPointProperty Create(Guid id, Guid designPointId, string data)
        {
            return new DesignPointProperty(id)
            {
                DesignPointId = designPointId,
                Data = data,
            };
        }

        public static DesignPointProperty Create(Guid designPointId, string data)
        {
            return new DesignPointProperty()
            {
                DesignPointId = designPointId,
                Data = data,
            };
        }
    }
}
