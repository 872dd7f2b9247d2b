/*
 * Settings for a J-shaped hanger: a JHangerTypes value added on top of the washer-styled mono
 * hanger settings. They serialize with Newtonsoft.Json, where display-only members are excluded
 * and a missing JType falls back to DEFAULT. GetDefault builds a fully populated starting
 * instance. ProcessVariesParameters resolves a VARIES type from earlier settings, and Clone copies
 * the instance, deep-copying most nested values. Static helpers list the rod sizes and washer
 * styles offered for this hanger.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Model.Utils;
using static DirectShapeControl.Static.Constants;
using DirectShapeModel.Enums;
using DirectShapeModel.Geometries;
using BradeLia.Maths.Geometry.Shapes;
using BradeLia.Maths.Geometry.Shapes.Sizes;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.UI.Extensions;
using Newtonsoft.Json;

namespace DirectShapeControl.Model.Hangers.Settings
{
    public class JHangerSettings : WasherStyledMonoHangerSettings
    {
        #region Json Properties

        [JsonIgnore]
        public override string ClassHangerType => JType.GetDescription();

        /// <summary>
        /// With Populate handling, JSON that lacks JType deserializes it as DEFAULT instead of the
        /// enum's zero value.
        /// </summary>
        [DefaultValue(JHangerTypes.DEFAULT )]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public virtual JHangerTypes JType { get; set; }   

        [JsonIgnore]
        public override string Abbreviation => "JH";

        /// <summary>
        /// The preview is re-encoded from the embedded image bytes to base64 on every read.
        /// </summary>
        [JsonIgnore]
        public override string Base64Preview => EmbeddedResource.J_Hanger.ByteArray.AsBase64();
        [JsonIgnore]
        public override string Name => "J Hanger";

        [JsonIgnore]
        public override string HangerVisualName => JType.GetDescription();
        [JsonIgnore]
        public override HangerTypes HangerShape => HangerTypes.J;

        #endregion

        public JHangerSettings()
        {
        }

        public JHangerSettings(string version, double mepSize, RodModel rod, bool? isHangerWasherOverriden,
            string hangerWasher, string hangerNut, string level, bool? includeInsulation,
            RodAttachmentSettings rodAttachmentSettings, List<string> mepIds, JHangerTypes type, bool snappingRequireUpdate,
            SpacingAndOffsets spacingAndOffsets, List<DirectShapeControl.Model.Rules.HangerSettingsConditions> conditions, int hardwareQuantity,
            int couplingJamNutQuantity, Galrinix.InsulationSpecification insulationSpecification,
            string systemAbbreviation, string linkedModel, HangerFittingRotation rotation, bool? isInsulationInsertOverriden, InsulationInsertsTypes insulationInsert, 
            double elevationFromStructure, double elevationFloor,
		        bool? isHangerTypeOverriden, string overridenHangerType)
            : base(version, mepSize, rod, isHangerWasherOverriden, hangerWasher, hangerNut, level, includeInsulation,
            rodAttachmentSettings, mepIds, snappingRequireUpdate, spacingAndOffsets, conditions, hardwareQuantity, couplingJamNutQuantity,
            insulationSpecification, systemAbbreviation, linkedModel, rotation, isInsulationInsertOverriden, insulationInsert, elevationFromStructure, 
            elevationFloor, isHangerTypeOverriden, overridenHangerType)
        {
            JType = type;
        }
        
        #region Overriden Methods

        public static JHangerSettings GetDefault()
        {
            double mepSize;
            // Parses 3/8 inch in fractional foot-inch units; the resulting numeric value is used
            // both for the rod and as the settings' MepSize.
            mepSize = new Length("3/8\"", LengthUnits.FractionalFootInches).Value;
            // The rod's name is NAME_PATTERN formatted with index 1, and it uses an anchor top
            // hardware with no side clamp or beam type.
            var rod = new RodModel(string.Format(Rods.NAME_PATTERN, 1), false, 1.0, false,
                mepSize, "07542-PWR", "Welded Beam Attachment","",
                0.0, RodTopHardware.Anchor, false, SideTopClampAttachment.None, BeamTypes.None, 0.0, 0.0
            );
            // Defaults are a flat washer and hex nut, insulation included, the rod attached to the
            // nearest structure in automatic mode, empty MEP id and condition lists, zero hardware
            // quantities, no rotation and a null linked model.
            return new JHangerSettings("0.0.16", mepSize, rod, false, "Flat Washer",
                "Hex Nut", string.Empty, true,
                new RodAttachmentSettings(RodAttachment.NEAREST_STRUCTURE, Constants.AUTO),
                new List<string>(), JHangerTypes.DEFAULT , false, SpacingAndOffsets.Default, new List<DirectShapeControl.Model.Rules.HangerSettingsConditions>(),
                0, 0, new Galrinix.InsulationSpecification(), string.Empty, null, HangerFittingRotation.NONE, false, InsulationInsertsTypes.None, 0.0, 0.0, false, string.Empty);
        }

        public override void ProcessVariesParameters(HangerSettings oldHangerSettings)
        {
            // Base processing runs before the type check, so a mismatched settings object reaches
            // the base call before the exception below is thrown.
            base.ProcessVariesParameters(oldHangerSettings);
            if (!(oldHangerSettings is JHangerSettings jHangerSettings))
                throw new System.ArgumentException("Not valid type of settings");

            // Only a VARIES type is replaced, taking the old settings' type; for example, VARIES
            // with old DEFAULT becomes DEFAULT, while any concrete type is kept.
            if (this.JType == JHangerTypes.VARIES )
                this.JType = jHangerSettings.JType ;
        }

        public override bool HasEqualDimensions(HangerSettings hangerSettingsToCompare)
        {
            // Non-J settings are always unequal; JType itself is not compared here, only the base
            // dimensions.
            if (!(hangerSettingsToCompare is JHangerSettings ))
                return false;

            return base.HasEqualDimensions(hangerSettingsToCompare);
        }

        public override HangerSettings Clone()
        {
            // The rod, MEP id list, spacing, conditions and insulation specification are copied,
            // while RodAttachmentSettings is passed as the same reference; null conditions become
            // an empty list.
            var shell = new JHangerSettings(Version, MepSize, Rod.Clone(),
               IsHangerWasherOverriden, HangerWasher, HangerNut,
               Level, IncludeInsulation,
               RodAttachmentSettings, MepIds.ToList(), JType, SnappingRequireUpdate, 
               this.SpacingAndOffsets?.CloneNecessary(), Conditions?.Select(c => c.Clone())?.ToList() ?? new List<DirectShapeControl.Model.Rules.HangerSettingsConditions>(), HardwareQuantity,
               this.CouplingJamNutQuantity, this.InsulationSpecification.Clone(), this.SystemAbbreviation, this.LinkedModel, this.Rotation, IsInsulationInsertOverriden, 
               this.InsulationInsert, this.ElevationFromStructure, this.ElevationFloor, this.IsHangerTypeOverriden, this.OverridenHangerType)
            {
                // FieldPoints stays null when the source's is null; otherwise each point is
                // cloned. RemovedHangers is assigned as-is rather than copied.
                FieldPoints = this.FieldPoints?.Select(p => p.Clone())?.ToList(),
                IsExtraHanger=this.IsExtraHanger,
                RemovedHangers = this.RemovedHangers
                 
            };

            return shell;
        }

        #endregion

        #region Other Methods

        internal static List<Length> GetPossibleRodSizes()
        {
            // Uses the shared utility list, so J hangers offer the same rod sizes as that helper
            // returns.
            return HangerModelUtils.GetPossibleRodSizes();
        }

        internal static List<WasherTypes> GetPossibleWasherStyles()
        {
            // Round is the only washer style offered for J hangers.
            return new List<WasherTypes>() {WasherTypes.Round};
        }

        #endregion
    }
}
