/*
 * Stores one point of a PCF component with its owning item, size and end type. Only x, y, z and
 * end_type are written to JSON, because the internal owner, id and size are skipped by Newtonsoft,
 * which also keeps the point-to-item back-reference out of the output. Equality uses the Guid
 * given to each instance, so two points with the same coordinates still differ.
 */
using System;
using BradeLia.Net.Extensions.Primitives;
using Newtonsoft.Json;

namespace ObroLix.HELPERS.PCF
{
    public class PcfCoord
    {
        #region PROPERTIES

        internal PcfItem Owner { get; set; }
        internal Guid Id { get; set; }
        [JsonProperty("x")]
        public double? X { get; set; }
        [JsonProperty("y")]
        public double? Y { get; set; }
        [JsonProperty("z")]
        public double? Z { get; set; }
        internal double Size { get; set; }
        [JsonProperty("end_type")]
        public string EndType { get; set; }
        #endregion

        #region CONSTRUCTOR
        public PcfCoord(PcfItem owner, double xCoord, double yCoord, double zCoord, double size = -1, string endType = "None") : this()
        {
            Owner = owner;
            X = xCoord;
            Y = yCoord;
            Z = zCoord;
            Size = size;
            // The enum is fully qualified because the EndType property hides its name here; an
            // empty or unknown end type becomes "None".
            EndType endTypeEnum = ObroLix.HELPERS.PCF.EndType.None;
            if (!Enum.TryParse(endType, out endTypeEnum))
                endTypeEnum = ObroLix.HELPERS.PCF.EndType.None;

            EndType = endTypeEnum.ToString();
        }
        public PcfCoord()
        {
            Id = Guid.NewGuid();
        }


        #endregion

        #region METHODS

        #endregion

        #region OVERRIDES
        public override bool Equals(object obj)
        {
            if(obj is PcfCoord coord)
            {
                return this.Id.Equals(coord.Id);
            }

            return false;            
        }
        public override int GetHashCode()
        {
            return 2108858624 + this.Id.GetHashCode();
        }

        #endregion OVERRIDES
    }
    
}
