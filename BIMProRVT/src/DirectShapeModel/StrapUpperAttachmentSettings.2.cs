/*
 * Carries JSON-serialised settings for how a strap's upper end attaches to a beam: clamp offset
 * and angle, beam type and profile length, and the rod-top and side-beam hardware. Instances are
 * built empty for deserialisation, from explicit values, or as a copy through Clone.
 */
using DirectShapeModel.Enums;

using BradeLia;
using BradeLia.Maths.Numerics;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;

using Newtonsoft.Json;


namespace DirectShapeModel
{
    public class StrapUpperAttachmentSettings
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual double UpperAttachmentWidth { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual double BeamProfileLength { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual double ClampZOffset { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public RodTopHardware RodTopHardware { get; set; } = RodTopHardware.None;

        /// <summary>
        /// Starts at 0.03 for every constructor path; only the copy constructor overwrites it.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual double ClampAngle { get; set; } = 0.03;

        /// <summary>
        /// Defaults to Clamp until assigned, and the copy constructor carries it over.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public RodTopHardware SideBeamAttachment { get; set; } = RodTopHardware.Clamp;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual BeamTypes BeamType { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual SideTopClampAttachment CloseClampAttachment { get; set; }

        /// <summary>
        /// Derived from SideBeamAttachment's description on each read and left out of JSON, so it
        /// always follows the current enum value.
        /// </summary>
        [JsonIgnore]
        public virtual string SideHangerClamp => SideBeamAttachment.GetDescription();

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual bool IsAlong { get; set; }

        /// <summary>
        /// Newtonsoft.Json uses this public parameterless constructor when deserialising, then
        /// assigns the properties found in the JSON.
        /// </summary>
        public StrapUpperAttachmentSettings() { }
        /// <summary>
        /// ClampAngle and SideBeamAttachment are not parameters here and keep their initial values.
        /// </summary>
        public StrapUpperAttachmentSettings(double clampZOffset, RodTopHardware rodTopHardware, SideTopClampAttachment closeClampAttachment, BeamTypes beamType, double beamProfileLength, double upperAttachmentWidth, bool isAlong)
        {
            ClampZOffset = clampZOffset;
            RodTopHardware = rodTopHardware;
            CloseClampAttachment = closeClampAttachment;
            BeamType = beamType;
            BeamProfileLength = beamProfileLength;
            UpperAttachmentWidth = upperAttachmentWidth;
            IsAlong = isAlong;
        }

        /// <summary>
        /// This copies field by field for Clone, including IsAlong and ClampAngle.
        /// </summary>
        public StrapUpperAttachmentSettings(StrapUpperAttachmentSettings settings)
        {
            ClampZOffset = settings.ClampZOffset;
            RodTopHardware = settings.RodTopHardware;
            SideBeamAttachment = settings.SideBeamAttachment;
            RodTopHardware = settings.RodTopHardware;
            CloseClampAttachment = settings.CloseClampAttachment;
            BeamType = settings.BeamType;
            BeamProfileLength = settings.BeamProfileLength;
            UpperAttachmentWidth = settings.UpperAttachmentWidth;
            IsAlong = settings.IsAlong;
            ClampAngle = settings.ClampAngle;
        }

        /// <summary>
        /// Virtual so subclasses can return their own copy; this version always builds a base-type
        /// StrapUpperAttachmentSettings through the copy constructor.
        /// </summary>
        public virtual StrapUpperAttachmentSettings Clone()
        {
            return new StrapUpperAttachmentSettings(this);
        }
    }
}
