/*
 * Holds the settings of a hanger that carries one round MEP run on a single rod, and keeps those
 * settings in step with the order's hanger conditions. GetCorrectCondition chooses the condition
 * that fits the largest MEP size and clones it to carry any user overrides. HasCorrectCondition
 * checks the rod, anchor, clamps and insulation insert against a condition.
 * ApplyConditionParameters and GenerateNewSettingsByCondition copy condition values into the rod,
 * except where the matching override flag is true. ProcessVariesParameters restores values still
 * marked as varies from earlier settings. All of these share the one Rod instance, which RodsData
 * only hands out as a clone.
 */
using DirectShapeControl.Model.Anchors.Management;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Dimensions.Base;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.Model.Utils;
using DirectShapeControl.Static;
using Constants = DirectShapeControl.Static.Constants;
using DirectShapeControl.UI.ViewModel.Utils;
using DirectShapeModel;
using DirectShapeModel.Enums;
using DirectShapeModel.Hangers.Settings;
using DirectShapeModel.PrimaryAnchors;
using Galrinix;
using BradeLia.Maths;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Net.Parameters;
using Newtonsoft.Json;
using Rules.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace DirectShapeControl.Model.Hangers
{
    /// <summary>
    /// Representa las configuraciones de mono-colgante.
    /// </summary>
    public abstract class MonoHangerSettings : HangerSettings, IHasRods, IInsulationInsertable, IPlacementConditionUpdateable
    {
        #region Old Properties

        /// <summary>
        /// These obsolete members still serialize. With DefaultValueHandling.Populate, Json.NET
        /// writes the DefaultValue into the property when the JSON lacks it, so older files load
        /// with these values.
        /// </summary>
        [Obsolete]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(1d)]
        public virtual double RodLength { get; set; }

        [Obsolete]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(0.03)]
        public virtual double RodDiameter { get; set; }

        [Obsolete]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue("07542-PWR")]
        public virtual string Anchor { get; set; }

        [Obsolete]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue("Beam Clamp")]
        public virtual string HangerClamp { get; set; }

        [Obsolete]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue("Welded Beam Attachment")]
        public virtual string WeldedBeamAttachment { get; set; }

        [Obsolete]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual double ClampZOffset { get; set; }
        #endregion

        /// <summary>
        /// Also obsolete: the methods below read and write the top hardware on Rod instead.
        /// </summary>
        [Obsolete]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(0)]
        public RodTopHardware RodTopHardware { get; set; }

        [Obsolete]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(false)]
        public bool IsClampInverted { get; set; }

        /// <summary>
        /// Builds a new list from MonoRodTypes on every read, so editing the returned list leaves
        /// the source unchanged.
        /// </summary>
        [JsonIgnore]
        public List<string> PossibleOverridens { get => HangerModelUtils.MonoRodTypes.ToList(); }

        [JsonIgnore]
        public override MepSystemShape MepSupport => MepSystemShape.ROUND;

        /// <summary>
        /// Serialized under the JSON name PipeSize. A missing value is populated as 0.03.
        /// </summary>
        [JsonProperty(PropertyName = "PipeSize", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(0.03)]
        public virtual double MepSize { get; set; }

        [JsonIgnore]
        public override HangerAssignmentTypes AssignmentType => HangerAssignmentTypes.SINGLE;

        /// <summary>
        /// Nullable: the code below tests for == true or == false, so a null flag counts as neither
        /// overridden nor explicitly not overridden.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual bool? IsHangerTypeOverriden { get; set; } = false;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual string OverridenHangerType { get; set; } = string.Empty;


        /// <summary>
        /// Returns a one-item list holding a clone of Rod, so callers that edit it leave Rod
        /// untouched.
        /// </summary>
        [JsonIgnore]
        public virtual List<RodModel> RodsData => new() { Rod.Clone() };

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual bool? IsInsulationInsertOverriden { get; set; } = false;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public InsulationInsertsTypes InsulationInsert { get; set; }

        /// <summary>
        /// GetInsulationInsert searches these ranges in list order.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<InsulationInsert> InsulationInserts { get; set; } = new List<InsulationInsert>();

        /// <summary>
        /// Starts as a new RodModel. Because JSON nulls are ignored, a null in the file leaves that
        /// instance in place.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual RodModel Rod { get; set; } = new RodModel();

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public double ElevationFromStructure { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public double ElevationFloor { get; set; }

        /// <summary>
        /// A missing value is populated as null.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public override SpacingAndOffsets SpacingAndOffsets { get; set; }

        #region Constructors
        /// <summary>
        /// Passes the shared settings on to the base and then sets the mono-specific ones. If
        /// omitted, mepSize defaults to 0.03 and elevationFromStructure to 0.05.
        /// </summary>
        public MonoHangerSettings(string version,
           double mepSize = 0.03,
           RodModel rod = null,
           string level = null,
           bool? includeInsulation = false,
           RodAttachmentSettings rodAttachmentSettings = null,
           List<string> mepIds = null,
           bool snappingRequireUpdate = true,
           SpacingAndOffsets spacingAndOffsets = null,
           List<HangerSettingsConditions> conditions = null,
           int hardwareQuantity = 2,
           int couplingJamNutQuantity = 2,
           InsulationSpecification insulationSpecification = null,
           string systemAbbreviation = null,
           string linkedModel = null,
           HangerFittingRotation rotation = HangerFittingRotation.DEFAULT,
           bool? isInsulationInsertOverriden = false,
           InsulationInsertsTypes insulationInsert = InsulationInsertsTypes.None,
           double elevationFromStructure = 0.05,
           double elevationFloor = 0.0,   
           bool? isHangerTypeOverriden = false,
           string overridenHangerType = "") : base(version, level, includeInsulation, rodAttachmentSettings, mepIds, snappingRequireUpdate, spacingAndOffsets, conditions, hardwareQuantity, couplingJamNutQuantity,
                  insulationSpecification, systemAbbreviation, linkedModel, rotation)
        {
            this.MepSize = mepSize;
            // Rod is assigned as passed; a null rod keeps a new RodModel instead.
            this.Rod = rod ?? new RodModel();
            this.IsInsulationInsertOverriden = isInsulationInsertOverriden;
            this.InsulationInsert = insulationInsert;
            this.ElevationFromStructure = elevationFromStructure;
            this.ElevationFloor = elevationFloor;
            this.IsHangerTypeOverriden = isHangerTypeOverriden;
            this.OverridenHangerType = overridenHangerType;
        }

        /// <summary>
        /// Leaves every property at its initializer: a new Rod, an empty InsulationInserts list and
        /// false override flags.
        /// </summary>
        public MonoHangerSettings()
        {
        }
        #endregion

        public InsulationInsertsTypes GetInsulationInsert(double mepSize)
        {
            // The first insert in list order whose range contains the size wins. For example, if
            // two inserts both report 0.045 within range, the earlier one is used. With no match,
            // the result is None.
            var inInsert = InsulationInserts.FirstOrDefault(i => i.WithinRange(mepSize));
            return inInsert == null ? InsulationInsertsTypes.None : inInsert.Type;
        }

        /// <summary>
        /// Se procesan los parámetros que permiten ser reemplazados por su valor original.
        /// </summary>
        /// <param name="oldHangerSettings"></param>
        public override void ProcessVariesParameters(HangerSettings oldHangerSettings)
        {
            // The base settings are restored before the mono-specific ones.
            base.ProcessVariesParameters(oldHangerSettings);

            // Null when the old settings are not mono settings, so the ?. checks below fall back
            // to defaults.
            var oldMonoHangerSettings = oldHangerSettings as MonoHangerSettings;

            // Every writable Rod property still holding a "varies" marker gets the old rod's
            // value. The markers are a number near VARIES_VALUE within E_DIGIT, the
            // DIFFERENT_VALUES string, or a varies bool. With no old mono rod, the type's default is set.
            foreach (PropertyInfo property in Rod.GetType().GetProperties())
            {
                // Read-only properties are skipped, because PropertyInfo.SetValue throws on a
                // property without a setter.
                if (!property.CanWrite) continue;

                if (VariesParameterUtils.IsNumberVaries(property, Rod, Constants.VARIES_VALUE, Constants.Geometry.E_DIGIT)
                    || VariesParameterUtils.IsStringVaries(property, Rod, Constants.DIFFERENT_VALUES)
                    || VariesParameterUtils.IsBoolVaries(property, Rod))
                {
                    // The old value is read through the same PropertyInfo, which was taken from
                    // this Rod's runtime type.
                    property.SetValue(Rod, oldMonoHangerSettings?.Rod != null ? property.GetValue(oldMonoHangerSettings.Rod) : null);
                }
            }

            // Only an explicit false clears the overridden type name. Null and true keep it.
            if (IsHangerTypeOverriden == false) OverridenHangerType = string.Empty;
            if (InsulationInsert == InsulationInsertsTypes.VARIES) InsulationInsert = oldMonoHangerSettings.InsulationInsert;
            // The three hardware enums are restored only when they hold VARIES. Each falls back to
            // its default when there is no old rod.
            if (Rod.RodTopHardware == RodTopHardware.VARIES) Rod.RodTopHardware = oldMonoHangerSettings?.Rod?.RodTopHardware ?? default;
            if (Rod.SideBeamAttachment == RodTopHardware.VARIES) Rod.SideBeamAttachment = oldMonoHangerSettings?.Rod?.SideBeamAttachment ?? default;
            if (Rod.CenterBeamAttachment == RodTopHardware.VARIES) Rod.CenterBeamAttachment = oldMonoHangerSettings?.Rod?.CenterBeamAttachment ?? default;
            // Unlike the fields above, both elevations are always taken from the old settings,
            // whether or not they were marked, and become 0.0 when there are no old mono settings.
            ElevationFromStructure = oldMonoHangerSettings?.ElevationFromStructure ?? 0.0;
            ElevationFloor = oldMonoHangerSettings?.ElevationFloor ?? 0.0;
            // OriginalRodTopHardware is likewise always copied from the old rod, not only when it
            // was marked.
            Rod.OriginalRodTopHardware = oldMonoHangerSettings?.Rod?.OriginalRodTopHardware ?? default;
        }

        #region 1er Refactor LAST
        /// <summary>
        /// Actualizar los diametros de los rods a valores posibles si el valor anterior no era posible
        /// </summary>
        public virtual void RefreshRodsDiameters()
        {
            // The anchor manager is obtained first because a replaced diameter also needs a
            // matching anchor.
            AnchorManager anchorManager = AnchorManager.GetInstance();
            IEnumerable<Length> rodSizes = HangerModelUtils.GetPossibleRodSizes();
            // Rod.Diameter is in decimal feet. It is wrapped as a Length so it can be compared
            // with the allowed sizes.
            Length monoRodValue = new(Rod.Diameter, LengthUnits.DecimalFeet);
            // Only a diameter missing from the allowed sizes is replaced. A listed diameter keeps
            // its current anchor as well.
            if (!rodSizes.Any(d => d == monoRodValue))
            {
                // Falls back to the first allowed size and to the first anchor the manager returns
                // for it, so diameter and anchor change together.
                var rod = rodSizes.FirstOrDefault();
                Rod.Diameter = rod.Value;
                Rod.Anchor = anchorManager.GetAnchorsByDiameter(rod).FirstOrDefault().Number;
            }
        }

        public override bool HasEqualDimensions(HangerSettings hangerSettingsToCompare)
        {
            // Only rod length is compared. Two mono settings whose rod lengths differ by less than
            // Constants.Geometry.E count as equal.
            return Math.Abs(Rod.Length - (hangerSettingsToCompare as MonoHangerSettings).Rod.Length) < Constants.Geometry.E;
        }

        /// <summary>
        /// Actualiza la cantidad de elementos de suspensión tipo Anchor etc.
        /// </summary>
        public override void RefreshHardwareQuantity()
        {
            // Set to two regardless of rod data.
            HardwareQuantity = 2;
        }


        public override void RefreshCouplingJamNutsQuantity()
        {
            // The count comes from the base helper, evaluated on this settings' rod.
            CouplingJamNutQuantity = GetCouplingJamNutsQuantity(Rod);
        }

        /// <summary>
        /// Indicar si la condición actual es correcta.
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public override bool HasCorrectCondition(HangerSettingsConditions condition)
        {
            // A missing condition is accepted as correct.
            if (condition is null) return true;

            // Each nested step passes when the value matches the condition or its override flag is
            // true; for example, rod 0.03 against condition 0.05 passes if IsDiameterOverridden is
            // true. The else pairs with the innermost if, so once all earlier steps pass, the
            // result is true unless the insert differs and is not overridden. Any failed earlier
            // step falls through to false.
            if (base.HasCorrectCondition(condition))
                if (Rod.Diameter.IsAlmostEqualTo(condition.RodDiameter) || Rod.IsDiameterOverridden == true)
                    if (Rod.Anchor == condition.TopHardwareDescription || Rod.IsAnchorOverridden == true)
                        if (Rod.CenterBeamAttachment == condition.CenterBeamAttachment || Rod.IsCenterBeamClampOverriden == true)
                            if (Rod.SideBeamAttachment == condition.SideBeamAttachment || Rod.IsSideBeamClampOverriden == true)
                                if (InsulationInsert != condition.InsulationInsert && IsInsulationInsertOverriden != true)
                                    return false;
                                else return true;

            return false;
        }

        /// <summary>
        /// Generar una nueva configuración de colgante a partir de la condición originaria.
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public override HangerSettings GenerateNewSettingsByCondition(HangerSettingsConditions condition)
        {
            // The base builds the new settings object and fills the shared fields.
            var newSettings = base.GenerateNewSettingsByCondition(condition);

            if (newSettings is MonoHangerSettings settings)
            {
                // The rod clone and the override flags are copied first, because
                // ApplyConditionParameters then skips each rod field whose override flag is true,
                // keeping this instance's values there.
                settings.Rod = Rod.Clone();
                settings.IsHangerTypeOverriden = IsHangerTypeOverriden;
                settings.OverridenHangerType = OverridenHangerType;
                settings.IsInsulationInsertOverriden = IsInsulationInsertOverriden;
                settings.InsulationInsert = InsulationInsert;
                settings.ApplyConditionParameters(condition);
            }

            return newSettings;
        }

        /// <summary>
        /// Asignar los parámetros desde el argumento a las propiedades correspondientes (de la 
        /// actual instancia) al aplicar una nueva condición.
        /// </summary>
        /// <param name="condition"></param>
        public override void ApplyConditionParameters(HangerSettingsConditions condition)
        {
            // The base properties are applied before the rod.
            base.ApplyConditionParameters(condition);

            // Runs only when the diameter flag is false. The anchor is nested inside, so a
            // diameter override also keeps the current anchor and top hardware.
            if (!Rod.IsDiameterOverridden == true)
            {
                Rod.Diameter = condition.RodDiameter;

                if (!Rod.IsAnchorOverridden == true)
                {
                    // The anchor is chosen for a ROD hanger at the new diameter, and the top
                    // hardware type is then derived from that anchor, so these two lines must stay
                    // in this order.
                    Rod.Anchor = HangerViewModelUtils.GetAvaliablePrimaryAnchor(condition, WireRodTypes.ROD, Rod.Diameter);
                    Rod.RodTopHardware = PrimaryAnchorManager.GetHardwareType(Rod.Anchor);
                }
            }

            // Side and centre clamps follow the condition independently of the diameter and
            // anchor.
            if (!Rod.IsSideBeamClampOverriden == true)
            {
                Rod.SideBeamAttachment = condition.SideBeamAttachment;
            }

            if (!Rod.IsCenterBeamClampOverriden == true)
            {
                Rod.CenterBeamAttachment = condition.CenterBeamAttachment;
            }
        }

        /// <summary>
        /// Buscar la condición del pedido correspondiente a estas configuraciones de colgante.
        /// </summary>
        /// <param name="mepSizes"></param>
        /// <returns></returns>
        internal override HangerSettingsConditions GetCorrectCondition(List<MepSize> mepSizes)
        {
            // A null or empty size list yields no condition.
            if (mepSizes.IsNullOrEmpty())
                return null;

            // The entry with the largest Width is used, the first one on ties. Its larger side is
            // then tested against each condition's inclusive MepSizeMin..MepSizeMax range.
            // Example: for 0.2×0.1 and 0.1×0.3, the first entry is picked and 0.2 must fall in the
            // range.
            var maxWidth = mepSizes.Select(m => m.Width).Max();
            var mepSize = mepSizes.FirstOrDefault(m => m.Width == maxWidth);
            // Conditions are searched in list order, and only single-hanger types qualify.
            var condition = Conditions
                .FirstOrDefault(cond => HangerModelUtils.IsSingleHangerType(cond.HangerType)
                && Math.Max(mepSize.Width, mepSize.Height).IsGreaterThanEqualTo(cond.MepSizeMin)
                && Math.Max(mepSize.Width, mepSize.Height).IsLessThanEqualTo(cond.MepSizeMax));

            // A matched single-hanger condition that is not a mono-rod type is returned unchanged.
            if (condition is not null && HangerModelUtils.IsMonoRodHangerType(condition.HangerType))
            {
                // Written onto the matched condition before any clone, so a clone carries it as
                // well.
                condition.IncludeInsulation = IncludeInsulation.GetValueOrDefault();

                // When any override is set, the condition is cloned so the edits below stay off
                // the entry in Conditions.
                if (IsHangerTypeOverriden == true || Rod.IsDiameterOverridden == true || IsInsulationInsertOverriden == true
                    || Rod.IsAnchorOverridden == true || Rod.IsSideBeamClampOverriden == true || Rod.IsCenterBeamClampOverriden == true)
                    condition = condition.Clone();
             
                // An overridden type is applied only when a name is present. An empty name keeps
                // the condition's type.
                if (IsHangerTypeOverriden == true && !string.IsNullOrEmpty(OverridenHangerType))
                    condition.HangerType = OverridenHangerType;

                if (Rod.IsDiameterOverridden == true)
                    condition.RodDiameter = Rod.Diameter;

                // The anchor is pushed for either a diameter or an anchor override, matching
                // ApplyConditionParameters, where a diameter override also keeps the anchor.
                if (Rod.IsDiameterOverridden == true || Rod.IsAnchorOverridden == true)
                    condition.TopHardwareDescription = Rod.Anchor;

                if (Rod.IsCenterBeamClampOverriden == true)
                    condition.CenterBeamAttachment = Rod.CenterBeamAttachment;

                if (Rod.IsSideBeamClampOverriden == true)
                    condition.SideBeamAttachment = Rod.SideBeamAttachment;

                if (IsInsulationInsertOverriden == true)
                    condition.InsulationInsert = InsulationInsert;
            }
     
            return condition;
        }

        /// <summary>
        /// Actualizar como de condición (para rod y muddiscrete).
        /// </summary>
        /// <param name="condition"></param>
        public virtual void UpdateByCondition(HangerPlacementRulesCondition condition)
        {
            // A placement-rule condition replaces the rod values outright, ignoring every override
            // flag. The original top hardware is set to the same value.
            Rod.RodTopHardware = condition.RodTopHardware;
            Rod.OriginalRodTopHardware = condition.RodTopHardware;
            Rod.CenterBeamAttachment = condition.CenterBeamClamp;
            Rod.SideBeamAttachment = condition.SideBeamClamp;
            // RodSize is read in decimal feet, the unit Rod.Diameter is compared in elsewhere.
            Rod.Diameter = condition.RodSize[LengthUnits.DecimalFeet];
            // A null top hardware description is stored as an empty string.
            Rod.Anchor = condition.TopHardwareDescription ?? string.Empty;
        }

        public virtual double GetHangerSize(MonoRodHangerDimensions dimensions)
        {
            // Uses the MEP size from the given dimensions in decimal feet. Without dimensions, it
            // falls back to the base GetHangerSize.
            if (dimensions is not null)
                return dimensions.MepSize[LengthUnits.DecimalFeet];
            else
                return GetHangerSize();
        }
        #endregion 1er Refactor
    }
}
