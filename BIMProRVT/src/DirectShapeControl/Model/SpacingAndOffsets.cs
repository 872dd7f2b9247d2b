using HangerWorksPro.Settings;
using BradeLia.Maths;
using BradeLia.Maths.Sequences;
using BradeLia.Maths.Units;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DirectShapeControl.Model
{
    /// <summary>
    /// Contains behavior related with the spacing.
    /// </summary>
    public class SpacingAndOffsets : IHangerRule_Settings
    {
        /// <summary>
        /// Obtains the default value for the SpacingAndOffset.
        /// </summary>
        /// <value>The default.</value>
        public static SpacingAndOffsets Default => new SpacingAndOffsets();

        /// <summary>
        /// Clones the necessary.
        /// </summary>
        /// <returns>Clone cloned SpacingAndOffsets.</returns>
        public SpacingAndOffsets CloneNecessary()
        {
            // Same as Clone except that the offsets use their own CloneNecessary copy. Spacing,
            // MaxLength, Offsets and DirectionData must not be null here, or this throws.
            return new SpacingAndOffsets
            {
                DistributionType = DistributionType,
                Spacing = Spacing.Clone(),
                MaxLength = MaxLength.Clone(),
                HasSpacing = HasSpacing,
                Offsets = Offsets.CloneNecessary(),
                DirectionData = new Dictionary<string, bool>(DirectionData),
            };
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>Clone cloned SpacingAndOffsets.</returns>
        public SpacingAndOffsets Clone()
        {
            // DirectionData is copied into a new dictionary so edits to the clone do not reach
            // this instance.
            return new SpacingAndOffsets
            {
                DistributionType = DistributionType,
                Spacing = Spacing.Clone(),
                MaxLength = MaxLength.Clone(),
                HasSpacing = HasSpacing,
                Offsets = Offsets.Clone(),
                DirectionData = new Dictionary<string, bool>(DirectionData),
            };
        }

        /// <summary>
        /// Determines whether [has same spaing and offsets] [the specified other].
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns><c>true</c> if the information of the two objects is the same; otherwise, <c>false</c>.</returns>
        public bool HasSameSpaingAndOffsets(SpacingAndOffsets other)
        {
            // Lengths are compared in decimal feet with a tolerance, so unit or rounding
            // differences do not make two settings differ. DirectionData is not part of the
            // comparison, and a null other throws.
            return DistributionType == other.DistributionType
                && Spacing[LengthUnits.DecimalFeet].IsAlmostEqualTo(other.Spacing[LengthUnits.DecimalFeet])
                && MaxLength[LengthUnits.DecimalFeet].IsAlmostEqualTo(other.MaxLength[LengthUnits.DecimalFeet])
                && HasSpacing == other.HasSpacing
                && Offsets.HasSameOffsets(other.Offsets);
        }

        /// <summary>
        /// Gets or sets the spacing.
        /// </summary>
        /// <value>The spacing.</value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Length Spacing { get; set; } = new Length(8, LengthUnits.FractionalFootInches);

        /// <summary>
        /// Gets or sets the maximum length.
        /// </summary>
        /// <value>The maximum length.</value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Length MaxLength { get; set; } = new Length(1, LengthUnits.FractionalFootInches);

        /// <summary>
        /// Gets or sets the type of the distribution.
        /// </summary>
        /// <value>The type of the distribution.</value>
        public SequenceType DistributionType { get; set; } = SequenceType.LastEqual;

        /// <summary>
        /// Gets or sets a value indicating whether this instance has spacing.
        /// </summary>
        /// <value><c>true</c> if this instance has spacing; otherwise, <c>false</c>.</value>
        public bool HasSpacing { get; set; } = true;

        /// <summary>
        /// Gets or sets the offsets.
        /// </summary>
        /// <value>The offsets.</value>
        public Offset_Settings Offsets { get; set; } = Offset_Settings.Default;

        /// <summary>
        /// Gets or sets the direction data.
        /// </summary>
        /// <value>The direction data.</value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<string, bool> DirectionData { get; set; } = new Dictionary<string, bool>();
    }
}
