/*
 * Abstract base for one dimension rule, shown in the settings UI and saved with the settings. Each
 * subclass supplies its kind through BradeLiaDimension, its style through
 * BradeliaDimensionStyleType, and a Clone. Values are stored through the view-model Get/Set
 * helpers: DimensionType, DimensionTypeExistsInModel and IsSelected use the validating setter,
 * while the status and display fields only notify. Members marked XmlIgnore and JsonIgnore are
 * display state and are left out of the saved settings.
 */
using Newtonsoft.Json;
using Dimensions.Common.Constants;
using Dimensions.Common.Interfaces;
using Dimensions.Common.Enumerations;
using System.Xml.Serialization;
using BradeLia.UI.Extensions;
using BradeLia.Net.Extensions.Primitives;
using System;
using System.Windows.Media;
using BradeLia.ViewModels;

namespace Dimensions
{
    [XmlType("IDimensionRule")]
    public abstract class IDimensionRule_4_4_2_2 : IViewModel, IBIMProSettingsRuleBase, IDimensionOptions
    {
        /// <summary>
        /// Each new instance gets a fresh Guid; when loading from XML, the serializer then
        /// overwrites it with the saved value.
        /// </summary>
        public Guid ID { get; set; } = Guid.NewGuid();

        public abstract IBIMProSettingsRuleBase Clone();

        #region -- Properties Parameters

        [JsonIgnore]
        [XmlIgnore]
        internal abstract BradeliaDimensionStyleType BradeliaDimensionStyleType { get; }

        /// <summary>
        /// Abstract with no setter; the data model matches rules to map keys and orders them by
        /// this value.
        /// </summary>
        public abstract BradeLiaDimensions BradeLiaDimension { get; }

        public string DimensionType { get => Get<string>(); set => SetNotifyValidate(value); }

        #region -- Ignored
        [JsonIgnore]
        [XmlIgnore]
        public int ImageBorderThickness  => PreviewImagePath != null ? 1 : 0;

        [JsonIgnore]
        [XmlIgnore]
        public virtual ImageSource PreviewImagePath { get => null; }

        [JsonIgnore]
        [XmlIgnore]
        public bool IsValidRule { get => Get<bool>(); set => SetNotify(value); }

        [JsonIgnore]
        [XmlIgnore]
        public string Status { get => Get<string>(); set => SetNotify(value); }

        [JsonIgnore]
        [XmlIgnore]
        public double WarningBoxHeight { get => Get<double>(); set => SetNotify(value); }

        [JsonIgnore]
        [XmlIgnore]
        public Brush StatusColor { get => Get<Brush>(); set => SetNotify(value); }

        [JsonIgnore]
        [XmlIgnore]
        public bool DimensionTypeExistsInModel { get => Get<bool>(); set => SetNotifyValidate(value); }

        /// <summary>
        /// Not ignored, so the selection is saved; the data model's SelectedRules filters on it.
        /// </summary>
        public bool IsSelected { get => Get<bool>(); set => SetNotifyValidate(value); }

        /// <summary>
        /// Read-only and taken from the enum description, so it always follows the rule's kind.
        /// </summary>
        public string RuleName => BradeLiaDimension.GetDescription();
        
        /// <summary>
        /// Subclasses override this to hide the below-text option; the base shows it.
        /// </summary>
        public virtual bool HideBelowTextOption => false;

        #endregion -- Ignored

        #endregion -- Properties Parameters

        #region -- Implicit Interface Implementations

        /// <summary>
        /// The interface setter does nothing, because the name always comes from the
        /// BradeLiaDimension description.
        /// </summary>
        string IBIMProSettingsRuleBase.RuleName { get => RuleName; set { } }
        #endregion -- Implicit Interface Implementations
    }
}
