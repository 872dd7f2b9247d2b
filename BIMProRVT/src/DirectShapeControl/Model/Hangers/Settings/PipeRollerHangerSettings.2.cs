/*
 * Holds the settings for a pipe roller hanger on the shared washer-styled mono hanger base, adding
 * the PipeRollerHangerType variant, which the descriptive names are read from. GetDefault produces
 * a starter instance with fixed rod and hardware choices. Clone builds an independent copy first
 * through the constructor, then through the extra members. ProcessVariesParameters resolves a
 * VARIES variant from previous settings of the same class, and HasEqualDimensions rejects other
 * classes before the base compares. RefreshHardwareQuantity sets the washer/nut count to 2.
 */
using DirectShapeControl.Enums;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.Model.Utils;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using static DirectShapeControl.Static.Constants;

namespace DirectShapeControl.Model.Hangers.Settings
{
    public class PipeRollerHangerSettings : WasherStyledMonoHangerSettings
    {
        /// <summary>
        /// Derived values are marked JsonIgnore so they are recomputed from the stored variant and
        /// are not written to the JSON.
        /// </summary>
        [JsonIgnore]
        public override string ClassHangerType => PipeRollerHangerType.GetDescription();
        [JsonIgnore]
        public override string Abbreviation => "PRH";
        /// <summary>
        /// There is no preview image for this hanger, so an empty string is returned.
        /// </summary>
        [JsonIgnore]
        public override string Base64Preview => string.Empty;
        [JsonIgnore]
        public override string Name => "Pipe Roller Hanger";
        [JsonIgnore]
        public override string HangerVisualName => PipeRollerHangerType.GetDescription();
        [JsonIgnore]
        public override HangerTypes HangerShape => HangerTypes.PIPE_ROLLER;

        /// <summary>
        /// When the JSON omits this property, Populate makes Json.NET assign
        /// PipeRollerHangerTypes.DEFAULT during deserialization.
        /// </summary>
        [DefaultValue(PipeRollerHangerTypes.DEFAULT)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public virtual PipeRollerHangerTypes PipeRollerHangerType { get; set; }

        /// <summary>
        /// Serves deserialization. The variant is set afterwards by Json.NET.
        /// </summary>
        public PipeRollerHangerSettings()
            : base() { }

        /// <summary>
        /// Initialize a new instance of <see cref="PipeRollerHangerSettings"/>
        /// </summary>
        /// <param name="version">Settings version</param>
        /// <param name="mepSize">Size in double represents feets</param>
        /// <param name="rod">Rod</param>
        /// <param name="isHangerWasherOverriden">Overriden washer</param>
        /// <param name="hangerWasher">Name of current hanger washer</param>
        /// <param name="hangerNut">Name of current nut</param>
        /// <param name="level">level of family instance</param>
        /// <param name="includeInsulation">Insulation properties if was used</param>
        /// <param name="rodAttachmentSettings">Attachment settings for part/rod</param>
        /// <param name="mepIds">Elements ids for serialize elements from document</param>
        /// <param name="type">Type of hanger</param>
        /// <param name="snappingRequireUpdate">Require update of calculation admin point</param>
        /// <param name="spacingAndOffsets">Settings main properties</param>
        /// <param name="conditions">Settings dependancy</param>
        /// <param name="hardwareQuantity">Washer/Nut quantity</param>
        /// <param name="insulationSpecification">Selected insulation specification</param>
        public PipeRollerHangerSettings(string version, double mepSize, RodModel rod, bool? isHangerWasherOverriden, string hangerWasher, string hangerNut, string level, bool? includeInsulation, RodAttachmentSettings rodAttachmentSettings,
             List<string> mepIds, PipeRollerHangerTypes type, bool snappingRequireUpdate, SpacingAndOffsets spacingAndOffsets, List<HangerSettingsConditions> conditions, int hardwareQuantity, int couplingJamNutQuantity, Galrinix.InsulationSpecification insulationSpecification,
             string systemAbbreviation,
             string linkedModel,
             HangerFittingRotation rotation,
             bool? isInsulationInsertOverriden,
             InsulationInsertsTypes insulationInsert,
             double elevationFromStructure,
             double elevationFloor,
             bool? isHangerTypeOverriden,
             string overridenHangerType)
            : base(version, mepSize, rod, isHangerWasherOverriden, hangerWasher, hangerNut, level, includeInsulation, rodAttachmentSettings,
                  mepIds, snappingRequireUpdate, spacingAndOffsets, conditions, hardwareQuantity, couplingJamNutQuantity, insulationSpecification, systemAbbreviation, linkedModel, rotation,
                  isInsulationInsertOverriden,
                  insulationInsert,
                  elevationFromStructure,
                  elevationFloor,
                  isHangerTypeOverriden,
                  overridenHangerType)
        {
            // The roller variant is kept here, and every other value is handed to the base
            // constructor.
            PipeRollerHangerType = type;
        }

        /// <summary>
        /// The base resolves its own placeholders before the class check, so if that check throws,
        /// the base changes are already applied.
        /// </summary>
        public override void ProcessVariesParameters(HangerSettings oldHangerSettings)
        {
            base.ProcessVariesParameters(oldHangerSettings);

            // Null and any other settings class both fail this test and raise ArgumentException.
            if (!((oldHangerSettings as PipeRollerHangerSettings) is PipeRollerHangerSettings oldSettings))
            {
                throw new ArgumentException("Not valid type of settings");
            }

            // VARIES adopts the previous variant, for example VARIES with old DEFAULT becomes
            // DEFAULT. Any concrete variant is kept.
            if (PipeRollerHangerType == PipeRollerHangerTypes.VARIES)
            {
                PipeRollerHangerType = oldSettings.PipeRollerHangerType;
            }
        }

        /// <summary>
        /// Another class or null gives false at once. Two roller settings are compared only by the
        /// base.
        /// </summary>
        public override bool HasEqualDimensions(HangerSettings hangerSettingsToCompare)
        {
            if (!(hangerSettingsToCompare is PipeRollerHangerSettings settings))
            {
                return false;
            }

            return base.HasEqualDimensions(hangerSettingsToCompare);
        }

        /// <summary>
        /// The same 3/8" value is used as the MEP size and the rod size. If Value is in feet, as
        /// the constructor docs say, this is 0.375 / 12 = 0.03125.
        /// </summary>
        public static PipeRollerHangerSettings GetDefault()
        {
            var mepSize = new Length("3/8\"", LengthUnits.FractionalFootInches).Value;
            var rod = new RodModel(string.Format(DirectShapeControl.Static.Constants.Rods.NAME_PATTERN, 1), false, 1, false, mepSize, "07542-PWR", "Welded Beam Attachment");

            // Starts from the DEFAULT variant with zero hardware and jam nut counts, empty MEP ids
            // and conditions, nearest-structure attachment with AUTO and a null linkedModel.
            return new PipeRollerHangerSettings("0.0.16", mepSize, rod, false, "Flat Washer", "Hex Nut", string.Empty,
                true, new RodAttachmentSettings(RodAttachment.NEAREST_STRUCTURE, AUTO), new List<string>(), PipeRollerHangerTypes.DEFAULT, false, SpacingAndOffsets.Default, new List<HangerSettingsConditions>(), 0, 0, new Galrinix.InsulationSpecification(), string.Empty, null, HangerFittingRotation.NONE, false, InsulationInsertsTypes.None, 0, 0, false, string.Empty);
        }

        /// <summary>
        /// Rod, spacing, conditions, insulation specification and field points are cloned, and
        /// MepIds is copied into a new list. RodAttachmentSettings and RemovedHangers are assigned
        /// as they are, with no Clone call.
        /// </summary>
        public override HangerSettings Clone()
        {
            var version = this.Version;
            var mepSize = this.MepSize;
            var rod = this.Rod.Clone();
            var isHangerWasherOverriden = this.IsHangerWasherOverriden;
            var hangerWasher = this.HangerWasher;
            var hangerNut = this.HangerNut;
            var level = this.Level;
            var includeInsulation = this.IncludeInsulation;
            var rodAttachmentSettings = this.RodAttachmentSettings;
            // There are no null guards on MepIds, Rod or InsulationSpecification, so all three
            // must be set before Clone is called.
            var mepIds = this.MepIds.ToList();
            var type = this.PipeRollerHangerType;
            var snappingRequireUpdate = this.SnappingRequireUpdate;
            var spacingAndOffsets = this.SpacingAndOffsets?.CloneNecessary();
            // Null Conditions becomes an empty list, while null SpacingAndOffsets stays null.
            var conditions = this.Conditions?.Select(c => c.Clone())?.ToList() ?? new List<HangerSettingsConditions>();

            var valueWithoutFieldModelPoints = new PipeRollerHangerSettings(
                version, mepSize, rod, isHangerWasherOverriden,
                hangerWasher, hangerNut, level, includeInsulation,
                rodAttachmentSettings,
                mepIds,
                type,
                snappingRequireUpdate,
                spacingAndOffsets,
                conditions,
                this.HardwareQuantity,
                this.CouplingJamNutQuantity,
                this.InsulationSpecification.Clone(),
                this.SystemAbbreviation,
                this.LinkedModel,
                this.Rotation,
                this.IsInsulationInsertOverriden,
                this.InsulationInsert,
                this.ElevationFromStructure,
                this.ElevationFloor,
                this.IsHangerTypeOverriden,
                this.OverridenHangerType);

            // These members are outside the constructor's parameters, so they are copied once the
            // new instance exists. A null FieldPoints stays null.
            valueWithoutFieldModelPoints.FieldPoints = this.FieldPoints?.Select(p => p.Clone())?.ToList();
            valueWithoutFieldModelPoints.IsExtraHanger = this.IsExtraHanger;
            valueWithoutFieldModelPoints.RemovedHangers = this.RemovedHangers;

            return valueWithoutFieldModelPoints;
        }

        /// <summary>
        /// The washer/nut quantity is fixed at 2 for this hanger. For example, a default instance
        /// built with 0 holds 2 after this runs.
        /// </summary>
        public override void RefreshHardwareQuantity()
        {
            this.HardwareQuantity = 2;
        }

        internal static List<Length> GetPossibleRodSizes()
        {
            // Uses the shared rod size list from HangerModelUtils.
            return HangerModelUtils.GetPossibleRodSizes();
        }

        internal static List<DirectShapeModel.Enums.WasherTypes> GetPossibleWasherStyles()
        {
            // Only round washers are offered.
            return new List<DirectShapeModel.Enums.WasherTypes>() { DirectShapeModel.Enums.WasherTypes.Round };
        }
    }
}
