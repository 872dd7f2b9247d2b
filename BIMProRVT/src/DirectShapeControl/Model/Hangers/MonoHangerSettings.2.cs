/*
 * Holds the settings for a single-rod hanger on a round MEP run: one rod model, an insulation
 * insert choice, elevations and override flags, plus obsolete rod fields that JSON still reads and
 * writes. GetCorrectCondition finds the condition whose size range covers the widest MEP size.
 * When any override flag is set, it clones that condition and writes the overridden values into
 * the clone. HasCorrectCondition checks the current settings against a condition and counts each
 * overridden value as a match. GenerateNewSettingsByCondition and ApplyConditionParameters copy
 * condition values into the rod, except where a flag protects them. ProcessVariesParameters
 * replaces "varies" placeholders with values from a previous settings object.
 */
using DirectShapeControl.Model.Anchors.Management;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.Model.Utils;
using DirectShapeControl.Static;
using DirectShapeControl.UI.ViewModel.Utils;
using DirectShapeModel.Enums;
using DirectShapeModel.PrimaryAnchors;
using Galrinix;
using BradeLia.Maths;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Net.Parameters;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DirectShapeModel.Hangers.Settings;

namespace DirectShapeControl.Model.Hangers
{
    public abstract class MonoHangerSettings : HangerSettings, IHasRods, IInsulationInsertable, IPlacementConditionUpdateable
    {
        /// <summary>
        /// Serialized under the JSON name "PipeSize". With Populate, a missing value is read back
        /// as 0.03.
        /// </summary>
        [JsonProperty(PropertyName = "PipeSize", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(0.03)] public virtual double MepSize { get; set; }
        [JsonIgnore] public override MepSystemShape MepSupport => MepSystemShape.ROUND;
        /// <summary>
        /// The obsolete fields below still take part in JSON with Populate defaults. The methods in
        /// this class read and write rod values through Rod instead.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [Obsolete] [DefaultValue(1.0)] public virtual double RodLength { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [Obsolete] [DefaultValue(0.03)] public virtual double RodDiameter { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [Obsolete] [DefaultValue("07542-PWR")] public virtual string Anchor { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Ignore)]
        [Obsolete] [DefaultValue("Beam Clamp")] public virtual string HangerClamp { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Ignore)]
        [Obsolete] [DefaultValue("Welded Beam Attachment")] public virtual string WeldedBeamAttachment { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] [Obsolete] public virtual double ClampZOffset { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Ignore)]
        [Obsolete] [DefaultValue(0)] public RodTopHardware RodTopHardware { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Ignore)]
        [Obsolete] [DefaultValue(false)] public bool IsClampInverted { get; set; }
        [JsonIgnore]
        public List<string> PossibleOverridens => HangerModelUtils.MonoRodTypes.ToList();
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public InsulationInsertsTypes InsulationInsert { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] public double ElevationFromStructure { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] public double ElevationFloor { get; set; }
        /// <summary>
        /// Returns a new one-item list holding Rod.Clone(), so replacing items in it does not
        /// change which rod this object holds.
        /// </summary>
        [JsonIgnore] public virtual List<RodModel> RodsData => new List<RodModel>() { Rod.Clone() };
        public MonoHangerSettings(string version, double mepSize, RodModel rod, string level, bool? includeInsulation, RodAttachmentSettings rodAttachmentSettings, List<string> mepIds, bool snappingRequireUpdate, SpacingAndOffsets spacingAndOffsets, List<HangerSettingsConditions> conditions, int hardwareQuantity, int couplingJamNutQuantity, Galrinix.InsulationSpecification insulationSpecification, string systemAbbreviation, string linkedModel, HangerFittingRotation rotation, bool? isInsulationInsertOverriden, InsulationInsertsTypes insulationInsert, double elevationFromStructure, double elevationFloor, bool? isHangerTypeOverriden, string overridenHangerType) : base(version, level, includeInsulation, rodAttachmentSettings, mepIds, snappingRequireUpdate, spacingAndOffsets, conditions, hardwareQuantity, couplingJamNutQuantity, insulationSpecification, systemAbbreviation, linkedModel, rotation)
        {
            MepSize = mepSize;
            // A null rod is replaced so that every later method can dereference Rod without a
            // check.
            Rod = rod ?? new RodModel();
            IsInsulationInsertOverriden = isInsulationInsertOverriden;
            InsulationInsert = insulationInsert;
            ElevationFromStructure = elevationFromStructure;
            ElevationFloor = elevationFloor;
            IsHangerTypeOverriden = isHangerTypeOverriden;
            OverridenHangerType = overridenHangerType;
        }
        /// <summary>
        /// Leaves properties at their initializers: Rod is a new RodModel, the override flags are
        /// false, the insert list is empty and OverridenHangerType is empty.
        /// </summary>
        public MonoHangerSettings() { }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)] public override SpacingAndOffsets SpacingAndOffsets { get; set; }
        /// <summary>
        /// Returns the type of the first insert whose range contains mepSize, so list order decides
        /// which one wins when ranges overlap. An empty list or no match gives None.
        /// </summary>
        public InsulationInsertsTypes GetInsulationInsert(double mepSize)
        {
            var insulationInsert = InsulationInserts.FirstOrDefault(i => i.WithinRange(mepSize));
            if (insulationInsert == null)
                return InsulationInsertsTypes.None;

            return insulationInsert.Type;
        }
        [JsonIgnore] public override HangerAssignmentTypes AssignmentType => HangerAssignmentTypes.SINGLE;
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual bool? IsHangerTypeOverriden { get; set; } = false;
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual string OverridenHangerType { get; set; } = string.Empty;
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual bool? IsInsulationInsertOverriden { get; set; } = false;
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<DirectShapeModel.InsulationInsert> InsulationInserts { get; set; } = new List<DirectShapeModel.InsulationInsert>();
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual RodModel Rod { get; set; } = new RodModel();
        /// <summary>
        /// Converts Rod.Diameter from decimal feet to a Length and looks for it among the allowed
        /// rod sizes. If it is not listed, the diameter is reset to the first allowed size and the
        /// anchor to the first anchor for that size. For example, a diameter of 0.03 that is
        /// missing from the list becomes the list's first value. A diameter that is already allowed
        /// is left alone.
        /// </summary>
        public virtual void RefreshRodsDiameters()
        {
            AnchorManager manager = AnchorManager.GetInstance();
            var possibleRodSizes = HangerModelUtils.GetPossibleRodSizes();
            Length rod = new Length(Rod.Diameter, LengthUnits.DecimalFeet);
            if (!possibleRodSizes.Any(d => d == rod))
            {
                Length firstRodSize = possibleRodSizes.FirstOrDefault();
                Rod.Diameter = firstRodSize.Value;
                Rod.Anchor = manager.GetAnchorsByDiameter(firstRodSize).FirstOrDefault().Number;
            }
        }
        /// <summary>
        /// Runs the base step first. It then handles every writable Rod property whose number,
        /// string or bool value is a varies marker, copying that property from the old settings'
        /// rod. Enum fields are not covered by those three checks, so the VARIES enum cases are
        /// handled one by one afterwards.
        /// </summary>
        public override void ProcessVariesParameters(HangerSettings oldHangerSettings)
        {
            base.ProcessVariesParameters(oldHangerSettings);
            var oldHangerSettingsToCopy = oldHangerSettings as MonoHangerSettings;
            foreach (System.Reflection.PropertyInfo prop in Rod.GetType().GetProperties())
            {
                if (prop.CanWrite)
                {
                    if (prop.IsNumberVaries(Rod, Constants.VARIES_VALUE, Constants.Geometry.E_DIGIT) ||
                        prop.IsStringVaries(Rod, Constants.DIFFERENT_VALUES) || prop.IsBoolVaries(Rod))
                    {
                        // When the previous settings are not mono settings or have no rod, null is
                        // set, which gives the property type's default.
                        prop.SetValue(Rod, oldHangerSettingsToCopy?.Rod != null ? prop.GetValue(oldHangerSettingsToCopy.Rod) : null);
                    }
                }
            }

            // The flag is compared with false, so a null flag keeps the stored type and only an
            // explicit false clears it.
            if (IsHangerTypeOverriden == false)
            {
                OverridenHangerType = string.Empty;
            }

            // The old settings' insert value replaces the VARIES placeholder.
            if (InsulationInsert == InsulationInsertsTypes.VARIES)
            {
                InsulationInsert = oldHangerSettingsToCopy.InsulationInsert;
            }

            // Each VARIES attachment falls back to the enum default when the old settings are not
            // mono settings or have no rod.
            if (Rod.RodTopHardware == RodTopHardware.VARIES)
            {
                Rod.RodTopHardware = oldHangerSettingsToCopy?.Rod?.RodTopHardware ?? default;
            }

            if (Rod.SideBeamAttachment == RodTopHardware.VARIES)
            {
                Rod.SideBeamAttachment = oldHangerSettingsToCopy?.Rod?.SideBeamAttachment ?? default;
            }

            if (Rod.CenterBeamAttachment == RodTopHardware.VARIES)
            {
                Rod.CenterBeamAttachment = oldHangerSettingsToCopy?.Rod?.CenterBeamAttachment ?? default;
            }
            // The elevations are overwritten on every call, whether or not they varied. They
            // become 0 when the old settings are not mono settings.
            this.ElevationFromStructure = (oldHangerSettingsToCopy?.ElevationFromStructure) ?? 0;
            this.ElevationFloor = (oldHangerSettingsToCopy?.ElevationFloor) ?? 0;
            // Always copied from the old rod, or the enum default when there is none.
            Rod.OriginalRodTopHardware =  (oldHangerSettingsToCopy?.Rod?.OriginalRodTopHardware) ?? default;
        }

        /// <summary>
        /// Only rod length is compared, with tolerance Constants.Geometry.E. Diameter and hardware
        /// differences do not make dimensions unequal.
        /// </summary>
        public override bool HasEqualDimensions(HangerSettings hangerSettingsToCompare)
        {
            return Math.Abs(Rod.Length - (hangerSettingsToCompare as MonoHangerSettings).Rod.Length) < Constants.Geometry.E;
        }

        public override void RefreshHardwareQuantity()
        {
            // The count is fixed at 2 and does not depend on the rod.
            HardwareQuantity = 2;
        }

        public override void RefreshCouplingJamNutsQuantity()
        {
            // The count is worked out by the base helper from this hanger's single rod.
            CouplingJamNutQuantity = GetCouplingJamNutsQuantity(Rod);
        }

        /// <summary>
        /// A null condition always matches. Otherwise the base check must pass, and each of
        /// diameter, anchor, both beam attachments and the insulation insert must either equal the
        /// condition or have its override flag true. For example, a rod diameter of 0.05 against a
        /// condition of 0.04 still passes when IsDiameterOverridden is true.
        /// </summary>
        public override bool HasCorrectCondition(HangerSettingsConditions condition)
        {
            if (condition == null)
                return true;
            
            var baseEquals = base.HasCorrectCondition(condition);
            var doubleEquals = ScalarMath.IsAlmostEqualTo(Rod.Diameter, condition.RodDiameter);
            var overriddenCorrect = Rod.IsDiameterOverridden == true;

            var topHardwareDescriptionEquals = Rod.Anchor == condition.TopHardwareDescription;
            var anchorOverridden = Rod.IsAnchorOverridden == true;
            var centerBeamAttachmentEquals = Rod.CenterBeamAttachment == condition.CenterBeamAttachment;
            var centerClampOverridden = Rod.IsCenterBeamClampOverriden == true;
            var sideBeamAttachmentEquals = Rod.SideBeamAttachment == condition.SideBeamAttachment;
            var sideClampOverridden = Rod.IsSideBeamClampOverriden == true;
            var insulationInsertEquals = InsulationInsert == condition.InsulationInsert;
            var firstCondition = baseEquals && (doubleEquals || overriddenCorrect);
            var secondCondition = (topHardwareDescriptionEquals || anchorOverridden) && (centerBeamAttachmentEquals || centerClampOverridden) && (sideBeamAttachmentEquals || sideClampOverridden);
            var thirdCondition = insulationInsertEquals || IsInsulationInsertOverriden == true;
            return firstCondition && secondCondition && thirdCondition;
        }

        /// <summary>
        /// The base creates the new settings. This object's rod clone and override flags are copied
        /// before ApplyConditionParameters runs, because that method reads the flags to decide
        /// which rod values the condition may overwrite.
        /// </summary>
        public override HangerSettings GenerateNewSettingsByCondition(HangerSettingsConditions condition)
        {
            var newHangerSettings = base.GenerateNewSettingsByCondition(condition);

            if (newHangerSettings is MonoHangerSettings mono)
            {
                mono.Rod = Rod.Clone();
                mono.IsHangerTypeOverriden = IsHangerTypeOverriden;
                mono.OverridenHangerType = OverridenHangerType;
                mono.IsInsulationInsertOverriden = IsInsulationInsertOverriden;
                mono.InsulationInsert = InsulationInsert;
                mono.ApplyConditionParameters(condition);
            }
            return newHangerSettings;
        }

        /// <summary>
        /// Each flag is tested with == false, so a null flag is treated like an override and keeps
        /// the current value. The anchor is recomputed only when neither diameter nor anchor is
        /// overridden. RodTopHardware is then derived from that anchor.
        /// </summary>
        public override void ApplyConditionParameters(HangerSettingsConditions condition)
        {
            base.ApplyConditionParameters(condition);
            if (Rod.IsDiameterOverridden == false)
            {
                Rod.Diameter = condition.RodDiameter;
                if (Rod.IsAnchorOverridden == false)
                {
                    Rod.Anchor = HangerViewModelUtils.GetAvaliablePrimaryAnchor(condition, global::Rules.Enums.WireRodTypes.ROD, Rod.Diameter);
                    Rod.RodTopHardware = PrimaryAnchorManager.GetHardwareType(this.Rod.Anchor);
                }
            }
            if (Rod.IsSideBeamClampOverriden == false)
            {
                Rod.SideBeamAttachment = condition.SideBeamAttachment;
            }
            if (Rod.IsCenterBeamClampOverriden == false)
            {
                Rod.CenterBeamAttachment = condition.CenterBeamAttachment;
            }
        }
        /// <summary>
        /// Returns null for a null or empty list. Otherwise it picks the widest MEP size, taking
        /// the first one on a tie, and matches the larger of its width and height against each
        /// single-hanger condition's min and max. For example, sizes 0.1x0.1 and 0.2x0.15 give the
        /// lookup value 0.2. The first matching condition in Conditions wins.
        /// </summary>
        internal override HangerSettingsConditions GetCorrectCondition(List<Galrinix.MepSize> mepSizes)
        {
            if (mepSizes.IsNullOrEmpty())
                return null;

            var maxWidth = mepSizes.Select(m => m.Width).Max();
            var mepSize = mepSizes.FirstOrDefault(m => m.Width == maxWidth);

            var condition = Conditions.FirstOrDefault(cond => HangerModelUtils.IsSingleHangerType(cond.HangerType) &&
            ScalarMath.IsGreaterThanEqualTo(Math.Max(mepSize.Width, mepSize.Height), cond.MepSizeMin) &&
            ScalarMath.IsLessThanEqualTo(Math.Max(mepSize.Width, mepSize.Height), cond.MepSizeMax));

            if (condition != null && HangerModelUtils.IsMonoRodHangerType(condition.HangerType))
            {
                // This is written onto the condition object taken from Conditions before any clone
                // is made, so the stored entry is changed as well.
                condition.IncludeInsulation = IncludeInsulation.GetValueOrDefault();
                if (IsHangerTypeOverriden == true || Rod.IsDiameterOverridden == true || IsInsulationInsertOverriden == true ||
                    Rod.IsAnchorOverridden == true ||
                    Rod.IsSideBeamClampOverriden == true || Rod.IsCenterBeamClampOverriden == true)
                {
                    // The clone stops the overridden values written below from changing the entry
                    // stored in Conditions.
                    condition = condition.Clone();
                }
                if (IsHangerTypeOverriden == true && !string.IsNullOrEmpty(OverridenHangerType))
                {
                    condition.HangerType = OverridenHangerType;
                }
                if (Rod.IsDiameterOverridden == true)
                {
                    condition.RodDiameter = Rod.Diameter;
                }
                // The anchor description comes from Rod when either the diameter or the anchor
                // flag is set.
                if (Rod.IsDiameterOverridden == true || Rod.IsAnchorOverridden == true)
                {
                    condition.TopHardwareDescription = Rod.Anchor;
                }
                if (Rod.IsCenterBeamClampOverriden == true)
                {
                    condition.CenterBeamAttachment = Rod.CenterBeamAttachment;
                }
                if (Rod.IsSideBeamClampOverriden == true)
                {
                    condition.SideBeamAttachment = Rod.SideBeamAttachment;
                }
                if (IsInsulationInsertOverriden == true)
                {
                    condition.InsulationInsert = InsulationInsert;
                }
            }
            return condition;
        }
        /// <summary>
        /// Overwrites the rod from a placement rule condition without checking any override flag.
        /// RodTopHardware and OriginalRodTopHardware receive the same value, RodSize is read in
        /// decimal feet, and a null description becomes an empty string.
        /// </summary>
        public virtual void UpdateByCondition(HangerPlacementRulesCondition condition)
        {
            Rod.RodTopHardware = condition.RodTopHardware;
            Rod.OriginalRodTopHardware = condition.RodTopHardware;
            Rod.CenterBeamAttachment = condition.CenterBeamClamp;
            Rod.SideBeamAttachment = condition.SideBeamClamp;
            Rod.Diameter = condition.RodSize[LengthUnits.DecimalFeet];
            Rod.Anchor = condition.TopHardwareDescription ?? string.Empty;
        }
    }
}
