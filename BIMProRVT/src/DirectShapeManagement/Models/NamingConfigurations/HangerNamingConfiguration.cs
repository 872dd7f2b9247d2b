/*
 * Holds the hanger naming setup that Newtonsoft.Json reads and writes. It keeps five lists of T
 * settings, one per hanger kind, plus level and tier abbreviations. Single abbreviation items
 * cover clamps, straps, devices and connectors, and three dictionaries hold further abbreviations.
 * Every property is virtual and is skipped when null, so a saved file carries only the parts that
 * were set. CopyFrom loads another configuration into this instance, including the naming flags
 * and starting number from the base class. IsEmpty decides whether there is enough hanger and
 * level data to use.
 */
using DirectShapeManagement.Models.SettingsConfiguration;
using DirectShapeModel.Enums;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace DirectShapeManagement.Models.NamingConfigurations
{
    /// <summary>
    /// T must be a DraggableSetting, and all five hanger setting lists hold that same setting kind.
    /// </summary>
    public class HangerNamingConfiguration<T> : NamingConfiguration<T> where T : DraggableSetting
    {
        /// <summary>
        /// With NullValueHandling.Ignore, here and on each property below, Json.NET leaves the
        /// property out when writing a null value. A null token in the input leaves the current
        /// value unchanged.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual AutoNamingConfiguration AutoNamingPlacement { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual AutoNamingConfiguration GroupSimilarByDimensions { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual ObservableCollection<T> SingleRodHangerSettings { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual ObservableCollection<T> MultipleRodHangerSettings { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual ObservableCollection<T> ToughwireHangerSettings { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual ObservableCollection<T> ToughwireTrapezeHangerSettings { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual ObservableCollection<T> StrapHangerSettings { get; set; }

        /// <summary>
        /// IsEmpty reports empty whenever this list is null or has no items, no matter what the
        /// hanger setting lists contain.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual List<LevelsAbbreviation> Levels { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual List<ConfigurationItem<string>> TierAbbreviations { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual ConfigurationItem<string> ClevisAbbreviation { get; set; }


        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual ConfigurationItem<string> ClevisShieldAbbreviation { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual ConfigurationItem<string> ClevisInsulatedSaddleAbbreviation { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual ConfigurationItem<string> JHookAbbreviation { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual ConfigurationItem<string> BandAbbreviation { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual ConfigurationItem<string> AdjustableSwivelAbbreviation { get; set; }

        #region Stands

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual ConfigurationItem<string> A270ConduitClampAbbreviation { get; set; }

        #endregion

        #region Toughwire

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual ConfigurationItem<string> FullStrapAbbreviation { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual ConfigurationItem<string> HalfStrapAbbreviation { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual ConfigurationItem<string> PipeRollerAbbreviation { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual ConfigurationItem<string> RoundStrapAbbreviation { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual ConfigurationItem<string> CableClevisAbbreviation { get; set; }

        #region Devices

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual ConfigurationItem<string> BrateRioBangItAbbreviation { get; set; }

        #endregion

        #region Connectors
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual ConfigurationItem<string> BeamClampAbbreviation { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual ConfigurationItem<string> BeamWeldConnectionAbbreviation { get; set; }
        #endregion

        #endregion
        #region Dictionaries
        /// <summary>
        /// Keyed by the RodTopHardware enum, while the two toughwire dictionaries below are keyed
        /// by plain strings.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual Dictionary<RodTopHardware, Abbreviation> Abbreviations { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual Dictionary<string, Abbreviation> ToughwireAttachmentAbbreviations { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual Dictionary<string, Abbreviation> ToughwireDeviceAbbreviations { get; set; }
        #endregion
        /// <summary>
        /// Each assignment copies a reference, so the lists, collections and dictionaries become
        /// shared with settings rather than duplicated. A later change to a list made through
        /// either object is seen by both. A null settings argument throws on its first access.
        /// </summary>
        public void CopyFrom(HangerNamingConfiguration<T> settings)
        {
            // UseDefaultNaming, UseCustomNaming and, further down, NumberIncrementStarting are set
            // here but not declared in this class. Because they are copied, the naming mode and
            // starting number move along with the abbreviations.
            UseDefaultNaming = settings.UseDefaultNaming;
            UseCustomNaming = settings.UseCustomNaming;
            AutoNamingPlacement = settings.AutoNamingPlacement;
            GroupSimilarByDimensions = settings.GroupSimilarByDimensions;
            SingleRodHangerSettings = settings.SingleRodHangerSettings;
            MultipleRodHangerSettings = settings.MultipleRodHangerSettings;
            TierAbbreviations = settings.TierAbbreviations;
            ToughwireHangerSettings = settings.ToughwireHangerSettings;
            ToughwireTrapezeHangerSettings = settings.ToughwireTrapezeHangerSettings;
            StrapHangerSettings = settings.StrapHangerSettings;
            Levels = settings.Levels;
            JHookAbbreviation = settings.JHookAbbreviation;
            ClevisAbbreviation = settings.ClevisAbbreviation;
            ClevisShieldAbbreviation = settings.ClevisShieldAbbreviation;
            ClevisInsulatedSaddleAbbreviation = settings.ClevisInsulatedSaddleAbbreviation;
            BandAbbreviation = settings.BandAbbreviation;
            AdjustableSwivelAbbreviation = settings.AdjustableSwivelAbbreviation;
            A270ConduitClampAbbreviation = settings.A270ConduitClampAbbreviation;
            FullStrapAbbreviation = settings.FullStrapAbbreviation;
            HalfStrapAbbreviation = settings.HalfStrapAbbreviation;
            PipeRollerAbbreviation = settings.PipeRollerAbbreviation;
            RoundStrapAbbreviation = settings.RoundStrapAbbreviation;
            CableClevisAbbreviation = settings.CableClevisAbbreviation;
            NumberIncrementStarting = settings.NumberIncrementStarting;
            BrateRioBangItAbbreviation = settings.BrateRioBangItAbbreviation;
            BeamClampAbbreviation = settings.BeamClampAbbreviation;
            BeamWeldConnectionAbbreviation = settings.BeamWeldConnectionAbbreviation;
            Abbreviations = settings.Abbreviations;
            ToughwireAttachmentAbbreviations = settings.ToughwireAttachmentAbbreviations;
            ToughwireDeviceAbbreviations = settings.ToughwireDeviceAbbreviations;
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so the result is true when all five hanger lists are
        /// null or empty, or when Levels alone is null or empty. Two single rod settings with an
        /// empty Levels list give true, and one level with five null lists also gives true. The
        /// result is false only when at least one hanger list has an item and at least one level
        /// exists.
        /// </summary>
        public override bool IsEmpty()
        {
            // A ?.Count > 0 test is false for a null collection, so after the negation a null list
            // counts the same as an empty one.
            if ((!(SingleRodHangerSettings?.Count > 0))
                && (!(ToughwireHangerSettings?.Count > 0))
                && (!(ToughwireTrapezeHangerSettings?.Count > 0))
                && (!(StrapHangerSettings?.Count > 0))
                && (!(MultipleRodHangerSettings?.Count > 0))
                || (Levels == null || Levels.Count == 0))
            {
                return true;
            }

            return false;
        }
    }
}
