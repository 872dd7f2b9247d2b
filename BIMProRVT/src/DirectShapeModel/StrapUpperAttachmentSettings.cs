/*
 * Holds the settings for a strap's upper attachment to a beam, serialized with Newtonsoft.Json.
 * SideHangerClamp is derived from SideBeamAttachment's description and left out of JSON. Clone
 * copies every stored setting through the copy constructor.
 */
using DirectShapeModel.Enums;
using BradeLia.Net.Extensions.Primitives;
using Newtonsoft.Json;

namespace DirectShapeModel
{
    public class StrapUpperAttachmentSettings
    {
        #region Public properties

        /// <summary>
        /// Every stored setting carries JsonProperty with NullValueHandling.Ignore.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual double UpperAttachmentWidth { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual double BeamProfileLength { get; set; }

        /// <summary>
        /// The defaults are no rod top hardware, a clamp angle of 0.03 and Clamp as the side beam
        /// attachment.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public RodTopHardware RodTopHardware { get; set; } = RodTopHardware.None;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual double ClampAngle { get; set; } = 0.03;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual double ClampZOffset { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual BeamTypes BeamType{ get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public RodTopHardware SideBeamAttachment { get; set; } = RodTopHardware.Clamp;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual SideTopClampAttachment CloseClampAttachment { get; set; }

        /// <summary>
        /// Computed on each read, so it follows any change to SideBeamAttachment.
        /// </summary>
        [JsonIgnore]
        public virtual string SideHangerClamp => SideBeamAttachment.GetDescription();

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual bool IsAlong {  get; set; }

        #endregion

        #region Constructors

        public StrapUpperAttachmentSettings() { }
        /// <summary>
        /// This constructor sets neither ClampAngle nor SideBeamAttachment, so they keep their
        /// defaults of 0.03 and Clamp.
        /// </summary>
        public StrapUpperAttachmentSettings(double clampZOffset, RodTopHardware rodTopHardware, SideTopClampAttachment closeClampAttachment, BeamTypes beamType, double beamProfileLength, double upperAttachmentWidth, bool isAlong)
        {
            this.ClampZOffset = clampZOffset;
            RodTopHardware = rodTopHardware;
            CloseClampAttachment = closeClampAttachment;
            BeamType = beamType;
            BeamProfileLength = beamProfileLength;
            UpperAttachmentWidth = upperAttachmentWidth;
            IsAlong = isAlong;
        }
        /// <summary>
        /// Copies all nine stored settings; the settings argument must not be null.
        /// </summary>
        public StrapUpperAttachmentSettings(StrapUpperAttachmentSettings settings)
        {
            this.ClampZOffset = settings.ClampZOffset;
            RodTopHardware = settings.RodTopHardware;
            SideBeamAttachment = settings.SideBeamAttachment;
            ClampAngle = settings.ClampAngle;
            CloseClampAttachment = settings.CloseClampAttachment;
            BeamType = settings.BeamType;
            BeamProfileLength = settings.BeamProfileLength;
            UpperAttachmentWidth = settings.UpperAttachmentWidth;
            IsAlong = settings.IsAlong;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Being virtual, Clone can be overridden by a subtype that has more to copy. This version
        /// always returns a base StrapUpperAttachmentSettings.
        /// </summary>
        public virtual StrapUpperAttachmentSettings Clone() => new StrapUpperAttachmentSettings(this);

        #endregion
    }
}
