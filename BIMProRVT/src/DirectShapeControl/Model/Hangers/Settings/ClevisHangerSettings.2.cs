/*
 * Holds the settings for a clevis-style hanger on top of the shared washer-styled mono hanger
 * base, and adds one selectable variant, Type, which drives the abbreviation and the display
 * names. GetDefault builds a starter instance with fixed rod, washer, nut and attachment choices.
 * Clone rebuilds a separate copy through the full constructor and then sets the members that
 * constructor does not take. ProcessVariesParameters and HasEqualDimensions add a check that the
 * other settings are also clevis settings, so they only work with settings of the same class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.UI;
using DirectShapeControl.Enums;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Utils;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.UI.Extensions;
using Newtonsoft.Json;
using static DirectShapeControl.Static.Constants;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.Model.Hangers.Rods;
using BradeLia.Maths;
using System.ComponentModel;

namespace DirectShapeControl.Model.Hangers.Settings
{
    public class ClevisHangerSettings : WasherStyledMonoHangerSettings
    {
        /// <summary>
        /// Computed display values carry JsonIgnore, so only stored settings, not what is derived
        /// from them, are written to the serialized JSON.
        /// </summary>
        [JsonIgnore]
        public override string ClassHangerType => Type.GetDescription();
        [JsonIgnore]
        public override string Abbreviation => GetAbbreviation(this.Type);
        /// <summary>
        /// The preview image is the embedded resource's bytes encoded as a Base64 string, ready for
        /// display.
        /// </summary>
        [JsonIgnore]
        public override string Base64Preview => BradeLia.UI.Extensions.EmbeddedResource.Clevis_Hanger.ByteArray.AsBase64();
        [JsonIgnore]
        public override string Name => "Clevis Hanger";
        
        [JsonIgnore]
        public override string HangerVisualName => Type.GetDescription();

        [JsonIgnore]
        public override HangerTypes HangerShape => HangerTypes.CLEVIS;

        /// <summary>
        /// With DefaultValueHandling.Populate, Json.NET assigns ClevisHangerTypes.DEFAULT when the
        /// JSON has no Type property, so partial saved settings still load with a valid variant.
        /// </summary>
        [DefaultValue(ClevisHangerTypes.DEFAULT)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public virtual ClevisHangerTypes Type { get; set; }

        /// <summary>
        /// Parameterless constructor for deserialization. Type keeps default(ClevisHangerTypes)
        /// until Json.NET or a caller sets it.
        /// </summary>
        public ClevisHangerSettings()
         : base() { }

        /// <summary>
        /// Initialize a new instance of <see cref="ClevisHangerSettings"/>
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
        /// <param name="snappingRequireUpdate">Require update of calculation admin point</param>
        /// <param name="spacingAndOffsets">Settings main properties</param>
        /// <param name="conditions">Settings dependancy</param>
        /// <param name="hardwareQuantity">Washer/Nut quantity</param>
        /// <param name="insulationSpecification">Selected insulation specification</param>
        public ClevisHangerSettings(string version, double mepSize, RodModel rod, bool? isHangerWasherOverriden, string hangerWasher, string hangerNut, string level, bool? includeInsulation, RodAttachmentSettings rodAttachmentSettings,
            List<string> mepIds, ClevisHangerTypes type, bool snappingRequireUpdate, SpacingAndOffsets spacingAndOffsets, List<HangerSettingsConditions> conditions, int hardwareQuantity, int couplingJamNutQuantity, Galrinix.InsulationSpecification insulationSpecification,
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
            // Only the clevis variant is stored here. Every other argument goes to the base
            // constructor.
            this.Type = type;
        }

        /// <summary>
        /// The new modifier hides the base's static GetDefault, so
        /// ClevisHangerSettings.GetDefault() returns clevis settings. It simply picks the DEFAULT
        /// variant.
        /// </summary>
        public new static ClevisHangerSettings GetDefault()
        {
            return GetDefault(ClevisHangerTypes.DEFAULT);
        }
        
        public static ClevisHangerSettings GetDefault(ClevisHangerTypes clevisHangerType)
        {
            // The 3/8" text is parsed as fractional feet-inches. If Value is in feet, as the
            // constructor docs say of mepSize, this gives 0.375 / 12 = 0.03125. The same number is
            // used as both the MEP size and the rod size.
            var mepSize = new Length("3/8\"", LengthUnits.FractionalFootInches).Value;
            // The rod name comes from NAME_PATTERN with index 1, and fixed part and attachment
            // strings complete the rod.
            var rod = new RodModel(string.Format(DirectShapeControl.Static.Constants.Rods.NAME_PATTERN, 1), false, 1, false, mepSize, "07542-PWR", "Welded Beam Attachment");

            // Defaults: the washer is not overridden, insulation is included, the rod attaches to
            // the nearest structure with AUTO, there are no MEP ids or conditions, hardware and
            // jam nut counts are zero, there is no rotation or insulation insert, elevations are
            // zero and the hanger-type override is empty. Only linkedModel is null.
            return new ClevisHangerSettings("0.0.16", mepSize, rod, false, "Flat Washer", "Hex Nut", string.Empty,
                true, new RodAttachmentSettings(RodAttachment.NEAREST_STRUCTURE, AUTO), new List<string>(), clevisHangerType, false, SpacingAndOffsets.Default, new List<HangerSettingsConditions>(), 0, 0, new Galrinix.InsulationSpecification(), string.Empty, null, HangerFittingRotation.NONE, false, InsulationInsertsTypes.None, 0, 0, false, string.Empty);
        }

        internal static List<Length> GetPossibleRodSizes()
        {
            return HangerModelUtils.GetPossibleRodSizes();
        }

        /// <summary>
        /// Round is the only washer style offered for this hanger.
        /// </summary>
        internal static List<DirectShapeModel.Enums.WasherTypes> GetPossibleWasherStyles()
        {
            return new List<DirectShapeModel.Enums.WasherTypes>() { DirectShapeModel.Enums.WasherTypes.Round };
        }

        /// <summary>
        /// The base resolves its own VARIES members first, so its changes already stand if the type
        /// check below then throws.
        /// </summary>
        public override void ProcessVariesParameters(HangerSettings oldHangerSettings)
        {
            base.ProcessVariesParameters(oldHangerSettings);

            // The as-then-is test is false both for null and for any other settings class, so
            // either case ends in ArgumentException.
            if (!((oldHangerSettings as ClevisHangerSettings) is ClevisHangerSettings oldSettings))
            {
                throw new ArgumentException("Not valid type of settings");
            }

            // A concrete Type is kept. Only VARIES is replaced: for example, VARIES with old
            // SADDLE becomes SADDLE.
            if (this.Type == ClevisHangerTypes.VARIES)
            {
                this.Type = oldSettings.Type;
            }
        }

        /// <summary>
        /// Null or settings of another class never count as equal. For two clevis settings, the
        /// base comparison alone decides.
        /// </summary>
        public override bool HasEqualDimensions(HangerSettings hangerSettingsToCompare)
        {
            if (!(hangerSettingsToCompare is ClevisHangerSettings settings))
            {
                return false;
            }

            return base.HasEqualDimensions(hangerSettingsToCompare);
        }

        /// <summary>
        /// Rod, spacing, conditions, insulation specification and field points are cloned, and
        /// MepIds is copied into a new list. RodAttachmentSettings and RemovedHangers are assigned
        /// without a Clone call.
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
            // ToList here and the Clone calls on Rod and InsulationSpecification have no null
            // guard, so those members must be set before cloning.
            var mepIds = this.MepIds.ToList();
            var type = this.Type;
            var snappingRequireUpdate = this.SnappingRequireUpdate;
            var spacingAndOffsets = this.SpacingAndOffsets?.CloneNecessary();
            // A null Conditions list becomes an empty list in the copy, while a null
            // SpacingAndOffsets stays null.
            var conditions = this.Conditions?.Select(c => c.Clone())?.ToList() ?? new List<HangerSettingsConditions>();

            var valueWithoutFieldModelPoints = new ClevisHangerSettings(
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

            // Field points, the extra-hanger flag and removed hangers are not constructor
            // parameters, so they are set after construction. A null FieldPoints stays null.
            valueWithoutFieldModelPoints.FieldPoints = this.FieldPoints?.Select(p => p.Clone())?.ToList();
            valueWithoutFieldModelPoints.IsExtraHanger = this.IsExtraHanger;
            valueWithoutFieldModelPoints.RemovedHangers = this.RemovedHangers;

            return valueWithoutFieldModelPoints;
        }

        /// <summary>
        /// SHIELD maps to CLS and SADDLE to CIS. Every other value, including DEFAULT and VARIES,
        /// falls back to CL.
        /// </summary>
        private static string GetAbbreviation(ClevisHangerTypes type)
        {
            switch (type)
            {
                case ClevisHangerTypes.SHIELD: return "CLS";
                case ClevisHangerTypes.SADDLE: return "CIS";
                default: return "CL";
            }
        }

    }
}
