/*
 * Base settings model for hangers, stored as JSON with Json.NET, plus static lookups keyed by
 * hanger type names. The static constructor builds two tables once: JSON schemas generated from a
 * fixed list of settings types, and a map from type name to each concrete subclass in this
 * assembly. ParseJson tries that map first and falls back to the schemas to choose the subclass to
 * deserialize into. The string-keyed helpers match exact, case-sensitive names and hand off to
 * concrete settings or dimensions classes. Instance methods copy settings, fill placeholder values
 * from older settings and build new settings for a condition.
 */
using DirectShapeControl.Static;
using DirectShapeControl.UI;
using DirectShapeControl.UI.ViewModel.SelectLists;
using DirectShapeControl.Utils;
using DirectShapeModel;
using DirectShapeModel.Enums;
using DirectShapeModel.Enums.CableHangers;
using DirectShapeModel.Hangers.Dimensions.Channels;
using DirectShapeModel.Hangers.Settings.Cable;
using DirectShapeModel.Utils;
using BradeLia.Logging;
using BradeLia.Maths.Sequences;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Net.Parameters;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Schema;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using static DirectShapeControl.Static.Constants.Geometry;

namespace DirectShapeControl.Model.Hangers
{
    public abstract class HangerSettings : ViewModelBase
    {
        #region Fields & Properties

        /// <summary>
        /// Settings types whose generated schemas drive the fallback in ParseJson. The static field
        /// initializers run before the static constructor body, so this list and _settingsType
        /// already exist when that body reads or fills them.
        /// </summary>
        private static readonly List<Type> JsonSettingsSchemas = new List<Type>
        {
            typeof(DirectShapeModel.Hangers.Settings.CableSquareLockHangerSettings),
            typeof(DirectShapeModel.Hangers.Settings.CableUnistrutHangerSettings),
            typeof(Settings.TrapezeHangerSettings),
            typeof(Settings.JHangerSettings),
            typeof(Settings.ClevisHangerSettings),
            typeof(DirectShapeModel.Hangers.Settings.FullStrapHangerSettings),
            typeof(DirectShapeModel.Hangers.Settings.HalfStrapHangerSettings),
            typeof(DirectShapeModel.Hangers.Settings.RoundStrapHangerSettings),
            typeof(Settings.BandHangerSettings),
            typeof(Settings.PipeRollerHangerSettings),
            typeof(Settings.PipeConduitClampHangerSettings),
            typeof(Settings.AdjustableSwivelRingHangerSettings),
            typeof(Settings.CableStrapHangerSettings),
            typeof(DirectShapeModel.Hangers.Settings.Cable.CableClevisHangerSettings),
            typeof(Settings.SplitRingHangerSettings),
            typeof(Settings.TearDropHangerSettings),
            typeof(Settings.SplitRingStrapHangerSettings)
        };

        /// <summary>
        /// Declared as IEnumerable but always assigned a Dictionary by the static constructor,
        /// which casts it back to reach Keys. Each key is a schema generated from one type in
        /// JsonSettingsSchemas, and its value is that type.
        /// </summary>
        private static readonly IEnumerable<KeyValuePair<JsonSchema, Type>> _settingsSchemaType;
        /// <summary>
        /// Maps the simple Name of each concrete HangerSettings subclass in the executing assembly
        /// to its Type. Matching subclasses compiled into other assemblies never appear here, so
        /// ParseJson resolves them only through the schema fallback.
        /// </summary>
        private static readonly Dictionary<string, Type> _settingsType = new Dictionary<string, Type>();

        /// <summary>
        /// Single legacy condition, kept alongside Conditions. The copy constructor clones it, so
        /// it must not be null there, and each generated schema has its "Condition" property
        /// patched during static setup.
        /// </summary>
        [Obsolete]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DirectShapeControl.Model.Rules.HangerSettingsConditions Condition { get; set; } = new DirectShapeControl.Model.Rules.HangerSettingsConditions();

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
        public abstract DirectShapeControl.Model.Enums.HangerTypes HangerShape { get; }

        [JsonIgnore]
        public abstract DirectShapeControl.Model.Enums.HangerAssignmentTypes AssignmentType { get; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<FieldPointModel> FieldPoints { get; set; } = new List<FieldPointModel>();

        [Obsolete]
        [DefaultValue("ExampleValue")]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string ExampleObsoleteParameter { get; set; }

        /// <summary>
        /// Written to JSON as the runtime class name, so ParseJson can look the class up in
        /// _settingsType. It has no setter, so deserialization never assigns it.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string AssemblyType => GetType().Name;

        /// <summary>
        /// Reads only the first entry of Conditions. With no conditions it returns true; otherwise
        /// it returns true unless that condition's DuctShapeType is Rectangular.
        /// </summary>
        [JsonIgnore]
        public bool IsDuctHanger
        {
            get
            {
                DirectShapeControl.Model.Rules.HangerSettingsConditions condition = Conditions.FirstOrDefault();
                return condition == null || condition.DuctShapeType != DirectShapeControl.Model.Enums.HangerDuctTypes.Rectangular;
            }
        }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<DirectShapeControl.Model.Rules.HangerSettingsConditions> Conditions { get; set; } = new List<DirectShapeControl.Model.Rules.HangerSettingsConditions>();

        [JsonIgnore]
        public bool IsLinkedModelSnapped => !string.IsNullOrEmpty(LinkedModel);

        /// <summary>
        /// A null SpacingAndOffsets counts as SequenceType.None, so it yields false rather than
        /// throwing.
        /// </summary>
        [JsonIgnore]
        public bool IsDistributed => (SpacingAndOffsets?.DistributionType ?? SequenceType.None) != SequenceType.None;

        [JsonIgnore]
        public virtual string Description => string.Empty;

        /// <summary>
        /// With DefaultValueHandling.Ignore, a value equal to "0.0.0" is left out when written, and
        /// a missing Version is not filled on read, so it stays null.
        /// </summary>
        [DefaultValue("0.0.0")]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Version { get; set; }
        public virtual SpacingAndOffsets SpacingAndOffsets { get; set; }
        [DefaultValue(false)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool SnappingRequireUpdate { get; internal set; }
        /// <summary>
        /// True is omitted when written. The parameterless constructor sets true, so a missing
        /// value comes back as true only when deserialization goes through that constructor.
        /// </summary>
        [DefaultValue(true)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public virtual bool? IncludeInsulation { get; set; }
        [DefaultValue(null)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public virtual DirectShapeControl.Model.Hangers.Rods.RodAttachmentSettings RodAttachmentSettings { get; set; }
        [DefaultValue(null)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public virtual List<string> MepIds { get; set; }
        [DefaultValue("")]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public virtual string Level { get; set; }

        [DefaultValue(0)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int HardwareQuantity { get; set; }

        [DefaultValue(0)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int CouplingJamNutQuantity { get; set; }

        [DefaultValue("")]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string SystemAbbreviation { get; set; }
        [DefaultValue(false)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool IsExtraHanger { get; set; }

        [DefaultValue(0)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int RemovedHangers { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Galrinix.InsulationSpecification InsulationSpecification { get; set; } = new Galrinix.InsulationSpecification();
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string LinkedModel { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual DirectShapeControl.Model.Enums.HangerFittingRotation Rotation { get; set; }

        #endregion Fields & Properties

        /// <summary>
        /// Runs once before first use of the type. It generates one schema per listed type,
        /// registers the concrete subclasses by simple name, then widens selected value types in
        /// every schema. Adding to the name map throws for two subclasses with the same Name in
        /// different namespaces. Patching throws for a schema that lacks any of the property paths
        /// used in SetConditionValueType. Either failure aborts type initialization, which makes
        /// HangerSettings unusable.
        /// </summary>
        static HangerSettings()
        {
            JsonSchemaGenerator schemaGenerator = new JsonSchemaGenerator();
            Dictionary<JsonSchema, Type> settingsSchemaType = new Dictionary<JsonSchema, Type>();
            foreach (Type type in JsonSettingsSchemas)
            {
                settingsSchemaType.Add(schemaGenerator.Generate(type), type);
            }
            _settingsSchemaType = settingsSchemaType;

            Assembly.GetExecutingAssembly().GetTypes().Where(t => t.IsClass && !t.IsAbstract && typeof(HangerSettings).IsAssignableFrom(t)).ForEach(t => { _settingsType.Add(t.Name, t); });

            // The patching runs after every schema has been generated. It changes the schema
            // objects stored as dictionary keys in place, so ParseJson validates against the
            // patched versions.
            foreach (JsonSchema schema in (_settingsSchemaType as Dictionary<JsonSchema, Type>).Keys)
            {
                SetObjectValuesTypes(schema);
            }
        }


        /// <summary>
        /// The property initializers have already created Condition, FieldPoints, Conditions and
        /// InsulationSpecification. This constructor only adds an empty MepIds list and turns
        /// insulation on.
        /// </summary>
        protected HangerSettings()
        {
            MepIds = new List<string>();
            IncludeInsulation = true;
        }

        /// <summary>
        /// Assigns each argument exactly as given, with no null checks or copies. A null mepIds or
        /// conditions list therefore stays null, while Condition, FieldPoints and
        /// InsulationSpecification keep their initializer values unless overwritten.
        /// </summary>
        protected HangerSettings(string version, string level, bool? includeInsulation, DirectShapeControl.Model.Hangers.Rods.RodAttachmentSettings rodAttachmentSettings, List<string> mepIds, bool snappingRequireUpdate, SpacingAndOffsets spacingAndOffsets, List<DirectShapeControl.Model.Rules.HangerSettingsConditions> conditions, int hardwareQuantity, int couplingJamNutQuantity, Galrinix.InsulationSpecification insulationSpecification, string systemAbbreviation, string linkedModel, DirectShapeControl.Model.Enums.HangerFittingRotation rotation)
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
        /// MepIds, Conditions, Condition and InsulationSpecification are rebuilt through ToList or
        /// Clone. SpacingAndOffsets goes through CloneNecessary. RodAttachmentSettings and the
        /// scalar values are assigned as they are. settings.MepIds, settings.Condition and
        /// settings.InsulationSpecification must be non-null, while a null Conditions list becomes
        /// an empty one. FieldPoints, IsExtraHanger and RemovedHangers are not copied, so the new
        /// instance keeps its initializer values for them.
        /// </summary>
        protected HangerSettings(HangerSettings settings)
        {
            Version = settings.Version;
            Level = settings.Level;
            IncludeInsulation = settings.IncludeInsulation;
            RodAttachmentSettings = settings.RodAttachmentSettings;
            MepIds = settings.MepIds.ToList();
            SnappingRequireUpdate = settings.SnappingRequireUpdate;
            SpacingAndOffsets = settings.SpacingAndOffsets?.CloneNecessary();
            Conditions = settings.Conditions?.Select(c => c.Clone()).ToList() ?? new List<DirectShapeControl.Model.Rules.HangerSettingsConditions>();
            Condition = settings.Condition.Clone();
            HardwareQuantity = settings.HardwareQuantity;
            CouplingJamNutQuantity = settings.CouplingJamNutQuantity;
            InsulationSpecification = settings.InsulationSpecification.Clone();
            SystemAbbreviation = settings.SystemAbbreviation;
            LinkedModel = settings.LinkedModel;
            Rotation = settings.Rotation;
        }

        /// <summary>
        /// Resolution runs in three stages: the class named by AssemblyType, then the first schema
        /// the object validates against, then the abstract base type. For example,
        /// {"AssemblyType":"ClevisHangerSettings",...} deserializes straight into that class when
        /// it is registered. An unknown or empty name falls through to schema matching instead.
        /// </summary>
        public static HangerSettings ParseJson(string json)
        {
            JObject jsonObject = JsonConvert.DeserializeObject(json) as JObject;

            // Any exception from reading AssemblyType or from the typed conversion is logged as a
            // warning and not rethrown. The JSON then goes on to schema matching.
            try
            {
                string assemblyType = jsonObject.GetValue("AssemblyType")?.ToString() ?? string.Empty;

                if (!string.IsNullOrEmpty(assemblyType) && _settingsType.ContainsKey(assemblyType))
                {
                    return jsonObject.ToObject(_settingsType[assemblyType]) as HangerSettings;
                }
            }
            catch (Exception e)
            {
                Log.Instance.Warn(e, "Failed to retrieve the Assembly Type.");
            }

            // The first validating schema wins. When more than one schema accepts the same JSON,
            // the result depends on the dictionary's enumeration order.
            foreach (var schema in _settingsSchemaType)
            {
                if (jsonObject.IsValid(schema.Key))
                {
                    return jsonObject.ToObject(schema.Value) as HangerSettings;
                }
            }

            // Reached only when neither the name nor any schema matched. It converts into the
            // abstract HangerSettings type itself.
            return jsonObject.ToObject<HangerSettings>();
        }

        /// <summary>
        /// Returns display descriptions, not enum values. For example, "Double Strut" gets every
        /// PipeClampTypes description except UBolt and LightDutyStrapWithoutNut, while any unlisted
        /// name, including a different letter case, gets an empty sequence.
        /// </summary>
        public static IEnumerable<string> GetPossibleClampTypes(string hangerType)
        {
            switch (hangerType)
            {
                case "Strut":
                case "StrutLock":
                    return EnumExtensions.GetDescriptionMap<DirectShapeControl.Model.Enums.PipeClampTypes>()
                        .Where(x => x.Key != DirectShapeControl.Model.Enums.PipeClampTypes.UBolt).Select(x => x.Value).ToList();

                case "Double Strut":
                    return EnumExtensions.GetDescriptionMap<DirectShapeControl.Model.Enums.PipeClampTypes>()
                        .Where(x => x.Key != DirectShapeControl.Model.Enums.PipeClampTypes.UBolt
                        && x.Key != DirectShapeControl.Model.Enums.PipeClampTypes.LightDutyStrapWithoutNut).Select(x => x.Value).ToList();

                case "L-Angle":

                    return new List<string>
                    {
                        DirectShapeControl.Model.Enums.PipeClampTypes.None.GetDescription(),
                        DirectShapeControl.Model.Enums.PipeClampTypes.UBolt.GetDescription()
                    };

                case "Strong Back Strut":
                    return new List<string>
                    {
                        DirectShapeControl.Model.Enums.PipeClampTypes.None.GetDescription()
                    };

                default:
                    return Enumerable.Empty<string>();
            }
        }

        /// <summary>
        /// Builds the list on every call and checks membership with exact string comparison.
        /// "StrutLock" is not in the list, so it returns false for that name.
        /// </summary>
        public static bool HasRodOffset(string hangerType)
        {
            var allowedHangerTypes = new List<string>
            {
                "Strut",
                "Double Strut",
                "L-Angle",
                "Strong Back Strut"
            };

            return allowedHangerTypes.Contains(hangerType);
        }

        /// <summary>
        /// Builds the defaults first, then replaces SpacingAndOffsets and RodAttachmentSettings
        /// with the passed instances as they are, without cloning them. A null result from the
        /// one-argument overload is returned unchanged.
        /// </summary>
        public static HangerSettings GetDefaultHangerSettingsByType(
            string hangerType,
            SpacingAndOffsets spacingAndOffsets,
            DirectShapeControl.Model.Hangers.Rods.RodAttachmentSettings rodAttachmentSettings)
        {
            HangerSettings defaultSettings = GetDefaultHangerSettingsByType(hangerType);

            if (defaultSettings != null)
            {
                defaultSettings.SpacingAndOffsets = spacingAndOffsets;
                defaultSettings.RodAttachmentSettings = rodAttachmentSettings;
            }

            return defaultSettings;
        }

        /// <summary>
        /// Names not listed here go to CableHangerTypesManager, so any string outside the case
        /// labels is treated as a possible cable hanger type. Several names share one class with
        /// different arguments, for example "Clevis Shield" and "Clevis Insulated Saddle" both use
        /// ClevisHangerSettings.
        /// </summary>
        public static HangerSettings GetDefaultHangerSettingsByType(string hangerType)
        {
            HangerSettings defaultSettings = null;

            switch (hangerType)
            {
                case "J-Hanger":
                    defaultSettings = Settings.JHangerSettings.GetDefault();
                    break;
                case "Clevis":
                    defaultSettings = Settings.ClevisHangerSettings.GetDefault();
                    break;
                case "Clevis Shield":
                    defaultSettings = Settings.ClevisHangerSettings.GetDefault(DirectShapeControl.Model.Enums.ClevisHangerTypes.SHIELD);
                    break;
                case "Clevis Insulated Saddle":
                    defaultSettings = Settings.ClevisHangerSettings.GetDefault(DirectShapeControl.Model.Enums.ClevisHangerTypes.SADDLE);
                    break;
                case "L-Angle":
                    defaultSettings = Settings.TrapezeHangerSettings.GetDefault(DirectShapeControl.Model.Enums.TrapezeHangerTierTypes.LAngle);
                    break;
                case "Strut":
                    defaultSettings = Settings.TrapezeHangerSettings.GetDefault();
                    break;
                case "Double Strut":
                    defaultSettings = Settings.TrapezeHangerSettings.GetDefault(DirectShapeControl.Model.Enums.TrapezeHangerTierTypes.DoubleStrut);
                    break;
                case "Strong Back Strut":
                    defaultSettings = Settings.TrapezeHangerSettings.GetDefault(DirectShapeControl.Model.Enums.TrapezeHangerTierTypes.StrongBack);
                    break;
                case "Full Strap":
                    defaultSettings = DirectShapeModel.Hangers.Settings.FullStrapHangerSettings.GetDefault();
                    break;
                case "Half Strap":
                    defaultSettings = DirectShapeModel.Hangers.Settings.HalfStrapHangerSettings.GetDefault();
                    break;
                case "Round Strap":
                    defaultSettings = DirectShapeModel.Hangers.Settings.RoundStrapHangerSettings.GetDefault();
                    break;
                case "Band":
                    defaultSettings = Settings.BandHangerSettings.GetDefault();
                    break;
                case "Pipe Roller":
                    defaultSettings = Settings.PipeRollerHangerSettings.GetDefault();
                    break;
                case "AS 270 Conduit Clamp":
                    defaultSettings = Settings.PipeConduitClampHangerSettings.GetDefault();
                    break;
                case "Adjustable Swivel Ring":
                    defaultSettings = Settings.AdjustableSwivelRingHangerSettings.GetDefault();
                    break;
                case "Split Ring":
                    defaultSettings = Settings.SplitRingHangerSettings.GetDefault();
                    break;
                case "Tear Drop":
                    defaultSettings = Settings.TearDropHangerSettings.GetDefault();
                    break;
                case "Split Ring Strap":
                    defaultSettings = Settings.SplitRingStrapHangerSettings.GetDefault();
                    break;
                default:
                    defaultSettings = CableHangerTypesManager.GetInstance().GetSettings(hangerType);
                    break;
            }

            return defaultSettings;
        }

        /// <summary>
        /// The base version compares only HangerShape, and otherSettings must be non-null.
        /// Overrides can add further checks.
        /// </summary>
        public virtual bool HasSameStructure(HangerSettings otherSettings)
        {
            return otherSettings.HangerShape == HangerShape;
        }

        /// <summary>
        /// Merges this instance with oldHangerSettings. Every writable public property whose
        /// current value is a "varies" placeholder for numbers, strings or bools takes the old
        /// instance's value through reflection. Read-only properties such as AssemblyType are
        /// skipped. RodAttachmentSettings and Rotation check their own VARIES enum values
        /// separately, and RodAttachmentSettings must be non-null for that check. The last group of
        /// properties is always taken from the old instance, whatever this instance held.
        /// </summary>
        public virtual void ProcessVariesParameters(HangerSettings oldHangerSettings)
        {
            PropertyInfo[] properties = GetType().GetProperties();
            foreach (PropertyInfo property in properties)
            {
                if (!property.CanWrite)
                {
                    continue;
                }

                if (VariesParameterUtils.IsNumberVaries(property, this, Constants.VARIES_VALUE, E_DIGIT)
                    || VariesParameterUtils.IsStringVaries(property, this, Constants.DIFFERENT_VALUES)
                    || VariesParameterUtils.IsBoolVaries(property, this))
                {
                    property.SetValue(this, property.GetValue(oldHangerSettings));
                }
            }

            // This comparison runs after the reflection pass, so a placeholder already restored
            // from the old value does not count as a change. Only a real difference in
            // IncludeInsulation marks SnappingRequireUpdate.
            bool? includeInsulation = IncludeInsulation;
            if (includeInsulation != oldHangerSettings.IncludeInsulation)
            {
                SnappingRequireUpdate = true;
            }

            if (RodAttachmentSettings.Type == DirectShapeControl.Model.Enums.RodAttachment.VARIES)
            {
                RodAttachmentSettings = oldHangerSettings.RodAttachmentSettings;
            }

            if (Rotation == DirectShapeControl.Model.Enums.HangerFittingRotation.VARIES)
            {
                Rotation = oldHangerSettings.Rotation;
            }

            // Assigned by reference, so afterwards both instances hold the same SpacingAndOffsets,
            // Conditions, InsulationSpecification, MepIds and FieldPoints objects.
            SpacingAndOffsets = oldHangerSettings.SpacingAndOffsets;
            Conditions = oldHangerSettings.Conditions;
            InsulationSpecification = oldHangerSettings.InsulationSpecification;
            IsExtraHanger = oldHangerSettings.IsExtraHanger;
            MepIds = oldHangerSettings.MepIds;
            FieldPoints = oldHangerSettings.FieldPoints;
        }

        /// <summary>
        /// The base version ignores offset. It empties the existing MepIds list in place, so any
        /// other holder of the same list also sees it emptied, and it sets Level to null.
        /// </summary>
        public virtual void ClearGalrinixSnapping(double offset)
        {
            MepIds.Clear();
            Level = null;
        }

        /// <summary>
        /// A null condition always matches. Otherwise HangerType must equal ClassHangerType by
        /// case-sensitive Equals, and the condition's SpacingAndOffsets must match this instance's.
        /// </summary>
        public virtual bool HasCorrectCondition(DirectShapeControl.Model.Rules.HangerSettingsConditions condition)
        {
            return condition == null || ((condition.HangerType.Equals(ClassHangerType)) && condition.SpacingAndOffsets.HasSameSpaingAndOffsets(SpacingAndOffsets));
        }

        /// <summary>
        /// Creates defaults for the condition's HangerType, starting from clones of the condition's
        /// spacing and of this instance's rod attachment. It then copies this instance's data onto
        /// the result. The condition must be non-null and must name a type for which
        /// GetDefaultHangerSettingsByType returns settings.
        /// </summary>
        public virtual HangerSettings GenerateNewSettingsByCondition(DirectShapeControl.Model.Rules.HangerSettingsConditions condition)
        {
            condition.ThrowNullReferenceIfNull(nameof(condition));

            HangerSettings generatedSettings =
                GetDefaultHangerSettingsByType(condition.HangerType, condition.SpacingAndOffsets.Clone(), RodAttachmentSettings.Clone());

            generatedSettings.MepIds = MepIds.Select(mId => mId).ToList();

            // Distributed settings keep the spacing cloned from the condition and take only
            // DirectionData from this instance. Otherwise this instance's SpacingAndOffsets object
            // itself replaces it and is then shared by both instances.
            if (IsDistributed)
            {
                generatedSettings.SpacingAndOffsets.DirectionData = this.SpacingAndOffsets.DirectionData;
            }
            else
            {
                generatedSettings.SpacingAndOffsets = this.SpacingAndOffsets;
            }

            generatedSettings.Conditions = Conditions.Select(c => c.Clone()).ToList();
            // Runs after Conditions are copied. SnappingRequireUpdate and Rotation are assigned
            // afterwards, so this instance's values for those two replace anything an override of
            // ApplyConditionParameters sets.
            generatedSettings.ApplyConditionParameters(condition);

            generatedSettings.SnappingRequireUpdate = this.SnappingRequireUpdate;

            generatedSettings.Rotation = Rotation;

            return generatedSettings;
        }

        /// <summary>
        /// The base version copies only IncludeInsulation from the condition. Subclasses can
        /// override it to take more values.
        /// </summary>
        public virtual void ApplyConditionParameters(DirectShapeControl.Model.Rules.HangerSettingsConditions condition)
        {
            IncludeInsulation = condition.IncludeInsulation;
        }

        public abstract HangerSettings Clone();

        public abstract void RefreshHardwareQuantity();

        public abstract void RefreshCouplingJamNutsQuantity();

        public abstract bool HasEqualDimensions(HangerSettings hangerSettingsToCompare);

        /// <summary>
        /// Each subclass chooses, from the given MEP sizes, which condition applies to it.
        /// </summary>
        internal abstract Model.Rules.HangerSettingsConditions GetCorrectCondition(List<Galrinix.MepSize> mepSizes);

        /// <summary>
        /// Unlisted names, including "StrutLock", return an empty list, never null. "Strut" passes
        /// the Strut tier explicitly, while GetDefaultHangerSettingsByType calls the parameterless
        /// GetDefault for the same name.
        /// </summary>
        internal static List<Length> GetPossibleRodSizes(string hangerType)
        {
            List<Length> possibleRodSizes = new List<Length>();
            switch (hangerType)
            {
                case "L-Angle":
                    possibleRodSizes = Model.Hangers.Settings.TrapezeHangerSettings.GetPossibleRodSizes(DirectShapeControl.Model.Enums.TrapezeHangerTierTypes.LAngle);
                    break;
                case "Strut":
                    possibleRodSizes = Model.Hangers.Settings.TrapezeHangerSettings.GetPossibleRodSizes(DirectShapeControl.Model.Enums.TrapezeHangerTierTypes.Strut);
                    break;
                case "Double Strut":
                    possibleRodSizes = Model.Hangers.Settings.TrapezeHangerSettings.GetPossibleRodSizes(DirectShapeControl.Model.Enums.TrapezeHangerTierTypes.DoubleStrut);
                    break;
                case "Strong Back Strut":
                    possibleRodSizes = Model.Hangers.Settings.TrapezeHangerSettings.GetPossibleRodSizes(DirectShapeControl.Model.Enums.TrapezeHangerTierTypes.StrongBack);
                    break;
                case "Clevis":
                case "Clevis Shield":
                case "Clevis Insulated Saddle":
                    possibleRodSizes = DirectShapeControl.Model.Hangers.Settings.ClevisHangerSettings.GetPossibleRodSizes();
                    break;
                case "J-Hanger":
                    possibleRodSizes = DirectShapeControl.Model.Hangers.Settings.JHangerSettings.GetPossibleRodSizes();
                    break;
                case "Band":
                    possibleRodSizes = DirectShapeControl.Model.Hangers.Settings.BandHangerSettings.GetPossibleRodSizes();
                    break;
                case "Pipe Roller":
                    possibleRodSizes = DirectShapeControl.Model.Hangers.Settings.PipeRollerHangerSettings.GetPossibleRodSizes();
                    break;
                case "AS 270 Conduit Clamp":
                    possibleRodSizes = DirectShapeControl.Model.Hangers.Settings.PipeConduitClampHangerSettings.GetPossibleRodSizes();
                    break;
                case "Adjustable Swivel Ring":
                    possibleRodSizes = DirectShapeControl.Model.Hangers.Settings.AdjustableSwivelRingHangerSettings.GetPossibleRodSizes();
                    break;
                case "Split Ring":
                    possibleRodSizes = DirectShapeControl.Model.Hangers.Settings.SplitRingHangerSettings.GetPossibleRodSizes();
                    break;
                case "Tear Drop":
                    possibleRodSizes = DirectShapeControl.Model.Hangers.Settings.TearDropHangerSettings.GetPossibleRodSizes();
                    break;
                case "Split Ring Strap":
                    possibleRodSizes = DirectShapeControl.Model.Hangers.Settings.SplitRingStrapHangerSettings.GetPossibleRodSizes();
                    break;
            }

            return possibleRodSizes;
        }

        /// <summary>
        /// Never returns null. "Cable Clevis" shares the Clevis limit, and any other unlisted name
        /// gets int.MaxValue decimal feet, so size checks against it do not reject anything.
        /// </summary>
        internal static Length GetMaxSize(string hangerType)
        {
            Length maxSize = null;

            switch (hangerType)
            {
                case "Clevis":
                case "Cable Clevis":
                    maxSize = Model.Hangers.Dimensions.ClevisHangerDimensions.MaxMepSize;
                    break;
                case "Clevis Shield":
                    maxSize = Model.Hangers.Dimensions.ShieldClevisHangerDimensions.MaxMepSize;
                    break;
                case "Clevis Insulated Saddle":
                    maxSize = Model.Hangers.Dimensions.SaddleClevisHangerDimensions.MaxMepSize;
                    break;
                case "J-Hanger":
                    maxSize = Model.Hangers.Dimensions.JHangerDimensions.MaxMepSize;
                    break;
                case "Band":
                    maxSize = Model.Hangers.Dimensions.BandHangerDimensions.MaxMepSize;
                    break;
                case "Pipe Roller":
                    maxSize = Model.Hangers.Dimensions.PipeRollerHangerDimensions.MaxMepSize;
                    break;
                case "AS 270 Conduit Clamp":
                    maxSize = Model.Hangers.Dimensions.AS270ConduitClampHangerDimensions.MaxMepSize;
                    break;
                case "Adjustable Swivel Ring":
                    maxSize = Model.Hangers.Dimensions.AdjustableSwivelRingHangerDimensions.MaxMepSize;
                    break;
                default:
                    maxSize = new Length(int.MaxValue, LengthUnits.DecimalFeet);
                    break;
            }

            return maxSize;
        }

        /// <summary>
        /// "StrutLock" is grouped with the trapeze types here. Names with no case, such as "Split
        /// Ring" or "Tear Drop", return an empty list.
        /// </summary>
        internal static List<WasherTypes> GetPossibleWasherStyles(string hangerType)
        {
            List<WasherTypes> possibleWashers = new List<WasherTypes>();

            switch (hangerType)
            {
                case "L-Angle":
                case "Strut":
                case "Double Strut":
                case "Strong Back Strut":
                case "StrutLock":
                    possibleWashers = DirectShapeControl.Model.Hangers.Settings.TrapezeHangerSettings.GetPossibleWasherStyles();
                    break;
                case "Clevis":
                case "Clevis Shield":
                case "Clevis Insulated Saddle":
                    possibleWashers = DirectShapeControl.Model.Hangers.Settings.ClevisHangerSettings.GetPossibleWasherStyles();
                    break;
                case "J-Hanger":
                    possibleWashers = DirectShapeControl.Model.Hangers.Settings.JHangerSettings.GetPossibleWasherStyles();
                    break;
                case "Band":
                    possibleWashers = DirectShapeControl.Model.Hangers.Settings.BandHangerSettings.GetPossibleWasherStyles();
                    break;
                case "Pipe Roller":
                    possibleWashers = DirectShapeControl.Model.Hangers.Settings.PipeRollerHangerSettings.GetPossibleWasherStyles();
                    break;
                case "AS 270 Conduit Clamp":
                    possibleWashers = DirectShapeControl.Model.Hangers.Settings.PipeConduitClampHangerSettings.GetPossibleWasherStyles();
                    break;
            }

            return possibleWashers;
        }

        /// <summary>
        /// The channel lookup goes through ChannelManager using the hanger type string. When no
        /// channel dimensions are found, it returns an empty list instead of null.
        /// </summary>
        internal static List<DefaultItem> GetPossibleChannelSizes(string hangerType)
        {
            DirectShapeModel.Hangers.Dimensions.IChannel hangerDimensions = ChannelManager.GetInstance().GetChannelDimensionsByTypeString(hangerType);
            if (hangerDimensions == null)
            {
                return new List<DefaultItem>();
            }

            return hangerDimensions.GetDefaultItemFromAvailableChannelDepths(false);
        }

        /// <summary>
        /// Unlike the other lookups, unlisted names still get a one-item list holding None, so
        /// callers always receive at least one choice.
        /// </summary>
        internal static List<DirectShapeControl.Model.Enums.InsulationInsertsTypes> GetPossibleInsulationInserts(string hangerType)
        {
            List<DirectShapeControl.Model.Enums.InsulationInsertsTypes> possibleInserts = new List<DirectShapeControl.Model.Enums.InsulationInsertsTypes>();

            switch (hangerType)
            {
                case "L-Angle":
                case "Strut":
                case "Double Strut":
                case "Strong Back Strut":
                    possibleInserts = DirectShapeControl.Model.Hangers.Settings.TrapezeHangerSettings.GetPossibleInsulationInserts();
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
                    possibleInserts = WasherStyledMonoHangerSettings.GetPossibleInsulationInserts();
                    break;
                default:
                    possibleInserts = new List<DirectShapeControl.Model.Enums.InsulationInsertsTypes> { DirectShapeControl.Model.Enums.InsulationInsertsTypes.None };
                    break;
            }

            return possibleInserts;
        }

        /// <summary>
        /// Applies the same patch to the legacy Condition schema and to the item schema of the
        /// Conditions array. Every schema must contain both properties, and the Conditions schema
        /// must have at least one item entry, or this throws.
        /// </summary>
        private static void SetObjectValuesTypes(JsonSchema schema)
        {
            SetConditionValueType(schema.Properties["Condition"]);
            SetConditionValueType(schema.Properties["Conditions"].Items[0]);
        }

        /// <summary>
        /// Replaces each generated type at these paths with a union of types, so JSON that stores a
        /// condition Value, or an offset Value, as either text or a number still validates in
        /// ParseJson. Each named path must exist in the schema.
        /// </summary>
        private static void SetConditionValueType(JsonSchema schema)
        {
            schema.Properties["SystemCondition"].Properties["ParametersValues"].Items[0].Properties["Values"].Items[0].Properties["Value"].Type = JsonSchemaType.String | JsonSchemaType.Float | JsonSchemaType.Integer | JsonSchemaType.Object | JsonSchemaType.Null;

            JsonSchema customSettings = schema.Properties["SpacingAndOffsets"].Properties["Offsets"].Properties["Custom_Settings"];

            customSettings.Properties["OffsetLength_CrossJunctionTap"].Properties["Value"].Type = JsonSchemaType.String | JsonSchemaType.Float;
            customSettings.Properties["OffsetLength_Tap"].Properties["Value"].Type = JsonSchemaType.String | JsonSchemaType.Float;
            customSettings.Properties["OffsetLength_ElbowCap"].Properties["Value"].Type = JsonSchemaType.String | JsonSchemaType.Float;
            customSettings.Properties["OffsetLength_Cap"].Properties["Value"].Type = JsonSchemaType.String | JsonSchemaType.Float;
            customSettings.Properties["OffsetLength_TransitionUnion"].Properties["Value"].Type = JsonSchemaType.String | JsonSchemaType.Float;
            customSettings.Properties["OffsetLength_UnionWeldCoupling"].Properties["Value"].Type = JsonSchemaType.String | JsonSchemaType.Float;
            customSettings.Properties["OffsetLength_Equipment"].Properties["Value"].Type = JsonSchemaType.String | JsonSchemaType.Float;
            customSettings.Properties["OffsetLength_Other"].Properties["Value"].Type = JsonSchemaType.String | JsonSchemaType.Float;
        }

        /// <summary>
        /// Loads the global settings in non-metric form on every call and counts up to two jam
        /// nuts. It adds one when a coupler condition matches the rod's diameter and length and
        /// coupler jam nuts are enabled. It adds another when the rod top hardware is Coupling and
        /// attachment jam nuts are enabled. For example, a rod meeting both rules gets 2, one
        /// meeting only the second gets 1.
        /// </summary>
        protected int GetCouplingJamNutsQuantity(RodModel rod)
        {
            int quantity = 0;
            GlobalHangerSettingStoringUtils globalSettingsUtils = new GlobalHangerSettingStoringUtils(isMetric: false);
            GlobalHangerSettings globalSettings = globalSettingsUtils.GetSettings();

            if (globalSettings.RodCouplerSettings.GetConditionByRodSizeAndLength(rod.Diameter, rod.Length) != null &&
                globalSettings.RodCouplerSettings.UsingCouplerJamNut)
            {
                quantity++;
            }

            if (rod.RodTopHardware == DirectShapeModel.Enums.RodTopHardware.Coupling &&
                globalSettings.AttachmentSettings.UsingCouplerJamNut)
            {
                quantity++;
            }

            return quantity;
        }
    }
}
