/*
 * Holds the settings shared by cable hangers that are supported by a list of trapeze wires, and
 * keeps those wires in step with placement conditions. Wires are deep-cloned whenever settings are
 * copied or regenerated from a condition, so editing a copy leaves the source's wires untouched.
 * Condition data reaches the wires by two routes. ApplyConditionParameters picks anchors from a
 * settings condition and skips wires whose AreAnchorsOverridden is not false. UpdateByCondition
 * writes a placement rule's rod size and anchors onto every wire. ProcessVariesParameters fills
 * placeholder values in the wires from an older settings object, matching wires by list position.
 */
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.Static;
using DirectShapeControl.UI.ViewModel.Utils;
using DirectShapeModel.Enums;
using DirectShapeModel.Enums.CableHangers;
using BradeLia.Net.Extensions.Primitives;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeModel.Hangers.Settings
{
    public abstract class CableHangerSettings : HangerSettings, IWireBased, IPlacementConditionUpdateable
    {
        #region Properties

        /// <summary>
        /// Excluded from JSON by this declaration. Its description feeds ClassHangerType and the
        /// varies sentinel check in ProcessVariesParameters.
        /// </summary>
        [JsonIgnore]
        public abstract Enum CableHangerType { get; set; }

        public override string Base64Preview => string.Empty;

        public override string ClassHangerType => CableHangerType.GetDescription();

        public virtual double MepSize { get; set; }

        [JsonIgnore]
        public virtual double MepWidth => MepSize;

        [JsonIgnore]
        public virtual double MepHeight => MepSize;

        /// <summary>
        /// A cable hanger is sized by the element it holds.
        /// </summary>
        public override double GetHangerSize() => MepSize;

        /// <summary>
        /// First and last wire of the list. With a single wire both return the same object, and
        /// with a null list both return null.
        /// </summary>
        [JsonIgnore]
        public virtual TrapezeWireModel LeftWire => TrapezeWireModels?.FirstOrDefault();

        [JsonIgnore]
        public virtual TrapezeWireModel RightWire => TrapezeWireModels?.LastOrDefault();

        /// <summary>
        /// With NullValueHandling.Ignore, a null list is left out of the JSON, and a JSON null does
        /// not replace the empty list set by the initializer.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual List<TrapezeWireModel> TrapezeWireModels { get; set; } = new();

        #endregion

        public CableHangerSettings()
        { }

        public CableHangerSettings(
            string version,
            string level,
            bool? includeInsulation,
            RodAttachmentSettings rodAttachmentSettings,
            List<string> mepIds,
            bool snappingRequireUpdate,
            SpacingAndOffsets spacingAndOffsets,
            List<HangerSettingsConditions> conditions,
            int hardwareQuantity,
            int couplingJamNutQuantity,
            Galrinix.InsulationSpecification insulationSpecification,
            string systemAbbreviation,
            string linkedModel,
            HangerFittingRotation rotation,
            double mepSize,
            Enum cableHangerType,
            double totalWireLength,
            List<TrapezeWireModel> trapezeWireModels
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
                rotation
            )
        {
            MepSize = mepSize;
            CableHangerType = cableHangerType;
            // Stores the caller's list itself, not a copy.
            TrapezeWireModels = trapezeWireModels;
        }

        public CableHangerSettings(CableHangerSettings settings) : base(settings)
        {
            MepSize = settings.MepSize;
            CableHangerType = settings.CableHangerType;
            // Each wire is cloned, so the copy can be edited without changing the source's wires.
            // The source list must not be null, since Select on null throws.
            TrapezeWireModels = settings.TrapezeWireModels.Select(w => w.Clone() as TrapezeWireModel).ToList();
        }

        /// <summary>
        /// True only when the base check passes and every wire either has overridden anchors (null
        /// counts as not overridden) or matches the condition's top hardware and secondary anchor
        /// type. With no wires, All is true and only the base check counts.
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
            if (newSettings is CableHangerSettings cHnagerSettings)
            {
                // The wires are replaced with fresh clones of this instance's wires before the
                // condition is applied, so applying it cannot alter this object's wires.
                cHnagerSettings.TrapezeWireModels = TrapezeWireModels.Select(twm => twm.Clone() as TrapezeWireModel).ToList();
                cHnagerSettings.ApplyConditionParameters(condition);
                // Set after the condition is applied, so the result keeps this instance's
                // insulation flag even if applying changed it.
                cHnagerSettings.IncludeInsulation = IncludeInsulation;
            }
            return newSettings;
        }

        public override void ProcessVariesParameters(HangerSettings oldHangerSettings)
        {
            base.ProcessVariesParameters(oldHangerSettings);
            // Throws ArgumentException when the old settings are not cable hanger settings, after
            // the base merge has already run.
            if (!(oldHangerSettings is CableHangerSettings oldSettings))
                throw new ArgumentException("Not valid type of settings");

            // When the type's description equals the varies sentinel, the whole wire list is taken
            // from the old settings and shares its list object. Otherwise wires are merged one by
            // one by index, so the old list needs at least as many wires.
            if (CableHangerType.GetDescription() == "<direct_varies>")
            {
                TrapezeWireModels = oldSettings.TrapezeWireModels;
            }
            else
            {
                for (int i = 0; i < TrapezeWireModels.Count; i++)
                {
                    var wire = TrapezeWireModels[i];
                    // Only an unset (null) override flag is inherited; an explicit true or false
                    // is kept.
                    if (!wire.AreAnchorsOverridden.HasValue)
                    {
                        wire.AreAnchorsOverridden = oldSettings.TrapezeWireModels[i].AreAnchorsOverridden;
                    }
                    // Checks run from the widest field down, because the primary anchor is chosen
                    // from wire size and the secondary from the primary anchor (see
                    // ApplyConditionParameters). A differing size therefore pulls all three values
                    // from the old wire, a differing primary anchor pulls both anchors, and a
                    // varying secondary pulls only itself.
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

        #region Public Static Methods

        public static bool HasWireAttachment(string hangerType)
        {
            // Null returns false without asking the type manager. Otherwise the result is whether
            // the shared CableHangerTypesManager instance knows the type.
            if (hangerType == null) return false;
            return CableHangerTypesManager.GetInstance().HasHangerType(hangerType);
        }

        #endregion

        /// <summary>
        /// Hardware and coupling jam nut counts are reset to zero rather than computed for cable
        /// hangers.
        /// </summary>
        public override void RefreshHardwareQuantity() => HardwareQuantity = 0;

        public override void RefreshCouplingJamNutsQuantity() => CouplingJamNutQuantity = 0;

        /// <summary>
        /// Any two settings are reported as having equal dimensions, so dimension comparison never
        /// separates cable hangers.
        /// </summary>
        public override bool HasEqualDimensions(HangerSettings hangerSettingsToCompare) => true;

        public override void ApplyConditionParameters(HangerSettingsConditions condition)
        {
            base.ApplyConditionParameters(condition);
            TrapezeWireModels.ForEach(wire => 
            { 
                // Only wires whose flag is explicitly false change, so null and true are both
                // skipped here, unlike HasCorrectCondition. The diameter is set first because the
                // primary anchor lookup reads it, and the secondary lookup takes the primary
                // chosen just before.
                if (wire.AreAnchorsOverridden == false)
                {
                    wire.Diameter = condition.RodDiameter;
                    wire.WirePrimaryAnchorSKU = HangerViewModelUtils.GetAvaliablePrimaryAnchor(condition, Rules.Enums.WireRodTypes.WIRE, wire.Diameter, wire.WireSize);
                    wire.WireSecondaryAnchorType = HangerViewModelUtils.GetAvaliableSecondaryAnchor(condition, wire.WirePrimaryAnchorSKU, wire.WireSize);
                }
            });
        }

        public virtual void UpdateByCondition(HangerPlacementRulesCondition condition)
        {
            TrapezeWireModels.ForEach(wire =>
            {
                // Unlike ApplyConditionParameters, this ignores AreAnchorsOverridden and writes
                // the rule's rod size, read in decimal feet, and its anchors onto every wire.
                wire.Diameter = condition.RodSize[BradeLia.Maths.Units.LengthUnits.DecimalFeet];
                wire.WirePrimaryAnchorSKU = condition.TopHardwareDescription;
                wire.WireSecondaryAnchorType = condition.SecondaryAnchorType;
            });
        }
    }
}
