/*
 * Extends the mono-hanger settings with a second rod, held in SecondRod, so that each hanger
 * carries two rod models. Each override first lets the base class handle the first rod and the
 * shared settings, then repeats the same step on SecondRod. Those steps resolve "varies"
 * placeholders from older settings, snap the diameter to an allowed size, and copy values from a
 * condition or placement rule. GetCorrectCondition picks its condition using the widest MEP size.
 * RodsData returns clones, so editing that list never changes either stored rod.
 */
using DirectShapeControl.Model.Anchors.Management;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.Model.Utils;
using DirectShapeControl.Static;
using Constants = DirectShapeControl.Static.Constants;
using BradeLia.Maths;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Net.Parameters;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DirectShapeModel.PrimaryAnchors;
using DirectShapeModel.Enums;
using DirectShapeControl.UI.ViewModel.Utils;
using global::Rules.Enums;

namespace DirectShapeControl.Model.Hangers
{
    /// <summary>
    /// Every override below calls the base version first, so base changes to the first rod and
    /// shared fields are finished before SecondRod is touched.
    /// </summary>
    public abstract class TwoRodsSinglePipeHangerSettings : MonoHangerSettings
    {
        /// <summary>
        /// Copies of both rods in hanger
        /// </summary>
        [JsonIgnore]
        public override List<RodModel> RodsData => new List<RodModel> { Rod.Clone(), SecondRod.Clone() };

        /// <summary>
        /// Second rod details in hanger
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual RodModel SecondRod { get; set; } = new RodModel();


        #region Constructors

        /// <summary>
        /// Leaves SecondRod as the fresh RodModel from its initializer; Json.NET can use this
        /// constructor and then fill in the properties.
        /// </summary>
        public TwoRodsSinglePipeHangerSettings()
        {
        }

        /// <summary>
        /// Passes every argument except secondRod to the base constructor and stores secondRod as
        /// given, so the caller and this object share that instance.
        /// </summary>
        public TwoRodsSinglePipeHangerSettings(string version,double mepSize, RodModel rod, RodModel secondRod, string level,
                                               bool? includeInsulation, RodAttachmentSettings rodAttachmentSettings, List<string> mepIds,
                                               bool snappingRequireUpdate, SpacingAndOffsets spacingAndOffsets,
                                               List<HangerSettingsConditions> conditions, int hardwareQuantity,
                                               int couplingJamNutQuantity, Galrinix.InsulationSpecification insulationSpecification,
                                               string systemAbbreviation, string linkedModel, HangerFittingRotation rotation, bool? isInsulationInsertOverriden,
                                               InsulationInsertsTypes insulationInsert, double elevationFromStructure, double elevationFloor,
                                               bool? isHangerTypeOverriden, string overridenHangerType)
            : base(version,mepSize, rod, level, includeInsulation, rodAttachmentSettings, mepIds, snappingRequireUpdate,
                   spacingAndOffsets, conditions, hardwareQuantity, couplingJamNutQuantity, insulationSpecification,
                   systemAbbreviation, linkedModel, rotation, isInsulationInsertOverriden, insulationInsert, elevationFromStructure, elevationFloor,
                   isHangerTypeOverriden, overridenHangerType)
        {
            SecondRod = secondRod;
        }

        #endregion //Constructors

        #region Methods

        public override void ProcessVariesParameters(HangerSettings oldHangerSettings)
        {
            base.ProcessVariesParameters(oldHangerSettings);

            // When the old settings are of another type, the cast gives null and every fallback
            // below resolves to a default.
            var typeHangerSettings = oldHangerSettings as TwoRodsSinglePipeHangerSettings;

            // rod
            foreach (PropertyInfo prop in SecondRod.GetType().GetProperties())
            {
                // Read-only properties are skipped, since SetValue on them would throw.
                if (!prop.CanWrite)
                    continue;

                // A property is replaced when any helper reports it as varying, checked against
                // the VARIES_VALUE number at E_DIGIT precision, the DIFFERENT_VALUES string, or
                // the bool check.
                if (VariesParameterUtils.IsNumberVaries(prop, SecondRod, Constants.VARIES_VALUE, Constants.Geometry.E_DIGIT) ||
                    VariesParameterUtils.IsStringVaries(prop, SecondRod, Constants.DIFFERENT_VALUES) ||
                    VariesParameterUtils.IsBoolVaries(prop, SecondRod))
                {
                    // When the old settings are not of this type or have no second rod, null is
                    // set, which gives the property type's default.
                    prop.SetValue(SecondRod, typeHangerSettings?.SecondRod != null ? prop.GetValue(typeHangerSettings.SecondRod) : null);
                }
            }

            // The hardware enums have their own VARIES member, so each is checked explicitly and
            // falls back to the enum default when the old rod has no value.
            if (SecondRod.RodTopHardware == RodTopHardware.VARIES)
                SecondRod.RodTopHardware = typeHangerSettings?.SecondRod?.RodTopHardware ?? default(RodTopHardware);

            if (SecondRod.SideBeamAttachment == RodTopHardware.VARIES)
                SecondRod.SideBeamAttachment = typeHangerSettings?.SecondRod?.SideBeamAttachment ?? default(RodTopHardware);

            if (SecondRod.CenterBeamAttachment == RodTopHardware.VARIES)
                SecondRod.CenterBeamAttachment = typeHangerSettings?.SecondRod?.CenterBeamAttachment ?? default(RodTopHardware);

            // Unlike the fields above, this one is always taken from the old second rod, or reset
            // to the default when there is none.
            SecondRod.OriginalRodTopHardware = typeHangerSettings?.SecondRod?.OriginalRodTopHardware ?? default(RodTopHardware);
        }

        public override void RefreshRodsDiameters()
        {
            base.RefreshRodsDiameters();

            AnchorManager anchorManager = AnchorManager.GetInstance();

            var rodsSizes = HangerModelUtils.GetPossibleRodSizes();
            // Diameter is stored in decimal feet, so it is wrapped in that unit before comparing
            // with the allowed sizes.
            Length secondRod = new Length(SecondRod.Diameter, LengthUnits.DecimalFeet);

            // An unlisted diameter is replaced by the first listed size, not the nearest one; the
            // anchor is then reset to the first anchor matching that new size.
            if (!rodsSizes.Any(d => d == secondRod))
            {
                Length firstAvaliable = rodsSizes.FirstOrDefault();

                SecondRod.Diameter = firstAvaliable.Value;
                SecondRod.Anchor = anchorManager.GetAnchorsByDiameter(firstAvaliable).FirstOrDefault().Number;
            }
        }

        public override HangerSettings GenerateNewSettingsByCondition(HangerSettingsConditions condition)
        {
            HangerSettings customHangerSettings = base.GenerateNewSettingsByCondition(condition);

            if (customHangerSettings is TwoRodsSinglePipeHangerSettings singlePipeHangerSettings)
            {
                // The rod is cloned before the condition is applied, so the condition's values
                // never reach this object's SecondRod.
                singlePipeHangerSettings.SecondRod = SecondRod.Clone();
                singlePipeHangerSettings.ApplyConditionParameters(condition);
            }
            return customHangerSettings;
        }

        public override void ApplyConditionParameters(HangerSettingsConditions condition)
        {
            base.ApplyConditionParameters(condition);

            // The anchor and top hardware are set only when the diameter is not overridden,
            // because the anchor is chosen for that diameter and the hardware type follows from
            // the anchor.
            if (SecondRod.IsDiameterOverridden == false)
            {
                SecondRod.Diameter = condition.RodDiameter;

                if (SecondRod.IsAnchorOverridden == false)
                {
                    // Remember to keep this agnostic of old and new rules.
                    SecondRod.Anchor = HangerViewModelUtils.GetAvaliablePrimaryAnchor(
                        condition, WireRodTypes.ROD, SecondRod.Diameter, "");

                    SecondRod.RodTopHardware =
                        PrimaryAnchorManager.GetHardwareType(SecondRod.Anchor);
                }
            }

            // The side and center beam clamps follow their own override flags, independent of the
            // diameter.
            if (SecondRod.IsSideBeamClampOverriden == false)
            {
                SecondRod.SideBeamAttachment = condition.SideBeamAttachment;
            }

            if (SecondRod.IsCenterBeamClampOverriden == false)
            {
                SecondRod.CenterBeamAttachment = condition.CenterBeamAttachment;
            }
        }

        /// <summary>
        /// Used to obtain the correct parameters from rule/condition table based on the mepSize
        /// </summary>
        /// <param name="mepSizes">Mep sizes</param>
        /// <returns>Return hanger settings conditions</returns>
        internal override HangerSettingsConditions GetCorrectCondition(List<Galrinix.MepSize> mepSizes)
        {
            if (mepSizes.IsNullOrEmpty())
                return null;

            // Fix issue when have two general from each side, so get the more wide.
            double mepMaxWidth = mepSizes.Select(m => m.Width).Max();
            // Picks the widest size, taking the first one on ties; for widths 4 and 6, the size
            // with width 6 is used.
            var mepSize = mepSizes.FirstOrDefault(m => m.Width == mepMaxWidth);

            // Takes the first single-type condition, in list order, whose inclusive min–max range
            // holds the larger side; for a 6 by 8 size, 8 is compared.
            var minHardwareCondition = Conditions
                .FirstOrDefault(cond => HangerModelUtils.IsSingleHangerType(cond.HangerType) &&
                                        Math.Max(mepSize.Width, mepSize.Height).IsGreaterThanEqualTo(cond.MepSizeMin) &&
                                        Math.Max(mepSize.Width, mepSize.Height).IsLessThanEqualTo(cond.MepSizeMax));

            if (minHardwareCondition != null)
            {
                // This is written onto the instance held in Conditions before any clone, so that
                // entry changes too; a null IncludeInsulation becomes false.
                minHardwareCondition.IncludeInsulation = IncludeInsulation.GetValueOrDefault();

                if (IsHangerTypeOverriden == true || IsInsulationInsertOverriden == true)
                {
                    // Cloning keeps the hanger-type and insert overrides below out of the shared
                    // Conditions entry.
                    minHardwareCondition = minHardwareCondition.Clone();
                }

                // An empty override type is ignored and the condition's own hanger type stays.
                if (IsHangerTypeOverriden == true && !string.IsNullOrEmpty(OverridenHangerType))
                    minHardwareCondition.HangerType = OverridenHangerType;

                if (IsInsulationInsertOverriden == true)
                    minHardwareCondition.InsulationInsert = InsulationInsert;
            }

            return minHardwareCondition;
        }

        public override void UpdateByCondition(HangerPlacementRulesCondition condition)
        {
            base.UpdateByCondition(condition);

            // Rule values are copied unconditionally, ignoring the rod's override flags, unlike
            // ApplyConditionParameters.
            SecondRod.RodTopHardware = condition.RodTopHardware;
            SecondRod.OriginalRodTopHardware = condition.RodTopHardware;
            SecondRod.CenterBeamAttachment = condition.CenterBeamClamp;
            SecondRod.SideBeamAttachment = condition.SideBeamClamp;
            // The rod size is read in decimal feet to match the unit Diameter is stored in.
            SecondRod.Diameter = condition.RodSize[LengthUnits.DecimalFeet];
            SecondRod.Anchor = condition.TopHardwareDescription ?? string.Empty;
        }

        public override void RefreshHardwareQuantity()
        {
            // The quantity is fixed at four, whatever the rods or the conditions hold.
            HardwareQuantity = 4;
        }
        #endregion //Methods
    }
}
