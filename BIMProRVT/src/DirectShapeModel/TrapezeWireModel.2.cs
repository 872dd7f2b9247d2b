/*
 * Extends WireModel with trapeze-specific values: the tier a wire starts on, how many tiers it
 * covers, a bottom offset, a shift and a strut size. Most constructors forward to the matching
 * WireModel constructor and then set tier and shift values. The copy constructor copies every
 * field from another instance for Clone. JSON defaults apply only during deserialisation, so an
 * object built in code starts with zeros.
 */
using DirectShapeControl.Model;
using DirectShapeModel.Enums;

using Newtonsoft.Json;

using System.ComponentModel;
using System.Numerics;

namespace DirectShapeModel
{
    public class TrapezeWireModel : WireModel
    {
        /// <summary>
        /// With DefaultValueHandling.Populate, a JSON document missing TierStart gets 0 here, the
        /// same value a new instance has.
        /// </summary>
        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Ignore)]
        public virtual int TierStart { get; set; }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Ignore)]
        public virtual int TierCover { get; set; }

        /// <summary>
        /// OffsetBot and Shift have no JSON attributes and use the serializer's normal handling.
        /// </summary>
        public virtual double OffsetBot { get; set; }
        public virtual double Shift { get; set; }

        /// <summary>
        /// Populate fills in 0.166667 only when deserialised JSON lacks Strut; no constructor sets
        /// it, so code-built models have Strut 0 until it is assigned.
        /// </summary>
        [DefaultValue(0.166667)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Ignore)]
        public virtual double Strut { get; set; }

        /// <summary>
        /// Parameterless constructor used for deserialisation; tier, shift and strut values all
        /// start at zero.
        /// </summary>
        public TrapezeWireModel() { }
        public TrapezeWireModel(string name,
                                double length,
                                string wireSize,
                                string wireLockingDevice,
                                string primaryAnchor,
                                WireSecondaryAnchorTypes wireAttachment)
            : base(name, length, wireSize, wireLockingDevice, primaryAnchor, wireAttachment) { }
        public TrapezeWireModel(string name,
                                double length,
                                string wireSize,
                                string wireLockingDevice,
                                string primaryAnchor,
                                WireSecondaryAnchorTypes wireAttachment,
                                Vector3 point)
            : base(name, length, wireSize, wireLockingDevice, primaryAnchor, wireAttachment, point) { }

        /// <summary>
        /// Chains through the six-argument constructor to the base and then sets the tiers, so no
        /// point or diameter is passed.
        /// </summary>
        public TrapezeWireModel(string name,
                                double length,
                                string wireSize,
                                string wireLockingDevice,
                                string primaryAnchor,
                                WireSecondaryAnchorTypes wireAttachment,
                                int tierStart,
                                int tierCover) : this(name, length, wireSize, wireLockingDevice, primaryAnchor, wireAttachment)
        {
            TierStart = tierStart;
            TierCover = tierCover;
        }

        /// <summary>
        /// Passes point and diameter to the base, then sets the tiers and shift, while OffsetBot
        /// and Strut remain zero.
        /// </summary>
        public TrapezeWireModel(string name,
                        double length,
                        string wireSize,
                        string wireLockingDevice,
                        string primaryAnchor,
                        WireSecondaryAnchorTypes wireAttachment,
                        Vector3 point,
                        int tierStart,
                        int tierCover,
                        double shift,
                        double diameter)
            : base(name, length, wireSize, wireLockingDevice, primaryAnchor, wireAttachment, point, diameter)
        {
            TierStart = tierStart;
            TierCover = tierCover;
            Shift = shift;
        }

        /// <summary>
        /// OffsetBot is copied with the tier values, shift and strut, so a clone keeps it.
        /// </summary>
        public TrapezeWireModel(TrapezeWireModel trapezeWireModel) : base(trapezeWireModel)
        {
            TierStart = trapezeWireModel.TierStart;
            TierCover = trapezeWireModel.TierCover;
            Shift = trapezeWireModel.Shift;
            Strut = trapezeWireModel.Strut;
            OffsetBot = trapezeWireModel.OffsetBot;
        }

        /// <summary>
        /// Overrides WireModel.Clone, so a clone made through a WireModel reference is still a
        /// TrapezeWireModel with the trapeze fields copied.
        /// </summary>
        public override WireModel Clone() => new TrapezeWireModel(this);
    }
}
