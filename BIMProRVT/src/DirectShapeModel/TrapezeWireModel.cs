/*
 * Extends WireModel with trapeze values: a bottom offset, a shift, a strut value, the tier a wire
 * starts at and how many tiers it covers. Constructors pass the shared wire data to WireModel and
 * then set the trapeze values they take. The copy constructor carries every trapeze value over,
 * and Clone uses it.
 */
using System.ComponentModel;
using System.Numerics;
using DirectShapeControl.Model;
using DirectShapeModel.Enums;
using Newtonsoft.Json;

namespace DirectShapeModel
{
    public class TrapezeWireModel : WireModel
    {
        private double offsetBot;

        #region Public Properties

        /// <summary>
        /// A plain wrapper over the backing field, with no checks on the value.
        /// </summary>
        public virtual double OffsetBot
        {
            get => offsetBot;
            set
            {
                offsetBot = value;
            }
        }

        public virtual double Shift { get; set; }

        /// <summary>
        /// DefaultValueHandling.Populate makes Json.NET fill in 0.166667 when the JSON omits Strut.
        /// An instance built in code starts at 0, because the attribute does not set the C# value.
        /// </summary>
        [DefaultValue(0.166667)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Ignore)]
        public virtual double Strut { get; set; }

        /// <summary>
        /// The tier values likewise default to 0 when they are missing from the JSON.
        /// </summary>
        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Ignore)]
        public virtual int TierCover { get; set; }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Ignore)]
        public virtual int TierStart { get; set; }

        #endregion

        #region Constructors

        public TrapezeWireModel() { }

        public TrapezeWireModel(string name, double length, string wireSize, string wireLockingDevice, string primaryAnchor, WireSecondaryAnchorTypes wireAttachment)
            : base(name, length, wireSize, wireLockingDevice, primaryAnchor, wireAttachment)
        {
        }

        public TrapezeWireModel(string name, double length, string wireSize, string wireLockingDevice, string primaryAnchor, WireSecondaryAnchorTypes wireAttachment, Vector3 point)
            : base(name, length, wireSize, wireLockingDevice, primaryAnchor, wireAttachment, point)
        {
        }

        /// <summary>
        /// Chains to the constructor without a point, so no point reaches the base and Shift stays
        /// 0.
        /// </summary>
        public TrapezeWireModel(string name, double length, string wireSize, string wireLockingDevice, string primaryAnchor, WireSecondaryAnchorTypes wireAttachment, int tierStart, int tierCover)
            : this(name, length, wireSize, wireLockingDevice, primaryAnchor, wireAttachment)
        {
            TierStart = tierStart;
            TierCover = tierCover;
        }

        /// <summary>
        /// Only this constructor forwards a diameter to WireModel. Strut and OffsetBot remain 0
        /// here, as in the other non-copy constructors.
        /// </summary>
        public TrapezeWireModel(string name, double length, string wireSize, string wireLockingDevice, string primaryAnchor, WireSecondaryAnchorTypes wireAttachment, Vector3 point,
            int tierStart, int tierCover, double shift, double diameter)
            : base(name, length, wireSize, wireLockingDevice, primaryAnchor, wireAttachment, point, diameter)
        {
            TierStart = tierStart;
            TierCover = tierCover;
            Shift = shift;
        }

        /// <summary>
        /// Copies tier values, shift, strut and bottom offset on top of what the base copy constructor copies.
        /// </summary>
        public TrapezeWireModel(TrapezeWireModel trapezeWireModel)
            : base(trapezeWireModel)
        {
            TierStart = trapezeWireModel.TierStart;
            TierCover = trapezeWireModel.TierCover;
            Shift = trapezeWireModel.Shift;
            Strut = trapezeWireModel.Strut;
            OffsetBot = trapezeWireModel.OffsetBot;
        }

        /// <summary>
        /// Overrides the base Clone so that the copy is a TrapezeWireModel with its trapeze values,
        /// even when cloned through a WireModel reference.
        /// </summary>
        public override WireModel Clone()
        {
            return new TrapezeWireModel(this);
        }

        #endregion
    }
}
