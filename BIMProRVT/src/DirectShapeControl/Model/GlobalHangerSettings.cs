/*
 * Gathers the hanger settings groups into one object that is serialized with Newtonsoft.Json and
 * deep-copied by Clone, which calls Clone on each nested group and copies TrapezeUpdateMode
 * directly. PossibleRodSizes is not serialized and is rebuilt for each new instance.
 */
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Utils;
using BradeLia.Maths.Units;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.Model
{
    public class GlobalHangerSettings {
        public ManuallyMovedHangersSettings ManuallyMovedHangersSettings { get; set; } = new ManuallyMovedHangersSettings();

        /// <summary>
        /// With NullValueHandling.Ignore, a null value is left out when writing, and a null in JSON
        /// leaves the initialized default in place; properties without the attribute use the
        /// serializer's default null handling.
        /// </summary>
        [JsonProperty( NullValueHandling = NullValueHandling.Ignore )]
        public TrapezeUpdateMode TrapezeUpdateMode { get; set; }

        [JsonProperty( NullValueHandling = NullValueHandling.Ignore )]
        public AnchorDeckOffsetSettings AnchorDeckOffsetSettings { get; set; } = new AnchorDeckOffsetSettings();
        
        [JsonProperty( NullValueHandling = NullValueHandling.Ignore )]
        public AutomatedBeamDetectionSettings AutomatedBeamDetectionSettings { get; set; } = new AutomatedBeamDetectionSettings();

        [JsonProperty( NullValueHandling = NullValueHandling.Ignore )]
        public PointLoadSettings PointLoadSettings { get; set; } = new PointLoadSettings();
        public AttachmentSettings AttachmentSettings { get; set; } = new AttachmentSettings();

        [JsonProperty( NullValueHandling = NullValueHandling.Ignore )]
        public RodCouplerSettings RodCouplerSettings { get; set; } = new RodCouplerSettings();
        public HardwareSettings HardwareSettings { get; set; } = new HardwareSettings();

        /// <summary>
        /// PossibleRodSizes is not set here because its field initializer already runs for the new
        /// object.
        /// </summary>
        public GlobalHangerSettings Clone() =>
            new GlobalHangerSettings
            {
                ManuallyMovedHangersSettings = this.ManuallyMovedHangersSettings.Clone(),
                TrapezeUpdateMode = TrapezeUpdateMode,
                AnchorDeckOffsetSettings = this.AnchorDeckOffsetSettings.Clone(),
                AutomatedBeamDetectionSettings = this.AutomatedBeamDetectionSettings.Clone(),
                RodCouplerSettings = this.RodCouplerSettings.Clone(),
                PointLoadSettings = this.PointLoadSettings.Clone(),
                AttachmentSettings = this.AttachmentSettings.Clone(),
                HardwareSettings = this.HardwareSettings.Clone()
            };
        
        /// <summary>
        /// Each size's decimal-inch value becomes a Length with the same number in FractionalInches
        /// units, so 0.375 stays 0.375 but is held in the fractional unit.
        /// </summary>
        [JsonIgnore]
        public List<Length> PossibleRodSizes = HangerModelUtils.GetPossibleRodSizes().Select( size => new Length( size[ LengthUnits.DecimalInches ], LengthUnits.FractionalInches ) ).ToList();

    }
}
