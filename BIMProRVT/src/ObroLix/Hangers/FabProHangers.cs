/*
 * Holds hanger attachment rules as view-model objects whose properties are read through Get and
 * written through SetNotify, and groups them in AttachmentSettings for XML storage. The two Enable
 * properties are derived from pairs of stored flags, so each setter that feeds them also names
 * them when it notifies. Rules are copied through CloneFields, and the settings hold a version and
 * a get-only rule collection.
 */
using System.Xml.Serialization;
using ObroLix.Hangers.UI;
using BradeLia.Logging;
using BradeLia.Maths.Units;
using BradeLia.ViewModels;
using System.Collections.Generic;
using BradeLia.UI.Extensions;
using BradeLia.XMLSettings;

namespace ObroLix.Hangers
{
    public class AttachmentRule : IViewModel, IHangerAttachmentRule, IBIMProSettingsRule
    {
        #region Constructors

        public AttachmentRule() { }

        public AttachmentRule(string ruleName)
        {
            RuleName = ruleName;
        }

        #endregion  

        /// <summary>
        /// Marked XmlIgnore, so this value is not stored with the settings, and a loaded rule does
        /// not carry a saved value for it.
        /// </summary>
        [XmlIgnore]
        public bool AddAttachment
        {
            get => Get(() => AddAttachment, true);
            // Both Enable properties read this flag, so their names are passed for notification
            // along with this one.
            set => SetNotify(value, new List<string> { nameof(EnableAreaOfInfluence), nameof(EnableRodLengthRound) });
        }

        [XmlIgnore]
        public bool HideAddAttachmentOption => true;

        public bool ShowAreaOfInfluence
        {
            get => Get(() => ShowAreaOfInfluence);
            set => SetNotify(value, nameof(EnableAreaOfInfluence));
        }

        public string AttachmentDescription { get => Get(() => AttachmentDescription); set => SetNotify(value); }

        public Length AreaOfInfluenceDiameter { get => Get(() => AreaOfInfluenceDiameter, new Length(6, LengthUnits.FractionalInches)); set => SetNotify(value); }

        public bool RoundRodLength { get => Get(() => RoundRodLength); set => SetNotify(value, nameof(EnableRodLengthRound)); }
        public Length RodLengthRounding { get => Get(() => RodLengthRounding, new Length(2, LengthUnits.FractionalInches)); set => SetNotify(value); }

        /// <summary>
        /// MinValue is lowered to negative infinity, so this length has no lower bound and can be
        /// negative.
        /// </summary>
        public Length RodExtensionLength { get => Get(() => RodExtensionLength, new Length(4, LengthUnits.FractionalInches) { MinValue = double.NegativeInfinity}); set => SetNotify(value); }
        public string RuleName { get => Get(() => RuleName); set => SetNotify(value); }

        public bool IsSelected { get => Get(() => IsSelected); set => SetNotify(value); }

        public System.Windows.Controls.UserControl GetCollapsedCard()
        {
            return new HangerAttachmentRules_ExpandedCard();
        }

        public IBIMProSettingsRuleBase Clone()
        {
            return this.CloneFields<AttachmentRule>();
        }

        #region Header Actions
        // Properties for HangerAttachmentRules_ExpandedCard.xaml
        public bool EnableRodLengthRound => AddAttachment && RoundRodLength;
        /// <summary>
        /// Both derived flags need AddAttachment, so for example AddAttachment true with
        /// ShowAreaOfInfluence false gives false here.
        /// </summary>
        public bool EnableAreaOfInfluence => AddAttachment && ShowAreaOfInfluence;
        #endregion
    }

    /// <summary>
    /// Use like Settings, but /with all sorts of other stuff/.
    /// </summary>
    public class AttachmentSettings : ISettingsXML
    {
        public BRADELIA_Version SettingsVersion { get; set; }
        /// <summary>
        /// Get-only, so XmlSerializer fills this collection by adding items to the existing
        /// instance rather than replacing it.
        /// </summary>
        public ObservableCollectionWithBase<AttachmentRule, IBIMProSettingsRuleBase> Rules { get; } = new ObservableCollectionWithBase<AttachmentRule, IBIMProSettingsRuleBase>();
    }
}
