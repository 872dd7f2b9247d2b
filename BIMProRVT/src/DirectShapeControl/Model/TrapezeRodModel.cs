using DirectShapeControl.UI;
using DirectShapeModel.Enums;
using BradeLia.Maths.Units;
using BradeLia.Net.Parameters;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DirectShapeControl.Model
{
    /// <summary>
    /// Rod for a trapeze that spans tiers; TierStart and TierCover choose which tiers in a list
    /// count as covered.
    /// </summary>
    public class TrapezeRodModel : RodModel
    {
        /// <summary>
        /// Gets or sets the offset bot.
        /// </summary>
        /// <value>The offset bot.</value>
        public virtual double OffsetBot { get; set; }

        /// <summary>
        /// Gets or sets the shift.
        /// </summary>
        /// <value>The shift.</value>
        public virtual double Shift { get; set; }

        /// <summary>
        /// Gets or sets the strut.
        /// </summary>
        /// <value>The strut.</value>
        [System.ComponentModel.DefaultValue(0.166667)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, NullValueHandling = NullValueHandling.Ignore)]
        public virtual double Strut { get; set; }

        /// <summary>
        /// Gets or sets the tier cover.
        /// </summary>
        /// <value>The tier cover.</value>
        [System.ComponentModel.DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore, NullValueHandling = NullValueHandling.Ignore)]
        public virtual int TierCover { get; set; }

        /// <summary>
        /// Gets or sets the tier start.
        /// </summary>
        /// <value>The tier start.</value>
        [System.ComponentModel.DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore, NullValueHandling = NullValueHandling.Ignore)]
        public virtual int TierStart { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is attached.
        /// </summary>
        /// <value><c>true</c> if this instance is attached; otherwise, <c>false</c>.</value>
        [System.ComponentModel.DefaultValue(true)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, NullValueHandling = NullValueHandling.Ignore)]
        public virtual bool? IsAttached { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TrapezeRodModel"/> class.
        /// </summary>
        public TrapezeRodModel()
        {
        }

        public TrapezeRodModel(string name, bool? isLengthOverridden, double length, bool? isDiameterOverridden,
                                double diameter, string anchor, double offsetBot, double shift, double strut,
                                int tierStart, int tierCover, bool isAttached, string weldedBeamAttachment, string couplingRodToRodAttachment,
                                double clampZOffset, bool? clampTopOfBeam, SideTopClampAttachment closeClampAttachment, BeamTypes beamType, double beamProfileLength, double upperAttachmentWidth)
                                : base(name, isLengthOverridden, length, isDiameterOverridden, diameter,
                                    anchor, weldedBeamAttachment, couplingRodToRodAttachment, clampZOffset, RodTopHardware.Anchor, clampTopOfBeam, closeClampAttachment, beamType, beamProfileLength, upperAttachmentWidth)
        {
            // Strut and the tier fields are set here because the base constructor does not take
            // them; the rod top hardware is always Anchor for this constructor.
            OffsetBot = offsetBot;
            Shift = shift;
            TierStart = tierStart;
            TierCover = tierCover;
            Strut = strut;
            IsAttached = isAttached;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TrapezeRodModel"/> class.
        /// </summary>
        public TrapezeRodModel(TrapezeRodModel trapezeRodModel)
            : base(trapezeRodModel)
        {
            // These copies come after the base copy constructor, so these values end up as the
            // final ones even if the base sets them.
            Name = trapezeRodModel.Name;
            IsLengthOverridden = trapezeRodModel.IsLengthOverridden;
            Length = trapezeRodModel.Length;
            Diameter = trapezeRodModel.Diameter;
            Anchor = trapezeRodModel.Anchor;
            WeldedBeamAttachment = trapezeRodModel.WeldedBeamAttachment;
            CouplingRodToRodAttachment = trapezeRodModel.CouplingRodToRodAttachment;
            ClampZOffset = trapezeRodModel.ClampZOffset;
            RodTopHardware = trapezeRodModel.RodTopHardware;
            ClampAngle = trapezeRodModel.ClampAngle;
            OffsetBot = trapezeRodModel.OffsetBot;
            Shift = trapezeRodModel.Shift;
            Strut = trapezeRodModel.Strut;
            TierStart = trapezeRodModel.TierStart;
            TierCover = trapezeRodModel.TierCover;
            IsAttached = trapezeRodModel.IsAttached;
        }

        /// <summary>
        /// Executes the action for each uncovered tier.
        /// </summary>
        /// <param name="tiers">The tiers.</param>
        /// <param name="action">The action to execute.</param>
        /// <exception cref="System.ArgumentNullException">tiers</exception>
        public void ForUncovered(List<TrapezeModel> tiers, Action<TrapezeModel> action)
        {
            // The loops index the list directly, so indexes beyond the list throw
            // ArgumentOutOfRangeException.
            ThrowIfForArgumentsNull(tiers, action);

            // Tiers before TierStart are uncovered.
            for (int i = 0; i < TierStart; i++)
            {
                action(tiers[i]);
            }

            // Starts at TierStart + TierCover - 1, but not before TierStart, and stops before the last tier. For example,
            // with 6 tiers, TierStart 1 and TierCover 3, this visits tiers 3 and 4 after tier 0.
            for (int j = Math.Max(TierStart, TierCover + TierStart - 1); j < tiers.Count - 1; j++)
            {
                action(tiers[j]);
            }
        }

        /// <summary>
        /// Executes the action for each covered tier.
        /// </summary>
        /// <param name="tiers">The tiers.</param>
        /// <param name="action">The action to execute.</param>
        public void ForCovered(List<TrapezeModel> tiers, Action<TrapezeModel> action)
        {
            ThrowIfForArgumentsNull(tiers, action);

            // Visits TierCover - 1 tiers from TierStart. For example, TierStart 1 and TierCover 3
            // visit tiers 1 and 2; TierCover 0 or 1 visits none.
            for (int i = TierStart; i < TierStart + TierCover - 1; i++)
            {
                action(tiers[i]);
            }
        }

        /// <summary>
        /// Throws if for arguments null.
        /// </summary>
        /// <param name="tiers">The tiers.</param>
        /// <param name="action">The action.</param>
        /// <exception cref="System.ArgumentNullException">
        /// tiers
        /// or
        /// action
        /// </exception>
        private void ThrowIfForArgumentsNull(IEnumerable<TrapezeModel> tiers, Action<TrapezeModel> action)
        {
            // Both arguments are checked before any action runs, so a bad call does no partial
            // work.
            if (tiers == null)
            {
                throw new ArgumentNullException(nameof(tiers));
            }

            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>Cloned RodModel.</returns>
        public override RodModel Clone()
        {
            // The copy constructor holds the field list, so new fields must be added there for
            // Clone to keep them.
            return new TrapezeRodModel(this);
        }

        /// <summary>
        /// Refreshes the diameter.
        /// </summary>
        public void RefreshRodDiameter()
        {
            var anchorManager = Anchors.Management.AnchorManager.GetInstance();
            var possibleRodSizes = Utils.HangerModelUtils.GetPossibleRodSizes();

            // The stored diameter is in decimal feet and is wrapped so it can be compared with the
            // catalog sizes.
            var rodLength = new Length(Diameter, LengthUnits.DecimalFeet);

            bool sizeIsPossible = possibleRodSizes.Any(diameter => diameter == rodLength);

            if (!sizeIsPossible)
            {
                // When the size is not in the list, the first possible size is used. The shift is
                // moved by the change in diameter so the rod keeps its position, for example 0.05
                // ft to 0.0417 ft adds about 0.0083 ft to Shift.
                var defaultSize = possibleRodSizes.FirstOrDefault();
                Shift -= (defaultSize.Value - Diameter);

                Diameter = defaultSize.Value;
                // The anchor is reset to the first anchor that fits the new diameter, so the
                // anchor and diameter stay matched.
                Anchor = anchorManager.GetAnchorsByDiameter(defaultSize).FirstOrDefault().Number;
            }
        }

        /// <summary>
        /// Processes the varies parameters, comparing with the old one.
        /// </summary>
        /// <param name="oldRodModel">The old rod model.</param>
        public void ProcessVariesParameters(TrapezeRodModel oldRodModel)
        {
            if (oldRodModel != null)
            {
                // Any writable property still holding a "varies" marker after a multi-selection
                // edit gets the value from the old model, so only real edits are kept.
                foreach (var propertyInfo in GetType().GetProperties())
                {
                    if (propertyInfo.CanWrite)
                    {
                        if (propertyInfo.IsNumberVaries(this, Static.Constants.VARIES_VALUE, Static.Constants.Geometry.E_DIGIT) ||
                            propertyInfo.IsStringVaries(this, Static.Constants.DIFFERENT_VALUES) ||
                            propertyInfo.IsBoolVaries(this))
                        {
                            propertyInfo.SetValue(this, propertyInfo.GetValue(oldRodModel));
                        }
                    }
                }

                // Enum properties are not covered by the reflective pass, so each VARIES value is
                // replaced here, falling back to Anchor.
                if (RodTopHardware == RodTopHardware.VARIES)
                {
                    RodTopHardware = oldRodModel?.RodTopHardware ?? RodTopHardware.Anchor;
                }

                if (SideBeamAttachment == RodTopHardware.VARIES)
                {
                    SideBeamAttachment = oldRodModel?.SideBeamAttachment ?? RodTopHardware.Anchor;
                }

                if (CenterBeamAttachment == RodTopHardware.VARIES)
                {
                    CenterBeamAttachment = oldRodModel?.CenterBeamAttachment ?? RodTopHardware.Anchor;
                }
            }
        }

        /// <summary>
        /// Determines whether the two object has same structure.
        /// </summary>
        /// <param name="otherRod">The other rod.</param>
        /// <returns><c>true</c> if has same structure; otherwise, <c>false</c>.</returns>
        public bool HasSameStructure(TrapezeRodModel otherRod)
        {
            // Shift is compared on top of the geometry, so rods that differ only by shift share
            // geometry but not structure.
            return HasSameGeometryStructure(otherRod) && Math.Abs(Shift - otherRod.Shift) <= Static.Constants.Geometry.E;
        }

        /// <summary>
        /// Determines whether [has same geometry structure] [the specified other rod].
        /// </summary>
        /// <param name="otherRod">The other rod.</param>
        /// <returns><c>true</c> if has same geometry structure; otherwise, <c>false</c>.</returns>
        public bool HasSameGeometryStructure(TrapezeRodModel otherRod)
        {
            // Numbers are compared with the tolerance E so rounding noise does not split groups; a
            // null otherRod throws.
            return TierCover == otherRod.TierCover
                && TierStart == otherRod.TierStart
                && Math.Abs(Length - otherRod.Length) <= Static.Constants.Geometry.E
                && Math.Abs(OffsetBot - otherRod.OffsetBot) <= Static.Constants.Geometry.E
                && Math.Abs(Diameter - otherRod.Diameter) <= Static.Constants.Geometry.E
                && RodTopHardware == otherRod.RodTopHardware;
        }

        /// <summary>
        /// Determines whether the specified object has same length.
        /// </summary>
        /// <param name="rodToCompare">The object to compare.</param>
        /// <returns>Object has same length.</returns>
        public bool HasEqualDimensions(TrapezeRodModel rodToCompare)
        {
            // Only the length is compared; unlike the structure checks, a null rod gives false and
            // the bound is strict.
            if (rodToCompare == null)
            {
                return false;
            }

            return Math.Abs(Length - rodToCompare.Length) < Static.Constants.Geometry.E;
        }
    }
}
