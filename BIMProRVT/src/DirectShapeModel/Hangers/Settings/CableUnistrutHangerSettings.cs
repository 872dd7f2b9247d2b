/*
 * Holds the settings of a multi-tier cable strut hanger: its trapeze wires, the trapezes (tiers)
 * they carry, strut size, clamp data and MEP group settings. The wire list drives the geometry.
 * The rightmost wire's shift and diameter give the width, and RefreshRodShifts keeps middle wires
 * inside it. Conditions reach the wires by two routes. ApplyConditionParameters respects anchor
 * overrides and picks anchors and locking devices from a settings condition. UpdateByCondition
 * writes a placement rule onto every wire. ProcessVariesParameters merges placeholder values from
 * older settings, and GetCorrectCondition picks the size range that fits the largest MEP element.
 */
using DirectShapeControl.Model;
using DirectShapeControl.Model.CableHangerSystems;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.Static;
using Constants = DirectShapeControl.Static.Constants;
using DirectShapeControl.UI.ViewModel.Utils;
using DirectShapeControl.Utils;
using DirectShapeModel.Catalogs;
using DirectShapeModel.Clamps;
using DirectShapeModel.Enums;
using DirectShapeModel.Hangers.Clamps;
using Galrinix;
using BradeLia.Maths;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using Newtonsoft.Json;
using Rules;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace DirectShapeModel.Hangers.Settings
{
    public class CableUnistrutHangerSettings : MultiHangerSettings, IPlacementConditionUpdateable, IWiredTrapezeClampsOwner, IWireBased
    {
        #region Properties

        [JsonIgnore]
        public override string Abbreviation => "CUH";

        public override string Base64Preview => string.Empty;

        public override string Name => "Cable Unistrut Hanger";

        public override string HangerVisualName => "Cable Unistrut";

        /// <summary>
        /// Reads the trapeze count. For example, two trapezes give "Tier 2", and a null list gives
        /// "Tier ".
        /// </summary>
        public override string Description => string.Format("Tier {0}", Trapezes?.Count);

        public override MepSystemShape MepSupport => MepSystemShape.ANY;

        public override HangerTypes HangerShape => HangerTypes.CABLE_UNISTRUT;

        public override HangerAssignmentTypes AssignmentType => HangerAssignmentTypes.MUlTIPLE;

        /// <summary>
        /// First and last wire of the list. With one wire both point to the same object, and with a
        /// null list both are null.
        /// </summary>
        public TrapezeWireModel LeftWire => TrapezeWireModels?.FirstOrDefault();

        public TrapezeWireModel RightWire => TrapezeWireModels?.LastOrDefault();

        /// <summary>
        /// Distance from the origin to the far edge of the right wire. For example, Shift 2.0 and
        /// Diameter 0.1 give 2.1, and no wires give 0.
        /// </summary>
        [JsonIgnore]
        public double Width => RightWire == null ? 0 : RightWire.Shift + RightWire.Diameter;

        /// <summary>
        /// On deserialization a missing value is filled with 3. The parameterless constructor does
        /// not apply this default, so an instance created with it starts at 0.
        /// </summary>
        [DefaultValue(3d)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public double TotalWireLength { get; set; }

        /// <summary>
        /// Populated with DEFAULT when missing from JSON. VARIES makes ProcessVariesParameters copy
        /// groups, clamps, wires and trapezes wholesale from the old settings.
        /// </summary>
        [DefaultValue(CableMultiTierHangerTypes.DEFAULT)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public virtual CableMultiTierHangerTypes CableUnistrutHangerTierType { get; set; }

        /// <summary>
        /// A missing or null value in JSON leaves Rule null. ProcessVariesParameters replaces it
        /// with the old settings' rule in every case.
        /// </summary>
        [DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Ignore)]
        public override DirectHangerPlacementRuleModel Rule { get; set; }

        public override List<TrapezeModel> Trapezes { get; set; }

        /// <summary>
        /// A missing value in JSON becomes 0.05. UpdateByCondition copies this value onto the two
        /// outer wires.
        /// </summary>
        [DefaultValue(0.05)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Ignore)]
        public override double Strut { get; set; }

        /// <summary>
        /// True for exactly three wires. A null list compares null with 3 and gives false.
        /// </summary>
        [JsonIgnore]
        public bool HasCenterWire => TrapezeWireModels?.Count == 3;

        /// <summary>
        /// Width less half of each outer wire's diameter. With the 2.1 width above and both outer
        /// diameters 0.1, the result is 2.1 − 0.05 − 0.05 = 2.0.
        /// </summary>
        [JsonIgnore]
        public double WireOverallSpan => Width - SumOfOutsideWireRadiuses;

        /// <summary>
        /// Needs at least one wire. With an empty or null list, LeftWire and RightWire are null and
        /// reading Diameter throws.
        /// </summary>
        [JsonIgnore]
        public double SumOfOutsideWireRadiuses => RightWire.Diameter / 2 + LeftWire.Diameter / 2;

        public override string ClassHangerType => CableUnistrutHangerTierType.GetDescription();

        /// <summary>
        /// With NullValueHandling.Ignore, a JSON null does not replace the empty list from the
        /// initializer, and a null list is not written.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual List<TrapezeWireModel> TrapezeWireModels { get; set; } = new();

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public override MepGroupSettings MepGroupSettings { get; set; } = new();
        #endregion

        public CableUnistrutHangerSettings()
        {
        }

        public CableUnistrutHangerSettings(
            string version,
            double strut,
            double totalWireLength,
            List<TrapezeWireModel> wires,
            List<TrapezeModel> trapezes,
            string level,
            bool? includeInsulation,
            RodAttachmentSettings rodAttachmentSettings,
            List<string> mepIds,
            CableMultiTierHangerTypes cableHangerType,
            bool snappingRequireUpdate,
            SpacingAndOffsets spacingAndOffsets,
            List<HangerSettingsConditions> conditions,
            int hardwareQuantity,
            int couplingJamNutQuantity,
            InsulationSpecification insulationSpecification,
            MepGroupSettings mepGroupSettings,
            string systemAbbreviation,
            string linkedModel,
            HangerFittingRotation rotation,
            List<ClampModel> clamps,
            PipeClampTypes clampType
        )
            : base(
                version,
                level,
                includeInsulation,
                rodAttachmentSettings,
                mepIds,
                snappingRequireUpdate,
                spacingAndOffsets,
                conditions,
                hardwareQuantity,
                couplingJamNutQuantity,
                insulationSpecification,
                systemAbbreviation,
                linkedModel,
                rotation,
                clamps,
                clampType
            )
        {
            Strut = strut;
            TotalWireLength = totalWireLength;
            CableUnistrutHangerTierType = cableHangerType;
            // The wire and trapeze lists are stored as passed, not copied.
            TrapezeWireModels = wires;
            Trapezes = trapezes;
            MepGroupSettings = mepGroupSettings;
        }

        public CableUnistrutHangerSettings(CableUnistrutHangerSettings settings) : base(settings)
        {
            Strut = settings.Strut;
            TotalWireLength = settings.TotalWireLength;
            CableUnistrutHangerTierType = settings.CableUnistrutHangerTierType;
            // Wires and MepGroupSettings are cloned for the copy, but the Trapezes list object is
            // shared with the source, so changes made through either instance appear in both.
            TrapezeWireModels = settings.TrapezeWireModels.Select(twm => twm.Clone() as TrapezeWireModel).ToList();
            Trapezes = settings.Trapezes;
            MepGroupSettings = settings.MepGroupSettings.Clone();
        }

        #region Public Methods

        /// <summary>
        /// Passes only when the base check passes and every wire either has overridden anchors
        /// (null counts as not) or matches the condition's top hardware and secondary anchor type.
        /// An empty wire list leaves only the base result.
        /// </summary>
        public override bool HasCorrectCondition(HangerSettingsConditions condition)
            => base.HasCorrectCondition(condition) &&
                        TrapezeWireModels.All(wire => 
                            wire.AreAnchorsOverridden.GetValueOrDefault() ||
                            (wire.WirePrimaryAnchorSKU == condition.TopHardwareDescription &&
                            wire.WireSecondaryAnchorType == condition.SecondaryAnchorType));

        public override HangerSettings GenerateNewSettingsByCondition(HangerSettingsConditions condition)
        {
            var newSettings = base.GenerateNewSettingsByCondition(condition);
            if (newSettings is CableUnistrutHangerSettings unistrutSettings)
            {
                // Fresh clones keep the condition's changes off this instance's wires.
                unistrutSettings.TrapezeWireModels = TrapezeWireModels.Select(twm => twm.Clone() as TrapezeWireModel).ToList();
                unistrutSettings.ApplyConditionParameters(condition);
                // Assigned last, so the new settings end with this instance's flag whatever
                // applying the condition set.
                unistrutSettings.IncludeInsulation = IncludeInsulation;
            }
            return newSettings;
        }

        public override void ProcessVariesParameters(HangerSettings oldHangerSettings)
        {
            base.ProcessVariesParameters(oldHangerSettings);

            if (!(oldHangerSettings is CableUnistrutHangerSettings oldSettings))
                throw new ArgumentException("Not valid type of settings");

            // The rule is inherited from the old settings whatever the tier type.
            Rule = oldSettings.Rule;

            // When the tier type is VARIES, groups, clamps, clamp type, wires and trapezes all
            // come from the old settings. The clamp collection is cleared and refilled in place,
            // while the other lists are shared by reference.
            if (CableUnistrutHangerTierType == CableMultiTierHangerTypes.VARIES)
            {
                MepGroupSettings = oldSettings.MepGroupSettings;
                Clamps.Clear();
                Clamps.AddRange(oldSettings.Clamps);
                ClampType = oldSettings.ClampType;
                TrapezeWireModels = oldSettings.TrapezeWireModels;
                Trapezes = oldSettings.Trapezes;
            }
            else
            {
                // Per-wire merge by index. The old settings need at least as many wires, or the
                // indexer throws.
                for (int i = 0; i < TrapezeWireModels.Count; i++)
                {
                    var wire = TrapezeWireModels[i];
                    // Only a null override flag is inherited; an explicit true or false stays.
                    if (!wire.AreAnchorsOverridden.HasValue)
                    {
                        wire.AreAnchorsOverridden = oldSettings.TrapezeWireModels[i].AreAnchorsOverridden;
                    }
                    // Widest-first order, because the primary anchor depends on size and the
                    // secondary on the primary. A differing size copies all three values, a
                    // differing primary copies both anchors, and a varying secondary copies only
                    // that field.
                    if (wire.WireSize == Constants.DIFFERENT_VALUES)
                    {
                        wire.WireSize = oldSettings.TrapezeWireModels[i].WireSize;
                        wire.WirePrimaryAnchorSKU = oldSettings.TrapezeWireModels[i].WirePrimaryAnchorSKU;
                        wire.WireSecondaryAnchorType = oldSettings.TrapezeWireModels[i].WireSecondaryAnchorType;
                    }
                    else if (wire.WirePrimaryAnchorSKU == Constants.DIFFERENT_VALUES)
                    {
                        wire.WirePrimaryAnchorSKU = oldSettings.TrapezeWireModels[i].WirePrimaryAnchorSKU;
                        wire.WireSecondaryAnchorType = oldSettings.TrapezeWireModels[i].WireSecondaryAnchorType;
                    }
                    else if (wire.WireSecondaryAnchorType == WireSecondaryAnchorTypes.VARIES)
                    {
                        wire.WireSecondaryAnchorType = oldSettings.TrapezeWireModels[i].WireSecondaryAnchorType;
                    }
                }
            }
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Builds a new default object on each call. It has two wires made from identical
        /// arguments, so LeftWire and RightWire start alike, plus one strut tier, one blank
        /// condition, and empty MEP id and clamp lists.
        /// </summary>
        public static CableUnistrutHangerSettings GetDefault()
        {
            return new CableUnistrutHangerSettings(
                "0.0.16",
                1,
                3,
                new List<TrapezeWireModel>()
                {
                    new TrapezeWireModel(
                        string.Format(Constants.Wires.NAME_PATTERN, 1),
                        1,
                        "DW1",
                        "DTWTOUGHLOCK01",
                        "Bang-It+ 1/4\"",
                        WireSecondaryAnchorTypes.THREADED_STUD_ASSEMBLY,
                        0,
                        1
                    ),

                    new TrapezeWireModel(
                        string.Format(Constants.Wires.NAME_PATTERN, 1),
                        1,
                        "DW1",
                        "DTWTOUGHLOCK01",
                        "Bang-It+ 1/4\"",
                        WireSecondaryAnchorTypes.THREADED_STUD_ASSEMBLY,
                        0,
                        1
                    )
                },
                new List<TrapezeModel>()
                {
                    TrapezeModel.GetDefault(TrapezeHangerTierTypes.Strut)
                },
                string.Empty,
                true,
                new RodAttachmentSettings(RodAttachment.NEAREST_STRUCTURE, Constants.AUTO),
                new List<string>(),
                CableMultiTierHangerTypes.DEFAULT,
                false,
                SpacingAndOffsets.Default,
                new List<HangerSettingsConditions>() { new HangerSettingsConditions() },
                0,
                0,
                new InsulationSpecification(),
                new MepGroupSettings(),
                string.Empty,
#nullable enable
                null,
#nullable disable
                HangerFittingRotation.NONE,
                new List<ClampModel>(),
                PipeClampTypes.None
            );
        }

        #endregion

        /// <summary>
        /// Goes through the copy constructor, so the clone gets its own wires and group settings
        /// but shares the Trapezes list with the original.
        /// </summary>
        public override HangerSettings Clone() => new CableUnistrutHangerSettings(this);

        /// <summary>
        /// Any two settings count as dimensionally equal.
        /// </summary>
        public override bool HasEqualDimensions(HangerSettings hangerSettingsToCompare) => true;

        /// <summary>
        /// Hardware and coupling jam nut counts are held at zero rather than computed.
        /// </summary>
        public override void RefreshHardwareQuantity() => HardwareQuantity = 0;

        public override void RefreshCouplingJamNutsQuantity() => CouplingJamNutQuantity = 0;

        public void UpdateByCondition(HangerPlacementRulesCondition condition)
        {
            TrapezeWireModels.ForEach(wire =>
            {
                // Every wire, overridden or not, gets the rule's rod size in decimal feet, the
                // rule's top hardware and its secondary anchor type.
                wire.Diameter = condition.RodSize[LengthUnits.DecimalFeet];
                // Takes the first strut locking device the catalog lists for the new diameter, or
                // an empty string when there is none. The diameter must be set on the line above
                // before this lookup.
                wire.WireLockingDeviceSKU = CatalogRegister.Instance.GetWireLockingDevicesByTypeAndWireDiameter(WireLockingDeviceTypes.STRUTLOCK, wire.Diameter).FirstOrDefault()?.Name ?? string.Empty;
                wire.WirePrimaryAnchorSKU = condition.TopHardwareDescription;
                wire.WireSecondaryAnchorType = condition.SecondaryAnchorType;
            });
            // Only the outer wires receive the strut size, and any center wire is left unchanged.
            // This needs at least one wire, because LeftWire is null for an empty list.
            LeftWire.Strut = Strut;
            RightWire.Strut = Strut;
            // The clamp type follows the rule as well, so a later call to this method overwrites
            // any clamp choice made earlier.
            ClampType = condition.PipeClampType;
        }

        public override void ApplyConditionParameters(HangerSettingsConditions condition)
        {
            base.ApplyConditionParameters(condition);
            TrapezeWireModels.ForEach(wire => 
            {
                // Only wires whose flag is explicitly false change, so null and true are both
                // skipped. The diameter is stored before the locking device lookup reads it, and
                // the secondary anchor is chosen from the primary picked just before.
                if (wire.AreAnchorsOverridden == false)
                {
                    wire.Diameter = condition.RodDiameter;
                    wire.WireLockingDeviceSKU = CatalogRegister.Instance.GetWireLockingDevice(WireLockingDeviceTypes.STRUTLOCK, wire.Diameter);
                    // The primary lookup receives condition.RodDiameter, which is the same value
                    // just stored in wire.Diameter.
                    wire.WirePrimaryAnchorSKU = HangerViewModelUtils.GetAvaliablePrimaryAnchor(condition, Rules.Enums.WireRodTypes.WIRE, condition.RodDiameter, wire.WireSize);
                    wire.WireSecondaryAnchorType = HangerViewModelUtils.GetAvaliableSecondaryAnchor(condition, wire.WirePrimaryAnchorSKU, wire.WireSize);
                }
            });
        }

        /// <summary>
        /// Keeps each middle wire from reaching past the right wire. For example, with
        /// RightWire.Shift 2.0, a center wire of diameter 0.1 and shift 2.05 is moved to 1.9, so
        /// its far edge meets the right wire's shift. Shifts already below that limit are kept, the
        /// outer wires are never moved, and with two or fewer wires nothing changes.
        /// </summary>
        public void RefreshRodShifts()
        {
            if (TrapezeWireModels.Count > 2)
            {
                for (int i = 1; i < TrapezeWireModels.Count - 1; i++)
                {
                    var currentWire = TrapezeWireModels.ElementAt(i);
                    if (currentWire.Shift > RightWire.Shift - currentWire.Diameter)
                    {
                        currentWire.Shift = RightWire.Shift - currentWire.Diameter;
                    }
                }
            }
        }

        internal override HangerSettingsConditions GetCorrectCondition(List<MepSize> mepSizes)
        {
            // The size measure comes from the first condition and defaults to WIDTH when there are
            // no conditions.
            SizeType sizeType = Conditions?.FirstOrDefault()?.SizeType ?? SizeType.WIDTH;

            // mepSizes must not be empty, because Max throws on an empty sequence. Under WIDTH the
            // widest element wins; otherwise the largest width plus height wins. For example,
            // sizes 0.5×0.3 and 0.8×0.2 give sums 0.8 and 1.0, so the second element is chosen.
            var maxWidth = sizeType == SizeType.WIDTH ? 
                mepSizes.Max(m => m.Width) :
                mepSizes.Max(m => m.Width + m.Height);

            // Width is matched exactly, since the maximum is one of the widths. The sum is matched
            // with ScalarMath's approximate equality.
            var maxMepSize = sizeType == SizeType.WIDTH ?
                mepSizes.FirstOrDefault(m => m.Width == maxWidth) :
                mepSizes.FirstOrDefault(m => ScalarMath.IsAlmostEqualTo(m.Width + m.Height, maxWidth));

            // If the first condition is for square ducts, it is returned without any range check.
            if (Conditions?.Any() == true && Conditions.FirstOrDefault().DuctShapeType == DuctShapeType.SQUARE)
            {
                return Conditions.FirstOrDefault();
            }

            // Otherwise returns the first condition whose inclusive, tolerance-based range holds
            // the chosen element, measured by that condition's own SizeType. For example, a sum of
            // 1.0 fits a condition with minimum 0.9 and maximum 1.2. Returns null when no range
            // fits.
            return Conditions.FirstOrDefault(cond => 
                cond.SizeType == SizeType.WIDTH ?
                (ScalarMath.IsGreaterThanEqualTo(maxMepSize.Width, cond.MepSizeMin) && ScalarMath.IsLessThanEqualTo(maxMepSize.Width, cond.MepSizeMax)) :
                (ScalarMath.IsGreaterThanEqualTo(maxMepSize.Width + maxMepSize.Height, cond.MepSizeMin) && ScalarMath.IsLessThanEqualTo(maxMepSize.Width + maxMepSize.Height, cond.MepSizeMax))
            ); 
        }
    }
}
