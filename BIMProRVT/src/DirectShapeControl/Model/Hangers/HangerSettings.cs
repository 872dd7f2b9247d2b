/*
 * Holds the shared, JSON-serialized settings of a hanger (spacing, conditions, insulation, rod
 * attachment, snapping data), on which the concrete hanger types build. It also offers static
 * lookups keyed by hanger-type display strings such as "Clevis" or "Double Strut", which give
 * defaults, rod sizes, washer styles, clamp types and size limits. The static constructor
 * registers concrete types in two ways: by class name through reflection, and by JSON schema for a
 * fixed list. ParseJson tries the class name that AssemblyType writes into the JSON, then schema
 * matching. Instance methods copy settings, restore "varies" placeholders from earlier settings
 * and derive new settings from a condition.
 */
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Dimensions;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.Static;
using DirectShapeControl.UI;
using DirectShapeControl.UI.ViewModel.SelectLists;
using DirectShapeControl.Utils;
using DirectShapeModel.Catalogs;
using DirectShapeModel.Clamps;
using DirectShapeModel.Enums;
using DirectShapeModel.Enums.CableHangers;
using DirectShapeModel.Hangers.Dimensions.Channels;
using DirectShapeModel.Hangers.Settings;
using BradeLia.Logging;
using BradeLia.Maths.Sequences;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Net.Parameters;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Schema;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Numerics;
using System.Reflection;

namespace DirectShapeControl.Model.Hangers
{
    public abstract class HangerSettings : ViewModelBase
    {
        /// <summary>
        /// Fallback candidates for ParseJson when the JSON carries no usable AssemblyType. The
        /// first schema the JSON validates against decides the type. Each listed type's generated
        /// schema must contain the Condition and Conditions paths that SetConditionValueType
        /// indexes. Otherwise the static constructor throws and the whole class becomes unusable
        /// through a TypeInitializationException.
        /// </summary>
        private static readonly List<Type> JsonSettingsSchemas = new List<Type>()
        {
            typeof(CableSquareLockHangerSettings),
            typeof(CableUnistrutHangerSettings),
            typeof(TrapezeHangerSettings),
            typeof(JHangerSettings),
            typeof(ClevisHangerSettings),
            typeof(FullStrapHangerSettings),
            typeof(HalfStrapHangerSettings),
            typeof(RoundStrapHangerSettings),
            typeof(BandHangerSettings),
            typeof(PipeRollerHangerSettings),
            typeof(PipeConduitClampHangerSettings),
            typeof(AdjustableSwivelRingHangerSettings),
            typeof(CableStrapHangerSettings),
            typeof(DirectShapeModel.Hangers.Settings.Cable.CableClevisHangerSettings),
            typeof(SplitRingHangerSettings),
            typeof(TearDropHangerSettings),
            typeof(SplitRingStrapHangerSettings)
        };

        /// <summary>
        /// Built as a Dictionary in the static constructor and cast back to one there so its keys
        /// can be edited; everywhere else it is only enumerated.
        /// </summary>
        private static readonly IEnumerable<KeyValuePair<JsonSchema, Type>> _settingsSchemaType;
        /// <summary>
        /// Keyed by the simple class name, the same string AssemblyType serializes. Dictionary.Add
        /// throws on duplicates, so two concrete subclasses with the same name in different
        /// namespaces would break type initialization.
        /// </summary>
        private static readonly Dictionary<string, Type> _settingsType = new Dictionary<string, Type>();

        [JsonIgnore]
        public abstract string ClassHangerType { get; }

        [JsonIgnore]
        public abstract string Abbreviation { get; }

        [JsonIgnore]
        public abstract string Base64Preview { get; }

        [JsonIgnore]
        public abstract string Name { get; }

        [JsonIgnore]
        public abstract string HangerVisualName { get; }

        [JsonIgnore]
        public abstract Galrinix.MepSystemShape MepSupport { get; }

        [JsonIgnore]
        public abstract HangerTypes HangerShape { get; }

        [JsonIgnore]
        public abstract HangerAssignmentTypes AssignmentType { get; }

        static HangerSettings()
        {
            // Schemas are generated from the CLR shapes of the listed types, then widened further
            // down so hand-edited or mixed-type values still validate.
            var generator = new JsonSchemaGenerator();
            var schemaType = new Dictionary<JsonSchema, Type>();
            foreach (var type in JsonSettingsSchemas)
            {
                schemaType.Add(generator.Generate(type), type);
            }
            _settingsSchemaType = schemaType;
            // Only non-abstract subclasses in the executing assembly are found here. A listed type
            // defined elsewhere can be resolved only through its schema, not by name.
            Assembly.GetExecutingAssembly().GetTypes().Where(t => t.IsClass && !t.IsAbstract && typeof(HangerSettings).IsAssignableFrom(t)).ForEach(
                t => { _settingsType.Add(t.Name, t); });
            // Runs after all schemas exist and edits them in place, so the objects ParseJson
            // validates against are already the widened ones.
            foreach (var schema in ((Dictionary<JsonSchema, Type>)_settingsSchemaType).Keys)
            {
                SetObjectValuesTypes(schema);
            }

        }

        /// <summary>
        /// The copy constructor clones this without a null check. With NullValueHandling.Ignore, a
        /// JSON null is skipped on read, so the initializer's instance stays in place.
        /// </summary>
        [Obsolete]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public HangerSettingsConditions Condition { get; set; } = new HangerSettingsConditions();

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<FieldPointModel> FieldPoints { get; set; } = new List<FieldPointModel>();


        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public double ElbowEvaluation { get; set; } = 0.5;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsRadius { get; set; } = false;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsPositionEvaluated { get; set; } = true;

        /// <summary>
        /// Both IsDuctHanger and GenerateNewSettingsByCondition read this list directly, so it is
        /// expected to be non-null. The initializer and the NullValueHandling.Ignore setting keep
        /// it that way after deserialization.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<HangerSettingsConditions> Conditions { get; set; } = new List<HangerSettingsConditions>();

        /// <summary>
        /// The copy constructor calls Clone on this, so it must stay non-null like Condition.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Galrinix.InsulationSpecification InsulationSpecification { get; set; } = new Galrinix.InsulationSpecification();

        /// <summary>
        /// Not serialized, and not carried over by the copy constructor, so a copy starts again at
        /// Vector3.Zero.
        /// </summary>
        [JsonIgnore]
        public Vector3 AttachmentPositionOffset { get; set; } = Vector3.Zero;

        [JsonIgnore]
        public bool IsDuctHanger
        {
            get
            {
                // Only the first condition is consulted. An empty list counts as a duct hanger, as
                // does any first condition whose duct shape is not ROUND.
                var condition = Conditions.FirstOrDefault();
                return condition == null || condition.DuctShapeType != global::Rules.DuctShapeType.ROUND;
            }
        }

        [JsonIgnore]
        public bool IsLinkedModelSnapped => !string.IsNullOrEmpty(LinkedModel);


        /// <summary>
        /// A null SpacingAndOffsets or a missing distribution type both count as SequenceType.None,
        /// so the result is false rather than an exception.
        /// </summary>
        [JsonIgnore]
        public bool IsDistributed => (SpacingAndOffsets?.DistributionType ?? SequenceType.None) != SequenceType.None;


        [JsonIgnore]
        public virtual string Description => string.Empty;

        #region  new parameters DSSF9.0
        /// <summary>
        /// DefaultValueHandling.Populate makes the deserializer assign the DefaultValue when the
        /// JSON lacks the property. In this region that is how older JSON without these fields gets
        /// values.
        /// </summary>
        [Obsolete]
        [DefaultValue("ExampleValue")]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Ignore)]
        public string ExampleObsoleteParameter { get; set; }

        /// <summary>
        /// JSON written without a version reads back as "0.0.0".
        /// </summary>
        [DefaultValue("0.0.0")]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Ignore)]
        public string Version { get; set; }

        /// <summary>
        /// Get-only, so it is written to JSON but never set on read. ParseJson reads it back from
        /// the raw JObject to pick the concrete class.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string AssemblyType => this.GetType().Name;


        public virtual SpacingAndOffsets SpacingAndOffsets { get; set; }

        /// <summary>
        /// The internal setter confines changes to this assembly. ProcessVariesParameters raises it
        /// when IncludeInsulation differs from the previous settings.
        /// </summary>
        [DefaultValue(false)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Ignore)]
        public bool SnappingRequireUpdate { get; internal set; }

        /// <summary>
        /// The parameterless constructor also sets true, while Populate covers JSON that omits the
        /// property.
        /// </summary>
        [DefaultValue(true)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Ignore)]
        public virtual bool? IncludeInsulation { get; set; }

        /// <summary>
        /// ProcessVariesParameters and GenerateNewSettingsByCondition dereference this, so it must
        /// be set before either is called even though its default is null.
        /// </summary>
        [DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Ignore)]
        public virtual RodAttachmentSettings RodAttachmentSettings { get; set; }

        [DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Ignore)]
        public virtual List<string> MepIds { get; set; }

        [DefaultValue("")]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Ignore)]
        public virtual string Level { get; set; }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Ignore)]
        public int HardwareQuantity { get; set; }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Ignore)]
        public int CouplingJamNutQuantity { get; set; }

        [DefaultValue("")]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Ignore)]
        public string SystemAbbreviation { get; set; }

        [DefaultValue(false)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Ignore)]
        public bool IsExtraHanger { get; set; }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Ignore)]
        public int RemovedHangers { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string LinkedModel { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual HangerFittingRotation Rotation { get; set; }
        #endregion

        /// <summary>
        /// Used for deserialization and by subclasses. MepIds starts as an empty list so the
        /// methods that copy or clear it work on fresh instances.
        /// </summary>
        protected HangerSettings()
        {
            MepIds = new List<string>();
            IncludeInsulation = true;
        }

        /// <summary>
        /// Assigns every argument by reference without copying. ElbowEvaluation, IsRadius,
        /// IsPositionEvaluated and FieldPoints keep their initializer values here.
        /// </summary>
        protected HangerSettings(string version, string level, bool? includeInsulation, RodAttachmentSettings rodAttachmentSettings,
                                 List<string> mepIds, bool snappingRequireUpdate, SpacingAndOffsets spacingAndOffsets,
                                 List<HangerSettingsConditions> conditions, int hardwareQuantity, int couplingJamNutQuantity, Galrinix.InsulationSpecification insulationSpecification, string systemAbbreviation, string linkedModel,
                                 HangerFittingRotation rotation)
        {
            Version = version;
            Level = level;
            IncludeInsulation = includeInsulation;
            RodAttachmentSettings = rodAttachmentSettings;
            MepIds = mepIds;
            SnappingRequireUpdate = snappingRequireUpdate;
            SpacingAndOffsets = spacingAndOffsets;
            Conditions = conditions;
            HardwareQuantity = hardwareQuantity;
            CouplingJamNutQuantity = couplingJamNutQuantity;
            InsulationSpecification = insulationSpecification;
            SystemAbbreviation = systemAbbreviation;
            LinkedModel = linkedModel;
            Rotation = rotation;
        }

        /// <summary>
        /// A partly deep copy. MepIds gets a new list, and SpacingAndOffsets, each condition,
        /// Condition and InsulationSpecification are cloned, but RodAttachmentSettings is shared.
        /// IsExtraHanger, RemovedHangers, FieldPoints and AttachmentPositionOffset are not copied.
        /// settings.MepIds, Condition and InsulationSpecification must be non-null.
        /// </summary>
        protected HangerSettings(HangerSettings settings)
        {
            Version = settings.Version;
            Level = settings.Level;
            IncludeInsulation = settings.IncludeInsulation;
            RodAttachmentSettings = settings.RodAttachmentSettings;
            MepIds = settings.MepIds.ToList();
            SnappingRequireUpdate = settings.SnappingRequireUpdate;
            ElbowEvaluation = settings.ElbowEvaluation;
            IsRadius = settings.IsRadius;
            IsPositionEvaluated = settings.IsPositionEvaluated;
            // The null-conditional lets a source without spacing produce a copy without spacing.
            SpacingAndOffsets = settings.SpacingAndOffsets?.CloneNecessary();
            // A null source list becomes an empty list rather than null, which IsDuctHanger and
            // GenerateNewSettingsByCondition rely on.
            Conditions = settings.Conditions?.Select(c => c.Clone()).ToList() ?? new List<HangerSettingsConditions>();
            Condition = settings.Condition.Clone();
            HardwareQuantity = settings.HardwareQuantity;
            CouplingJamNutQuantity = settings.CouplingJamNutQuantity;
            InsulationSpecification = settings.InsulationSpecification.Clone();
            SystemAbbreviation = settings.SystemAbbreviation;
            LinkedModel = settings.LinkedModel;
            Rotation = settings.Rotation;
        }

        /// <summary>
        /// Resolves the concrete type in up to three stages: the AssemblyType name, then the first
        /// matching schema, then the base type itself.
        /// </summary>
        public static HangerSettings ParseJson(string json)
        {
            var jToken = JsonConvert.DeserializeObject(json) as JObject;
            try
            {
                // For example, {"AssemblyType":"ClevisHangerSettings",...} maps straight to that
                // class when the name was registered by the static constructor. An empty or
                // unknown name falls through to schema matching.
                var assemblyType = jToken.GetValue("AssemblyType")?.ToString() ?? string.Empty;
                if (!string.IsNullOrEmpty(assemblyType) && _settingsType.ContainsKey(assemblyType))
                    return jToken.ToObject(_settingsType[assemblyType]) as HangerSettings;
            }
            catch (Exception ex)
            {
                // A failed lookup or conversion is only logged, so parsing continues with schema
                // matching instead of aborting.
                Log.Instance.Warn(ex, "Failed to retrieve the Assembly Type.");
            }
            foreach (var schema in _settingsSchemaType)
            {
                if (jToken.IsValid(schema.Key))
                    return jToken.ToObject(schema.Value) as HangerSettings;
            }
            // Reached only when neither the name nor any schema produced a result.
            return jToken.ToObject<HangerSettings>();
        }

        /// <summary>
        /// Returns clamp descriptions, not enum values. "Strut" and "StrutLock" allow every clamp
        /// except UBolt, and "Double Strut" also drops LightDutyStrapWithoutNut. "L-Angle" allows
        /// None and UBolt, and every other string, including "Strong Back Strut", gets only None.
        /// </summary>
        public static IEnumerable<string> GetPossibleClampTypes(string hangerType)
        {
            switch (hangerType)
            {
                case "Strut":
                case "StrutLock":
                    return EnumExtensions.GetDescriptionMap<PipeClampTypes>().Where(x => x.Key != PipeClampTypes.UBolt).Select(x => x.Value).ToList();
                case "Double Strut":
                    return EnumExtensions.GetDescriptionMap<PipeClampTypes>().Where(x => x.Key != PipeClampTypes.UBolt && x.Key != PipeClampTypes.LightDutyStrapWithoutNut).Select(x => x.Value).ToList();
                case "L-Angle":
                    return new List<string>()
                           {
                               PipeClampTypes.None.GetDescription(),
                               PipeClampTypes.UBolt.GetDescription()
                           };
                case "Strong Back Strut":
                    return new List<string>()
                           {
                               PipeClampTypes.None.GetDescription()
                           };
                default:
                    return new List<string>()
                           {
                               PipeClampTypes.None.GetDescription()
                           };
            }
        }

        /// <summary>
        /// Returns null when no clamp is chosen or no catalog is registered for the type. Otherwise
        /// it returns the largest non-null MaxDiameter among the catalog's pipe-clamp dimensions,
        /// or null if there are none.
        /// </summary>
        public static Length GetMaxClampSize(PipeClampTypes clampType)
        {
            if (clampType == PipeClampTypes.None)
                return null;

            if (!CatalogRegister.Instance.TryGetClampCatalog(clampType, out IPipeClampCatalog catalog))
                return null;

            // Lengths are ranked by their value in FractionalFootInches so entries stored in
            // different units compare on one scale.
            var maxClampSize = catalog.TypeSizes
                                            .OfType<IPipeClampDimensions>()
                                            .Select(p => p.MaxDiameter)
                                            .Where(d => d != null)
                                            .OrderByDescending(d => d[LengthUnits.FractionalFootInches])
                                            .FirstOrDefault();
            return maxClampSize;
        }

        /// <summary>
        /// Only the four trapeze variants count; "StrutLock" is not in this list.
        /// </summary>
        public static bool HasRodOffset(string hangerType)
        {
            return new List<string>() { "Strut", "Double Strut", "L-Angle", "Strong Back Strut" }.Contains(hangerType);
        }

        /// <summary>
        /// Any null from the single-argument overload, such as a name the cable manager does not
        /// know, passes through unchanged.
        /// </summary>
        public static HangerSettings GetDefaultHangerSettingsByType(string hangerType, SpacingAndOffsets spacingAndOffsets, RodAttachmentSettings rodAttachmentSettings)
        {
            var hangerSettings = GetDefaultHangerSettingsByType(hangerType);
            if (hangerSettings == null) return null;

            hangerSettings.SpacingAndOffsets = spacingAndOffsets;
            hangerSettings.RodAttachmentSettings = rodAttachmentSettings;

            return hangerSettings;
        }

        /// <summary>
        /// The strings here must stay in step with the other static lookups in this class. "Strut"
        /// uses the factory's own default tier, while the other trapeze names pass an explicit
        /// tier. Names matched by no case are handed to CableHangerTypesManager.
        /// </summary>
        public static HangerSettings GetDefaultHangerSettingsByType(string hangerType)
        {
            HangerSettings settings = null;
            switch (hangerType)
            {
                case "J-Hanger":
                    settings = JHangerSettings.GetDefault();
                    break;
                case "Clevis":
                    settings = ClevisHangerSettings.GetDefault();
                    break;
                case "Clevis Shield":
                    settings = ClevisHangerSettings.GetDefault(ClevisHangerTypes.SHIELD);
                    break;
                case "Clevis Insulated Saddle":
                    settings = ClevisHangerSettings.GetDefault(ClevisHangerTypes.SADDLE);
                    break;
                case "L-Angle":
                    settings = TrapezeHangerSettings.GetDefault(TrapezeHangerTierTypes.LAngle);
                    break;
                case "Strut":
                    settings = TrapezeHangerSettings.GetDefault();
                    break;
                case "Double Strut":
                    settings = TrapezeHangerSettings.GetDefault(TrapezeHangerTierTypes.DoubleStrut);
                    break;
                case "Strong Back Strut":
                    settings = TrapezeHangerSettings.GetDefault(TrapezeHangerTierTypes.StrongBack);
                    break;
                case "Full Strap":
                    settings = FullStrapHangerSettings.GetDefault();
                    break;
                case "Half Strap":
                    settings = HalfStrapHangerSettings.GetDefault();
                    break;
                case "Round Strap":
                    settings = RoundStrapHangerSettings.GetDefault();
                    break;
                case "Band":
                    settings = BandHangerSettings.GetDefault();
                    break;
                case "Pipe Roller":
                    settings = PipeRollerHangerSettings.GetDefault();
                    break;
                case "AS 270 Conduit Clamp":
                    settings = PipeConduitClampHangerSettings.GetDefault();
                    break;
                case "Adjustable Swivel Ring":
                    settings = AdjustableSwivelRingHangerSettings.GetDefault();
                    break;
                case "Split Ring":
                    settings = SplitRingHangerSettings.GetDefault();
                    break;
                case "Tear Drop":
                    settings = TearDropHangerSettings.GetDefault();
                    break;
                case "Split Ring Strap":
                    settings = SplitRingStrapHangerSettings.GetDefault();
                    break;
                default:
                    settings = CableHangerTypesManager.GetInstance().GetSettings(hangerType);
                    break;
            }

            return settings;
        }

        /// <summary>
        /// Compares only HangerShape, so two settings of the same shape count as matching even if
        /// their dimensions differ.
        /// </summary>
        public virtual bool HasSameStructure(HangerSettings otherSettings)
        {
            return otherSettings.HangerShape == HangerShape;
        }
        /// <summary>
        /// Replaces placeholder values left by a multi-selection edit with the values from
        /// oldHangerSettings. Properties are taken from this object's runtime type, so
        /// oldHangerSettings must be of that type or a subclass for GetValue to succeed.
        /// </summary>
        public virtual void ProcessVariesParameters(HangerSettings oldHangerSettings)
        {
            var properties = GetType().GetProperties();
            foreach (var property in properties)
            {
                if (!property.CanWrite)
                    continue;
                // A property counts as varying when VariesParameterUtils reports its value as the
                // marker: Constants.VARIES_VALUE for numbers, with Constants.Geometry.E_DIGIT as
                // the further argument, Constants.DIFFERENT_VALUES for strings, or its own check
                // for booleans.
                if (VariesParameterUtils.IsNumberVaries(property, this, Constants.VARIES_VALUE, Constants.Geometry.E_DIGIT) ||
                    VariesParameterUtils.IsStringVaries(property, this, Constants.DIFFERENT_VALUES) ||
                    VariesParameterUtils.IsBoolVaries(property, this))
                {
                    property.SetValue(this, property.GetValue(oldHangerSettings));
                }
            }

            // Runs after the loop, so an IncludeInsulation just restored from the old settings
            // compares equal and does not trigger a snapping update.
            if (IncludeInsulation != oldHangerSettings.IncludeInsulation)
                SnappingRequireUpdate = true;

            // Rod attachment and rotation use their own VARIES enum members and are checked here
            // explicitly, outside the property loop.
            if (RodAttachmentSettings.Type == RodAttachment.VARIES)
            {
                RodAttachmentSettings = oldHangerSettings.RodAttachmentSettings;
            }

            if (Rotation == HangerFittingRotation.VARIES)
            {
                Rotation = oldHangerSettings.Rotation;
            }

            // These are always taken from the old settings, and by reference rather than cloned.
            // Any edits to them on this object are discarded.
            SpacingAndOffsets = oldHangerSettings.SpacingAndOffsets;
            Conditions = oldHangerSettings.Conditions;
            InsulationSpecification = oldHangerSettings.InsulationSpecification;
            IsExtraHanger = oldHangerSettings.IsExtraHanger;
            MepIds = oldHangerSettings.MepIds;
            FieldPoints = oldHangerSettings.FieldPoints;
        }
        public abstract double GetHangerSize();

        public abstract HangerSettings Clone();

        public abstract void RefreshHardwareQuantity();

        public abstract void RefreshCouplingJamNutsQuantity();

        public abstract bool HasEqualDimensions(HangerSettings hangerSettingsToCompare);

        internal abstract HangerSettingsConditions GetCorrectCondition(List<Galrinix.MepSize> mepSizes);

        /// <summary>
        /// MepIds must be non-null here. Level is set to null, not to the empty string its
        /// DefaultValue names.
        /// </summary>
        public virtual void ClearGalrinixSnapping(double offset)
        {
            MepIds.Clear();
            Level = null;
        }

        public virtual bool HasCorrectCondition(HangerSettingsConditions condition)
        {
            // && binds tighter than ||, so a null condition always matches. Otherwise both the
            // hanger type and the spacing must agree.
            return condition == null ||
                condition.HangerType.Equals(ClassHangerType) &&
                condition.SpacingAndOffsets.HasSameSpaingAndOffsets(SpacingAndOffsets);
        }

        /// <summary>
        /// Builds settings of the condition's hanger type, starting from that type's defaults, the
        /// condition's cloned spacing and a clone of this object's rod attachment. IDs, cloned
        /// conditions and evaluation flags are then carried over from this object.
        /// </summary>
        public virtual HangerSettings GenerateNewSettingsByCondition(HangerSettingsConditions condition)
        {
            condition.ThrowNullReferenceIfNull("condition");

            var settings = GetDefaultHangerSettingsByType(condition.HangerType, condition.SpacingAndOffsets.Clone(), RodAttachmentSettings.Clone());
            settings.MepIds = MepIds.Select(mId => mId).ToList();

            // IsDistributed is read from this object. A distributed source keeps the condition's
            // spacing but takes this object's DirectionData; otherwise the new settings share this
            // object's SpacingAndOffsets instance outright.
            if (IsDistributed)
                settings.SpacingAndOffsets.DirectionData = SpacingAndOffsets.DirectionData;
            else
                settings.SpacingAndOffsets = SpacingAndOffsets;

            settings.Conditions = Conditions.Select(c => c.Clone()).ToList();
            // Applied before the flags below, so an override that sets SnappingRequireUpdate,
            // ElbowEvaluation, IsRadius, IsPositionEvaluated or Rotation would be overwritten by
            // them.
            settings.ApplyConditionParameters(condition);
            settings.SnappingRequireUpdate = SnappingRequireUpdate;
            settings.ElbowEvaluation = ElbowEvaluation;
            settings.IsRadius = IsRadius;
            settings.IsPositionEvaluated = IsPositionEvaluated;
            settings.Rotation = Rotation;
            return settings;
        }

        /// <summary>
        /// The base version copies only IncludeInsulation; subclasses extend it with their own
        /// parameters.
        /// </summary>
        public virtual void ApplyConditionParameters(HangerSettingsConditions condition)
        {
            IncludeInsulation = condition.IncludeInsulation;
        }

        /// <summary>
        /// Unmatched strings, including "StrutLock" and cable types, yield an empty list.
        /// </summary>
        internal static List<Length> GetPossibleRodSizes(string hangerType)
        {
            List<Length> possibleRodSizes = new List<Length>();
            switch (hangerType)
            {
                case "L-Angle":
                    possibleRodSizes = TrapezeHangerSettings.GetPossibleRodSizes(TrapezeHangerTierTypes.LAngle);
                    break;
                case "Strut":
                    possibleRodSizes = TrapezeHangerSettings.GetPossibleRodSizes(TrapezeHangerTierTypes.Strut);
                    break;
                case "Double Strut":
                    possibleRodSizes = TrapezeHangerSettings.GetPossibleRodSizes(TrapezeHangerTierTypes.DoubleStrut);
                    break;
                case "Strong Back Strut":
                    possibleRodSizes = TrapezeHangerSettings.GetPossibleRodSizes(TrapezeHangerTierTypes.StrongBack);
                    break;
                case "Clevis":
                case "Clevis Shield":
                case "Clevis Insulated Saddle":
                    possibleRodSizes = ClevisHangerSettings.GetPossibleRodSizes();
                    break;
                case "J-Hanger":
                    possibleRodSizes = JHangerSettings.GetPossibleRodSizes();
                    break;
                case "Band":
                    possibleRodSizes = BandHangerSettings.GetPossibleRodSizes();
                    break;
                case "Pipe Roller":
                    possibleRodSizes = PipeRollerHangerSettings.GetPossibleRodSizes();
                    break;
                case "AS 270 Conduit Clamp":
                    possibleRodSizes = PipeConduitClampHangerSettings.GetPossibleRodSizes();
                    break;
                case "Adjustable Swivel Ring":
                    possibleRodSizes = AdjustableSwivelRingHangerSettings.GetPossibleRodSizes();
                    break;
                case "Split Ring":
                    possibleRodSizes = SplitRingHangerSettings.GetPossibleRodSizes();
                    break;
                case "Tear Drop":
                    possibleRodSizes = TearDropHangerSettings.GetPossibleRodSizes();
                    break;
                case "Split Ring Strap":
                    possibleRodSizes = SplitRingStrapHangerSettings.GetPossibleRodSizes();
                    break;
            }

            return possibleRodSizes;
        }

        /// <summary>
        /// "Cable Clevis" shares the plain clevis limit. Any other string gets Int32.MaxValue
        /// decimal feet, a limit every real size falls below.
        /// </summary>
        internal static Length GetMaxSize(string hangerType)
        {
            Length maxMepSize = null;
            switch (hangerType)
            {
                case "Clevis":
                case "Cable Clevis":
                    maxMepSize = ClevisHangerDimensions.MaxMepSize;
                    break;
                case "Clevis Shield":
                    maxMepSize = ShieldClevisHangerDimensions.MaxMepSize;
                    break;
                case "Clevis Insulated Saddle":
                    maxMepSize = SaddleClevisHangerDimensions.MaxMepSize;
                    break;
                case "J-Hanger":
                    maxMepSize = JHangerDimensions.MaxMepSize;
                    break;
                case "Band":
                    maxMepSize = BandHangerDimensions.MaxMepSize;
                    break;
                case "Pipe Roller":
                    maxMepSize = PipeRollerHangerDimensions.MaxMepSize;
                    break;
                case "AS 270 Conduit Clamp":
                    maxMepSize = AS270ConduitClampHangerDimensions.MaxMepSize;
                    break;
                case "Adjustable Swivel Ring":
                    maxMepSize = AdjustableSwivelRingHangerDimensions.MaxMepSize;
                    break;
                default:
                    maxMepSize = new Length(Int32.MaxValue, LengthUnits.DecimalFeet);
                    break;

            }

            return maxMepSize;
        }

        /// <summary>
        /// Only trapeze, clevis, J-hanger, band, roller and conduit-clamp types have washer styles;
        /// every other string returns an empty list.
        /// </summary>
        internal static List<WasherTypes> GetPossibleWasherStyles(string hangerType)
        {
            List<WasherTypes> washerTypes = new List<WasherTypes>();
            switch (hangerType)
            {
                case "L-Angle":
                case "Strut":
                case "Double Strut":
                case "Strong Back Strut":
                case "StrutLock":
                    washerTypes = TrapezeHangerSettings.GetPossibleWasherStyles();
                    break;
                case "Clevis":
                case "Clevis Shield":
                case "Clevis Insulated Saddle":
                    washerTypes = ClevisHangerSettings.GetPossibleWasherStyles();
                    break;
                case "J-Hanger":
                    washerTypes = JHangerSettings.GetPossibleWasherStyles();
                    break;
                case "Band":
                    washerTypes = BandHangerSettings.GetPossibleWasherStyles();
                    break;
                case "Pipe Roller":
                    washerTypes = PipeRollerHangerSettings.GetPossibleWasherStyles();
                    break;
                case "AS 270 Conduit Clamp":
                    washerTypes = PipeConduitClampHangerSettings.GetPossibleWasherStyles();
                    break;
            }

            return washerTypes;
        }

        /// <summary>
        /// Returns an empty list when ChannelManager has no channel dimensions for the string.
        /// </summary>
        internal static List<DefaultItem> GetPossibleChannelSizes(string hangerType)
        {
            var channelDimensions = ChannelManager.GetInstance().GetChannelDimensionsByTypeString(hangerType);
            if (channelDimensions == null) return new List<DefaultItem>();

            return channelDimensions.GetDefaultItemFromAvailableChannelDepths(false);
        }

        /// <summary>
        /// Unlike the washer lookup, "StrutLock" is not grouped with the trapeze types here and
        /// gets only None.
        /// </summary>
        internal static List<InsulationInsertsTypes> GetPossibleInsulationInserts(string hangerType)
        {
            List<InsulationInsertsTypes> inserts = new List<InsulationInsertsTypes>();
            switch (hangerType)
            {
                case "L-Angle":
                case "Strut":
                case "Double Strut":
                case "Strong Back Strut":
                    inserts = TrapezeHangerSettings.GetPossibleInsulationInserts();
                    break;
                case "Clevis":
                case "Clevis Shield":
                case "Clevis Insulated Saddle":
                case "J-Hanger":
                case "Band":
                case "Pipe Roller":
                case "AS 270 Conduit Clamp":
                case "Adjustable Swivel Ring":
                case "Split Ring":
                case "Tear Drop":
                    inserts = WasherStyledMonoHangerSettings.GetPossibleInsulationInserts();
                    break;
                default:
                    inserts = new List<InsulationInsertsTypes>() { InsulationInsertsTypes.None };
                    break;
            }

            return inserts;
        }

        /// <summary>
        /// Widens the single legacy Condition schema and the item schema of the Conditions array
        /// the same way.
        /// </summary>
        private static void SetObjectValuesTypes(JsonSchema schema)
        {
            SetConditionValueType(schema.Properties["Condition"]);
            SetConditionValueType(schema.Properties["Conditions"].Items[0]);
        }

        /// <summary>
        /// The generator derives one JSON type per CLR property. Widening these values lets stored
        /// conditions hold text or numbers and still validate, so schema matching in ParseJson
        /// still succeeds.
        /// </summary>
        private static void SetConditionValueType(JsonSchema schema)
        {
            schema.Properties["SystemCondition"].Properties["ParametersValues"].Items[0].Properties["Values"].Items[0].Properties["Value"].Type = JsonSchemaType.String | JsonSchemaType.Float | JsonSchemaType.Integer | JsonSchemaType.Object | JsonSchemaType.Null;

            // The eight custom offset entries each accept a string or a float in their Value.
            var offsetSchema = schema.Properties["SpacingAndOffsets"].Properties["Offsets"].Properties["Custom_Settings"];
            offsetSchema.Properties["OffsetLength_CrossJunctionTap"].Properties["Value"].Type = JsonSchemaType.String | JsonSchemaType.Float;
            offsetSchema.Properties["OffsetLength_Tap"].Properties["Value"].Type = JsonSchemaType.String | JsonSchemaType.Float;
            offsetSchema.Properties["OffsetLength_ElbowCap"].Properties["Value"].Type = JsonSchemaType.String | JsonSchemaType.Float;
            offsetSchema.Properties["OffsetLength_Cap"].Properties["Value"].Type = JsonSchemaType.String | JsonSchemaType.Float;
            offsetSchema.Properties["OffsetLength_TransitionUnion"].Properties["Value"].Type = JsonSchemaType.String | JsonSchemaType.Float;
            offsetSchema.Properties["OffsetLength_UnionWeldCoupling"].Properties["Value"].Type = JsonSchemaType.String | JsonSchemaType.Float;
            offsetSchema.Properties["OffsetLength_Equipment"].Properties["Value"].Type = JsonSchemaType.String | JsonSchemaType.Float;
            offsetSchema.Properties["OffsetLength_Other"].Properties["Value"].Type = JsonSchemaType.String | JsonSchemaType.Float;
        }

        /// <summary>
        /// Counts 0 to 2 jam nuts and reloads the global settings on every call. One is counted
        /// when a coupler condition exists for the rod's diameter and length and coupler jam nuts
        /// are enabled. One more is counted when the rod's top hardware is a coupling and
        /// attachment jam nuts are enabled; with both true the result is 2.
        /// </summary>
        protected int GetCouplingJamNutsQuantity(RodModel rod)
        {
            var quantityQuantity = 0;
            GlobalHangerSettings globalSettings = new GlobalHangerSettingStoringUtils(false).GetSettings();
            if (globalSettings.RodCouplerSettings.GetConditionByRodSizeAndLength(rod.Diameter, rod.Length) != null
                && globalSettings.RodCouplerSettings.UsingCouplerJamNut)
            {
                quantityQuantity++;
            }

            if (rod.RodTopHardware == DirectShapeModel.Enums.RodTopHardware.Coupling && globalSettings.AttachmentSettings.UsingCouplerJamNut)
            {
                quantityQuantity++;
            }

            return quantityQuantity;
        }
    }
}
