/*
 * Supplies the default token sequences for naming each hanger kind, together with a default list
 * of level abbreviations. Each static default builds a new collection from fresh
 * `DraggableSettings` tokens and "_" text separators. The overridden instance properties start
 * from those defaults, so every configuration object owns separate collections that callers can
 * edit or replace.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using DirectShapeManagement.Models.NamingConfigurations;

namespace DirectShapeManagement.Models.SettingsConfiguration
{
    /// <summary>
    /// Closes the generic base over `DraggableSetting` itself, so these collections hold plain
    /// tokens.
    /// </summary>
    public class DefaultHangerNamingConfigurations : HangerNamingConfiguration<DraggableSetting>
    {
        /// <summary>
        /// Hanger size and abbreviation sit next to each other with no separator. Joining the token
        /// examples gives CHWR_10CL_3/4"_13".
        /// </summary>
        public static ObservableCollection<DraggableSetting> DefaultSingleRodHangerSettings => new ObservableCollection<DraggableSetting>
                                                         {
                                                             DraggableSettings.SystemServicesAbbreviation,
                                                             DraggableSettings.GetTextSetting("_"),
                                                             DraggableSettings.HangerSize,
                                                             DraggableSettings.Abbreviation,
                                                             DraggableSettings.GetTextSetting("_"),
                                                             DraggableSettings.RodSize,
                                                             DraggableSettings.GetTextSetting("_"),
                                                             DraggableSettings.RodLength,
                                                         };

        /// <summary>
        /// Same as the single-rod sequence except that it ends with `NumberIncrement` instead of
        /// `RodLength`. For this sequence `UserDefinedNameBuilder.EndsWithNumberIncrement` returns
        /// true. Joining the examples gives CHWR_10CL_3/4"_1001.
        /// </summary>
        public static ObservableCollection<DraggableSetting> DefaultMultipleRodHangerSettings => new ObservableCollection<DraggableSetting>
                                                           {
                                                               DraggableSettings.SystemServicesAbbreviation,
                                                               DraggableSettings.GetTextSetting("_"),
                                                               DraggableSettings.HangerSize,
                                                               DraggableSettings.Abbreviation,
                                                               DraggableSettings.GetTextSetting("_"),
                                                               DraggableSettings.RodSize,
                                                               DraggableSettings.GetTextSetting("_"),
                                                               DraggableSettings.NumberIncrement,
                                                           };

        /// <summary>
        /// Starts with the level rather than the system. Joining the examples gives L01_CL_CHWR_2'.
        /// </summary>
        public static ObservableCollection<DraggableSetting> DefaultToughwireHangerSettings => new ObservableCollection<DraggableSetting>
                                                        {
                                                            DraggableSettings.Level,
                                                            DraggableSettings.GetTextSetting("_"),
                                                            DraggableSettings.Abbreviation,
                                                            DraggableSettings.GetTextSetting("_"),
                                                            DraggableSettings.SystemServicesAbbreviation,
                                                            DraggableSettings.GetTextSetting("_"),
                                                            DraggableSettings.RodOverallSpan,
                                                        };

        /// <summary>
        /// Holds the same tokens in the same order as the Toughwire default, but as a separate
        /// collection.
        /// </summary>
        public static ObservableCollection<DraggableSetting> DefaultToughwireTrapezeHangerSettings => new ObservableCollection<DraggableSetting>
                                                        {
                                                            DraggableSettings.Level,
                                                            DraggableSettings.GetTextSetting("_"),
                                                            DraggableSettings.Abbreviation,
                                                            DraggableSettings.GetTextSetting("_"),
                                                            DraggableSettings.SystemServicesAbbreviation,
                                                            DraggableSettings.GetTextSetting("_"),
                                                            DraggableSettings.RodOverallSpan,
                                                        };

        /// <summary>
        /// The only default with both hanger size and total strap length. Joining the examples
        /// gives L01_CL_CHWR_10_12".
        /// </summary>
        public static ObservableCollection<DraggableSetting> DefaultStrapHangerSettings => new ObservableCollection<DraggableSetting>
                                                        {
                                                            DraggableSettings.Level,
                                                            DraggableSettings.GetTextSetting("_"),
                                                            DraggableSettings.Abbreviation,
                                                            DraggableSettings.GetTextSetting("_"),
                                                            DraggableSettings.SystemServicesAbbreviation,
                                                            DraggableSettings.GetTextSetting("_"),
                                                            DraggableSettings.HangerSize,
                                                            DraggableSettings.GetTextSetting("_"),
                                                            DraggableSettings.TotalStrapLength,
                                                        };

        /// <summary>
        /// Each default above is a new collection on every read, so the property starts out as a
        /// copy of its own. Adding or removing tokens through one instance leaves the defaults and
        /// every other instance as they were.
        /// </summary>
        public override ObservableCollection<DraggableSetting> SingleRodHangerSettings { get; set; } =
            DefaultSingleRodHangerSettings;

        /// <summary>
        /// The initializer runs once per instance, so the multiple-rod sequence is never shared
        /// between configurations.
        /// </summary>
        public override ObservableCollection<DraggableSetting> MultipleRodHangerSettings { get; set; } =
            DefaultMultipleRodHangerSettings;

        /// <summary>
        /// Starts as its own copy of the Toughwire default.
        /// </summary>
        public override ObservableCollection<DraggableSetting> ToughwireHangerSettings { get; set; } =
            DefaultToughwireHangerSettings;

        /// <summary>
        /// Separate from `ToughwireHangerSettings` even though both start with equal tokens, so
        /// editing one leaves the other unchanged.
        /// </summary>
        public override ObservableCollection<DraggableSetting> ToughwireTrapezeHangerSettings { get; set; } =
            DefaultToughwireTrapezeHangerSettings;

        /// <summary>
        /// Starts as its own copy of the strap default.
        /// </summary>
        public override ObservableCollection<DraggableSetting> StrapHangerSettings { get; set; } =
            DefaultStrapHangerSettings;

        /// <summary>
        /// A new list is built per instance. It pairs "Level 01" to "Level 06" with "L01" to "L06";
        /// "L01" is also the example of the `Level` token.
        /// </summary>
        public override List<LevelsAbbreviation> Levels { get; set; } = new List<LevelsAbbreviation>
                                          {
                                              new LevelsAbbreviation("Level 01", "L01"),
                                              new LevelsAbbreviation("Level 02", "L02"),
                                              new LevelsAbbreviation("Level 03", "L03"),
                                              new LevelsAbbreviation("Level 04", "L04"),
                                              new LevelsAbbreviation("Level 05", "L05"),
                                              new LevelsAbbreviation("Level 06", "L06"),
                                          };
    }
}
