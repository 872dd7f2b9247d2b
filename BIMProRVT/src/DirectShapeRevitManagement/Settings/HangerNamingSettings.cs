/*
 * Loads the hanger naming configuration stored in a Revit document and supplies the default values
 * used when nothing usable is stored. GetSettings reads a JSON string from the document's
 * extensible storage. DeserializeSettings turns that string into a HangerNamingRevitConfiguration,
 * while SettingsTypeBinder limits which embedded type names may be created. An empty result is
 * then filled from DefaultHangerRevitNamingSettings, whose property initializers hold the starting
 * values: ordered token lists for hanger name layouts, level and tier abbreviations, hardware
 * abbreviation tables and the increment start. DraggableRevitSetting is the token type those lists
 * hold, and its GetValue yields a token's text for a given shape and its settings.
 */
using DirectShapeManagement.Models;
using DirectShapeManagement.Models.NamingConfigurations;
using DirectShapeManagement.ViewModels;
using DirectShapeRevitManagement.ExtensibleStorage;
using DirectShapeRevitManagement.Models.NamingConfigurations;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeManagement.Models.SettingsConfiguration;
using DirectShapeModel.Enums;
using BradeLia.Logging;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Extensions.System_Classes;
using Document = Autodesk.Revit.DB.Document;
using EnumExtensions = BradeLia.Net.Extensions.Primitives.EnumExtensions;

namespace DirectShapeRevitManagement.Settings
{
    public static class HangerNamingSettings
    {
        /// <summary>
        /// Returns the stored configuration, or one filled with defaults when the stored one
        /// reports IsEmpty. Any exception from reading storage, parsing or copying is logged and
        /// not rethrown. If it happens before DeserializeSettings returns, the caller receives
        /// null.
        /// </summary>
        public static HangerNamingRevitConfiguration GetSettings(Document doc)
        {
            HangerNamingRevitConfiguration configuration = null;

            try
            {
                configuration = DeserializeSettings(HangersNamingConfigExtensibleStorage.Get(doc));

                // DeserializeSettings never returns null, so IsEmpty can be called without a null
                // check.
                if(configuration.IsEmpty())
                {
                    // Defaults are copied into the deserialized object instead of returning the
                    // DefaultHangerRevitNamingSettings instance itself.
                    configuration.CopyFrom(new DefaultHangerRevitNamingSettings());
                }
            }
            catch (System.Exception ex)
            {
                Log.Instance.Error(ex);
            }
            
            return configuration;
        }

        /// <summary>
        /// Reads stored naming settings; the stored type names may pick only the types
        /// SettingsTypeBinder allows. JSON that reads as null gives an empty configuration.
        /// </summary>
        internal static HangerNamingRevitConfiguration DeserializeSettings(string json)
        {
            // With TypeNameHandling.All, type names written in the JSON decide which concrete
            // types are created, so the binder below is the only limit on those names.
            var settings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.All,
                SerializationBinder = new SettingsTypeBinder()
            };

            return JsonConvert.DeserializeObject<HangerNamingRevitConfiguration>(json, settings) ?? new HangerNamingRevitConfiguration();
        }

        /// <summary>
        /// Resolves a type name the usual way, then throws for any type IsAllowed rejects. That
        /// aborts the whole deserialization, which GetSettings logs before returning null.
        /// </summary>
        private sealed class SettingsTypeBinder : Newtonsoft.Json.Serialization.DefaultSerializationBinder
        {
            public override System.Type BindToType(string assemblyName, string typeName)
            {
                System.Type type = base.BindToType(assemblyName, typeName);
                if (!IsAllowed(type))
                    throw new JsonSerializationException("Type not permitted in naming settings: " + typeName);
                return type;
            }

            /// <summary>
            /// Checks a type and, recursively, its array element type and generic arguments.
            /// List&lt;string&gt; passes because string is allowed and List lives in
            /// System.Collections.Generic. List&lt;System.IO.FileInfo&gt; fails because FileInfo is
            /// not a primitive, string or decimal, and is neither in a listed namespace nor in the
            /// configuration assembly.
            /// </summary>
            private static bool IsAllowed(System.Type type)
            {
                if (type.IsArray)
                    return IsAllowed(type.GetElementType());
                // Generic arguments are checked first, so the later rules that accept generic
                // types (Nullable, the collection namespaces, the configuration assembly) only see
                // types whose arguments have already passed.
                if (type.IsGenericType && !type.GetGenericArguments().All(IsAllowed))
                    return false;
                if (type.IsPrimitive || type == typeof(string) || type == typeof(decimal))
                    return true;
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(System.Nullable<>))
                    return true;
                string ns = type.Namespace ?? string.Empty;
                if (ns == "System.Collections.Generic" || ns == "System.Collections.ObjectModel")
                    return true;
                // Enums are not primitive, so enum types also pass only through this check, by
                // being defined in the same assembly as HangerNamingRevitConfiguration.
                return type.Assembly == typeof(HangerNamingRevitConfiguration).Assembly;
            }
        }
    }
    
    /// <summary>
    /// Preset that GetSettings copies into an empty stored configuration. Property initializers run
    /// per instance, so every new object gets its own lists and dictionaries.
    /// </summary>
    public class DefaultHangerRevitNamingSettings : HangerNamingRevitConfiguration
    {
        /// <summary>
        /// NullValueHandling.Ignore makes Json.NET skip a JSON null when reading into this type,
        /// keeping the initializer value, and leave null properties out when writing.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] public override bool UseDefaultNaming { get; set; } = true;
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] public override bool UseCustomNaming { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] public override AutoNamingConfiguration AutoNamingPlacement { get; set; } = new AutoNamingConfiguration("On: Automatically names hangers upon placement using predefined rules. Ensures consistent naming across the project.\nOff: Disables automatic naming during placement to enhance performance. Use the \"Auto Naming\" command in the Hanger Manager UI to name hangers manually.", true);

        /// <summary>
        /// Being expression-bodied, each read builds a new collection, so editing one
        /// configuration's list leaves the defaults and other instances unchanged. Entries are name
        /// tokens in layout order, with Underscore separating the parts.
        /// </summary>
        public static ObservableCollection<DraggableRevitSetting> DefaultSingleRodHangerSettings => new ObservableCollection<DraggableRevitSetting>
        {
            DraggableRevitSettings.Level,
            DraggableRevitSettings.Underscore,
            DraggableRevitSettings.Abbreviation,
            DraggableRevitSettings.Underscore,
            DraggableRevitSettings.SystemServicesAbbreviation,
            DraggableRevitSettings.Underscore,
            DraggableRevitSettings.HangerSize,
            DraggableRevitSettings.Underscore,
            DraggableRevitSettings.RodSize,
            DraggableRevitSettings.Underscore,
            DraggableRevitSettings.RodLength
        };
        /// <summary>
        /// Initialized from the builder above, so each instance holds its own copy of the
        /// single-rod layout.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] public override ObservableCollection<DraggableRevitSetting> SingleRodHangerSettings { get; set; } = DefaultSingleRodHangerSettings;

        /// <summary>
        /// Like the single-rod layout, but with RodOverallSpan in place of HangerSize. A literal
        /// "#R" text token sits directly before RodQuantity with no Underscore between them.
        /// </summary>
        public static ObservableCollection<DraggableRevitSetting> DefaultMultipleRodHangerSettings => new ObservableCollection<DraggableRevitSetting>
        {
            DraggableRevitSettings.Level,
            DraggableRevitSettings.Underscore,
            DraggableRevitSettings.Abbreviation,
            DraggableRevitSettings.Underscore,
            DraggableRevitSettings.SystemServicesAbbreviation,
            DraggableRevitSettings.Underscore,
            DraggableRevitSettings.RodOverallSpan,
            DraggableRevitSettings.Underscore,
            DraggableRevitSettings.GetTextSetting("#R"),
            DraggableRevitSettings.RodQuantity,
            DraggableRevitSettings.Underscore,
            DraggableRevitSettings.RodSize,
            DraggableRevitSettings.Underscore,
            DraggableRevitSettings.RodLength
        };
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] public override ObservableCollection<DraggableRevitSetting> MultipleRodHangerSettings { get; set; } = DefaultMultipleRodHangerSettings;

        /// <summary>
        /// Toughwire layouts use device, wire and attachment tokens in place of system, rod and
        /// size tokens.
        /// </summary>
        public static ObservableCollection<DraggableRevitSetting> DefaultToughwireHangerSettings => new ObservableCollection<DraggableRevitSetting>
        {
            DraggableRevitSettings.Level,
            DraggableRevitSettings.Underscore,
            DraggableRevitSettings.Abbreviation,
            DraggableRevitSettings.Underscore,
            DraggableRevitSettings.ToughwireDeviceAbbreviation,
            DraggableRevitSettings.Underscore,
            DraggableRevitSettings.WireSize,
            DraggableRevitSettings.Underscore,
            DraggableRevitSettings.WireLength,
            DraggableRevitSettings.Underscore,
            DraggableRevitSettings.UpperAttachmentAbbreviation,
            DraggableRevitSettings.Underscore,
            DraggableRevitSettings.ToughwireAttachmentAbbreviation
        };
        public override ObservableCollection<DraggableRevitSetting> ToughwireHangerSettings { get; set; } = DefaultToughwireHangerSettings;

        /// <summary>
        /// Same tokens as the toughwire layout, with RodOverallSpan and an extra Underscore
        /// inserted after Abbreviation.
        /// </summary>
        public static ObservableCollection<DraggableRevitSetting> DefaultToughwireTrapezeHangerSettings => new ObservableCollection<DraggableRevitSetting>
        {
            DraggableRevitSettings.Level,
            DraggableRevitSettings.Underscore,
            DraggableRevitSettings.Abbreviation,
            DraggableRevitSettings.Underscore,
            DraggableRevitSettings.RodOverallSpan,
            DraggableRevitSettings.Underscore,
            DraggableRevitSettings.ToughwireDeviceAbbreviation,
            DraggableRevitSettings.Underscore,
            DraggableRevitSettings.WireSize,
            DraggableRevitSettings.Underscore,
            DraggableRevitSettings.WireLength,
            DraggableRevitSettings.Underscore,
            DraggableRevitSettings.UpperAttachmentAbbreviation,
            DraggableRevitSettings.Underscore,
            DraggableRevitSettings.ToughwireAttachmentAbbreviation
        };
        public override ObservableCollection<DraggableRevitSetting> ToughwireTrapezeHangerSettings { get; set; } = DefaultToughwireTrapezeHangerSettings;

        /// <summary>
        /// The strap layout uses SystemAbbreviation rather than SystemServicesAbbreviation and ends
        /// with TotalStrapLength.
        /// </summary>
        public static ObservableCollection<DraggableRevitSetting> DefaultStrapHangerSettings => new ObservableCollection<DraggableRevitSetting>
        {
            DraggableRevitSettings.Level,
            DraggableRevitSettings.Underscore,
            DraggableRevitSettings.Abbreviation,
            DraggableRevitSettings.Underscore,
            DraggableRevitSettings.SystemAbbreviation,
            DraggableRevitSettings.Underscore,
            DraggableRevitSettings.HangerSize,
            DraggableRevitSettings.Underscore,
            DraggableRevitSettings.TotalStrapLength
        };
        public override ObservableCollection<DraggableRevitSetting> StrapHangerSettings { get; set; } = DefaultStrapHangerSettings;

        /// <summary>
        /// Builds the catalogue of available tokens by reading every public property of
        /// DraggableRevitSettings through reflection, with a null target, which only works for
        /// static properties. A property whose value is not a DraggableRevitSetting adds a null
        /// entry through the as cast. Reflection does not guarantee property order, so the
        /// catalogue order need not follow declaration order.
        /// </summary>
        static DefaultHangerRevitNamingSettings()
        {
            RevitSettings = new ObservableCollection<DraggableRevitSetting>(typeof(DraggableRevitSettings).GetProperties().Select(prop => prop.GetValue(null) as DraggableRevitSetting));
        }

        public static ObservableCollection<DraggableRevitSetting> RevitSettings { get; private set; }

        /// <summary>
        /// Default mapping from level names to the short codes used in hanger names.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public override List<LevelsAbbreviation> Levels { get; set; } = new List<LevelsAbbreviation>
        {
            new LevelsAbbreviation("Level 01", "L01"),
            new LevelsAbbreviation("Level 02", "L02"),
            new LevelsAbbreviation("Level 03", "L03"),
            new LevelsAbbreviation("Level 04", "L04"),
            new LevelsAbbreviation("Level 05", "L05"),
            new LevelsAbbreviation("Level 06", "L06")
        };
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] public override AutoNamingConfiguration GroupSimilarByDimensions { get; set; } = new AutoNamingConfiguration("Enabled: Groups hangers with similar dimensions when using \"Number Increment\" in the naming string. Ensures organized and consistent naming.\nDisabled: Applies \"Number Increment\" independently, without grouping by dimensions.", false);
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] public override List<ConfigurationItem<string>> TierAbbreviations { get; set; } = new List<ConfigurationItem<string>>
        {
            new ConfigurationItem<string>("T1", "Tier 1 abbreviation"),
            new ConfigurationItem<string>("T2", "Tier 2 abbreviation"),
            new ConfigurationItem<string>("T3", "Tier 3 abbreviation"),
            new ConfigurationItem<string>("T4", "Tier 4 abbreviation"),
            new ConfigurationItem<string>("T5", "Tier 5 abbreviation")
        };
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] public override ConfigurationItem<string> ClevisAbbreviation { get; set; } = new ConfigurationItem<string>("CL", "Clevis abbreviation");
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] public override ConfigurationItem<string> ClevisShieldAbbreviation { get; set; } = new ConfigurationItem<string>("CLS", "Clevis shield abbreviation");
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] public override ConfigurationItem<string> ClevisInsulatedSaddleAbbreviation { get; set; } = new ConfigurationItem<string>("CIS", "Clevis insulated saddle abbreviation");
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] public override ConfigurationItem<string> JHookAbbreviation { get; set; } = new ConfigurationItem<string>("JH", "J-Hanger abbreviation");
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] public override ConfigurationItem<string> BandAbbreviation { get; set; } = new ConfigurationItem<string>("BH", "Band abbreviation");
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] public override ConfigurationItem<string> AdjustableSwivelAbbreviation { get; set; } = new ConfigurationItem<string>("ASRH", "Adjustable Swivel Ring abbreviation");
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] public override ConfigurationItem<string> A270ConduitClampAbbreviation { get; set; } = new ConfigurationItem<string>("PCCH", "A270 Conduit Clamp abbreviation");
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] public override ConfigurationItem<string> FullStrapAbbreviation { get; set; } = new ConfigurationItem<string>("FS", "Full Strap abbreviation");
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] public override ConfigurationItem<string> HalfStrapAbbreviation { get; set; } = new ConfigurationItem<string>("HS", "Half Strap abbreviation");
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] public override ConfigurationItem<string> PipeRollerAbbreviation { get; set; } = new ConfigurationItem<string>("PRH", "Pipe Roller abbreviation");
        /// <summary>
        /// Keyed by enum value. A collection initializer calls Add, so a repeated key would throw
        /// while an instance is being constructed.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] public override Dictionary<RodTopHardware, Abbreviation> Abbreviations { get; set; } = new Dictionary<RodTopHardware, Abbreviation>
        {
            { RodTopHardware.Anchor, new Abbreviation("BrateRio Bang-It+", "BNG") },
            { RodTopHardware.Clamp, new Abbreviation("Beam Clamp", "BC") },
            { RodTopHardware.Weld, new Abbreviation("Beam Weld Connection", "BWC") },
            { RodTopHardware.Heavy, new Abbreviation("Heavy Beam Clamp", "HBC") },
            { RodTopHardware.MiniUndercut, new Abbreviation("BrateRio Mini-UnderCut+", "MU") },
            { RodTopHardware.PowerStud, new Abbreviation("BrateRio PowerStud SD2", "PSD") },
            { RodTopHardware.DeckInsert, new Abbreviation("BrateRio Deck-Insert DDI+","DDI") },
            { RodTopHardware.HangermateInternal, new Abbreviation("BrateRio Hangermate Internal","HI") },
            { RodTopHardware.PanKnocker, new Abbreviation("BrateRio Pan Knocker-It+","PKI") },
            { RodTopHardware.WoodKnocker, new Abbreviation("BrateRio WoodKnocker+","WK") },
            { RodTopHardware.MiniDropin, new Abbreviation("BrateRio Mini Dropin","MD") },
            { RodTopHardware.HangermateExternal, new Abbreviation("BrateRio Hangermate External","HE") }
        };
        /// <summary>
        /// Keys are GetDescription strings rather than enum values, so lookups must use the same
        /// description text. Two descriptions that match would make construction throw on the
        /// duplicate key.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] public override Dictionary<string, Abbreviation> ToughwireDeviceAbbreviations { get; set; } = new Dictionary<string, Abbreviation>
        {
            { CableStrapHangerTypes.DEFAULT.GetDescription(), new Abbreviation("ToughLock", "TL") },
            { CableMultiTierHangerTypes.DEFAULT.GetDescription(), new Abbreviation("StrutLock", "STL") },
            { CableSquareLockHangerTypes.DEFAULT.GetDescription(), new Abbreviation("SquareLock", "SQL") },
            { CableSquareLockHangerTypes.PAD.GetDescription(), new Abbreviation("SquareLock Pad", "SQLP") },
        };
        /// <summary>
        /// Keys from WireSecondaryAnchorTypes and from RodTopHardware descriptions share this one
        /// string-keyed table.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] public override Dictionary<string, Abbreviation> ToughwireAttachmentAbbreviations { get; set; } = new Dictionary<string, Abbreviation>
        {
            { WireSecondaryAnchorTypes.THREADED_STUD_ASSEMBLY.GetDescription(), new Abbreviation("ThreadedStud", "TS") },
            { WireSecondaryAnchorTypes.D_CLIP_WIRE_COMPONENT.GetDescription(), new Abbreviation("DClip", "DC") },
            { WireSecondaryAnchorTypes.TIE_WIRE_ASSEMBLY.GetDescription(), new Abbreviation("TieWire", "TW") },
            { RodTopHardware.PowderPin.GetDescription(), new Abbreviation("PowderPin 90", "PP") },
            { RodTopHardware.StickE.GetDescription(), new Abbreviation("Stick-E 90 Clip", "SE") },
        };

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] public override ConfigurationItem<string> RoundStrapAbbreviation { get; set; } = new ConfigurationItem<string>("RS", "Round Strap abbreviation");
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] public override ConfigurationItem<string> CableClevisAbbreviation { get; set; } = new ConfigurationItem<string>("CCL", "Cable Clevis abbreviation");
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] public override ConfigurationItem<string> BrateRioBangItAbbreviation { get; set; } = new ConfigurationItem<string>("A", "BrateRio Bang It+ upper attachment abbreviation");
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] public override ConfigurationItem<string> BeamClampAbbreviation { get; set; } = new ConfigurationItem<string>("B", "Beam Clamp upper attachment abbreviation");
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] public override ConfigurationItem<string> BeamWeldConnectionAbbreviation { get; set; } = new ConfigurationItem<string>("C", "Beam Weld upper attachment abbreviation");
        /// <summary>
        /// Starting value for the number increment token is 10000.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] public override ConfigurationItem<int> NumberIncrementStarting { get; set; } = new ConfigurationItem<int>(10000, "Number increment abbreviation");
    }

    /// <summary>
    /// Naming token kept in the layout lists. The base GetValue returns the fixed SettingsExample
    /// text whatever shape is passed. Overrides can compute text from the shape, the hanger
    /// settings and the naming configuration.
    /// </summary>
    public class DraggableRevitSetting : DraggableSetting
    {
        /// <summary>
        /// A public parameterless constructor lets Json.NET create tokens when reading stored
        /// settings.
        /// </summary>
        public DraggableRevitSetting()
        {
        }

        /// <summary>
        /// The two-argument form uses name as the original name too.
        /// </summary>
        public DraggableRevitSetting(string name, string example)
            : this(name, name, example) { }
        /// <summary>
        /// Three-argument calls bind here rather than to the five-parameter overload, because C#
        /// prefers the candidate with no omitted optional parameters. This one then forwards
        /// explicit nulls.
        /// </summary>
        public DraggableRevitSetting(string name, string originalName, string example)
            : this(name, originalName, example, null, null) { }
        public DraggableRevitSetting(string name, string originalName, string example, string multipleExample = null, string visualName = null) 
            : base(name, originalName, example, multipleExample, visualName) { }

        public DraggableRevitSetting(DraggableSetting example) : base(example) { }

        public virtual string GetValue(DirectShape shape, HangerSettings settings, HangerNamingRevitConfiguration namingSettings)
        {
            return SettingsExample;
        }

        /// <summary>
        /// Only the first id in settings.MepIds is looked up. The method returns false when
        /// settings is null, the id list is null or empty, or the first id yields no element; later
        /// ids are never tried.
        /// </summary>
        protected bool TryGetFirstMEP(Document document, HangerSettings settings, out Element element)
        {
            element = null;

            if (settings == null || settings.MepIds.IsNullOrEmpty())
                return false;

            // Select is lazy, so Any and FirstOrDefault each call GetElement on the first id.
            IEnumerable<Element> mepElements = settings.MepIds.Select(mepId => document.GetElement(mepId));

            if (!mepElements.Any())
            {
                return false;
            }
            element = mepElements.FirstOrDefault();
            // When the first id yields no element, element is left null and false is returned.
            return element != null;
        }
    }
}
