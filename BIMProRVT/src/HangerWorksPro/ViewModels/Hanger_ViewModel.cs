/*
 * Wraps hanger and hanger rule settings for binding. Hanger_ViewModel exposes a hanger's name,
 * type and base64 image, decoding the image on every read. HangerRule_ViewModel builds new child
 * view models over parts of one rule settings object on each read. It also listens to its hanger
 * selection so bearer and direct-shape changes refresh the naming tab flag and the rack hanger.
 * HangerRuleSingle_ViewModel covers the same rule settings without that relaying, spacing, offsets
 * or the multi-tier flag.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using HangerWorksPro.FormData;
using HangerWorksPro.Settings;
using Math = System.Math;
using BradeLia.UI.Extensions;
using BradeLia.ViewModels;

namespace HangerWorksPro.ViewModels
{
    public class Hanger_ViewModel : IViewModel, ViewModel<Hanger_Settings>
    {
        internal Hanger_Settings Settings { get; set; }

        public Hanger_ViewModel(Hanger_Settings hanger_Settings)
        {
            // A null argument becomes a default settings object that is not stored back into any
            // parent settings.
            hanger_Settings = hanger_Settings ?? new Hanger_Settings();

            Settings = hanger_Settings;
        }

        public string Name
        {
            get => Settings.Name;
            set => NotifyPropertyChanged(() => Settings.Name = value);
        }
        public string ImageBase64
        {
            get => Settings.ImageBase64;
            set
            {
                // Image and ImageMaxHeight are computed from the base64 text, so they are raised
                // here to make bindings re-read them.
                NotifyPropertyChanged(() => Settings.ImageBase64 = value);
                NotifyPropertyChanged(nameof(Image));
                NotifyPropertyChanged(nameof(ImageMaxHeight));
            }
        }

        public HangerType HangerType
        {
            get => Settings.HangerType;
            set => this.NotifyPropertyChanged(() => Settings.HangerType = value);
        }

        public ImageSource Image
        {
            get
            {
                // Empty or whitespace text means no image; otherwise the text is decoded to bytes
                // and then to a bitmap on each read, with no caching.
                if (string.IsNullOrWhiteSpace(Settings?.ImageBase64))
                {
                    return null;
                }

                var imageBytes = Settings?.ImageBase64.AsBytes();
                if (imageBytes == null)
                {
                    return null;
                }

                return imageBytes.AsBitmapImage();
            }
        }

        public int ImageMaxHeight
        {
            // Caps the displayed height at 64: an image 120 high gives 64, one 40.7 high gives 40
            // after truncation, and no image gives 0; reading Image decodes the image again.
            get { var image = Image; return image == null ? 0 : Math.Min((int)image.Height, 64); }
        }

        public Hanger_Settings Model => Settings;

        /// <summary>
        /// Builds a wrapper for the given model and ignores this instance's own settings.
        /// </summary>
        public ViewModel<Hanger_Settings> GetViewModel(Hanger_Settings model)
        {
            return new Hanger_ViewModel(model);
        }

        public override bool Equals(object obj)
        {
            // Compares name, image text and hanger type rather than the wrapped settings
            // reference.
            return obj is Hanger_ViewModel model &&
                   Name == model.Name &&
                   ImageBase64 == model.ImageBase64 &&
                   EqualityComparer<HangerType>.Default.Equals(HangerType, model.HangerType);
        }

        /// <summary>
        /// Hashes the same three fields Equals compares so equal wrappers hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = -827920651;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Name);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(ImageBase64);
            hashCode = hashCode * -1521134295 + EqualityComparer<HangerType>.Default.GetHashCode(HangerType);
            return hashCode;
        }
    }

    public class HangerRule_ViewModel : IViewModel
    {
        public const string MaterialPropertyKeyword = "Material";
        public const string ServicePropertyKeyword = "Service";

        internal HangerRule_Settings Settings { get; }

        public HangerRuleFormData FormData { get; }

        /// <summary>
        /// Read through a new selection wrapper each time, so it reflects the hanger currently in
        /// the settings.
        /// </summary>
        public bool IsBearerHanger => HangerSelection_ViewModel.IsBearerHanger;

        /// <summary>
        /// Enabled only for a bearer hanger that is not a direct-shape hanger.
        /// </summary>
        public bool IsNamingTabEnabled => !HangerSelection_ViewModel.IsDirectShape && IsBearerHanger;

        /// <summary>
        /// Turning single-hanger mode on sets ShowMultiHangerSections and HasSpacing to false, and
        /// turning it off sets both to true.
        /// </summary>
        public bool IsSingleHanger { get => Settings.IsSingleHanger; set { Settings.IsSingleHanger = value; ShowMultiHangerSections = !value; HasSpacing = !value; } }

        public bool ShowMultiHangerSections { get => Settings.ShowMultiHangerSections; set { NotifyPropertyChanged(nameof(ShowMultiHangerSections)); Settings.ShowMultiHangerSections = value; NotifyPropertyChanged(nameof(ShowMultiHangerSections)); } }

        public HangerRule_ViewModel(HangerRule_Settings hangerRule, HangerRuleFormData formData)
        {
            hangerRule = hangerRule ?? new HangerRule_Settings();

            Settings = hangerRule;
            FormData = formData;
        }

        public string RuleName
        {
            get => Settings.RuleName;
            set => NotifyPropertyChanged(() => Settings.RuleName = value);
        }

        public HangerSelection_ViewModel HangerSelection_ViewModel
        {
            get
            {
                // Each read wraps the same selection settings and form data anew and subscribes
                // View_PropertyChanged, so changes raised by that instance reach this rule's
                // bindings.
                var viewModel = new HangerSelection_ViewModel(Settings.HangerSelection, FormData.HangerSelectionFormData);
                viewModel.PropertyChanged += View_PropertyChanged;
                return viewModel;
            }
            set => NotifyPropertyChanged(() => Settings.HangerSelection = value.Settings);
        }

        /// <summary>
        /// Relays the child's flag changes as changes of properties derived from them here: a
        /// bearer change refreshes IsBearerHanger and the naming tab, a direct-shape change
        /// refreshes the naming tab and RackHanger, whose multi-tier flag comes from IsDirectShape.
        /// </summary>
        private void View_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IsBearerHanger))
            {
                NotifyPropertyChanged(nameof(IsBearerHanger));
                NotifyPropertyChanged(nameof(IsNamingTabEnabled));
            }

            if (e.PropertyName == nameof(HangerSelection_ViewModel.IsDirectShape))
            {
                NotifyPropertyChanged(nameof(IsNamingTabEnabled));
                NotifyPropertyChanged(nameof(RackHanger));
            }
        }

        public CydeVio.UserControls.ViewModels.NameGenerator_ViewModel NameGenerator
        {
            // The name generator is offered Material and Service as its property keywords.
            get => new CydeVio.UserControls.ViewModels.NameGenerator_ViewModel(Settings.NameGenerator, new List<string> { MaterialPropertyKeyword, ServicePropertyKeyword });
            set => Settings.NameGenerator = value.Settings;
        }

        public RackHanger_ViewModel RackHanger
        {
            // Multi-tier support is enabled only when the selected hanger is a direct-shape
            // hanger.
            get => new RackHanger_ViewModel(Settings.RackHanger) { CanSupportMultiTier = HangerSelection_ViewModel.IsDirectShape };
            set => Settings.RackHanger = value.Settings;
        }

        public RackHangerCuts_ViewModel RackHangerCuts
        {
            get => new RackHangerCuts_ViewModel(Settings.RackHangerCuts);
            set => Settings.RackHangerCuts = value.Settings;
        }

        public BradeLia.Maths.Sequences.SequenceType DistributionType { get => Settings.DistributionType; set => NotifyPropertyChanged(() => Settings.DistributionType = value); }

        public bool HasSpacing { get => Settings.HasSpacing; set => NotifyPropertyChanged(() => Settings.HasSpacing = value); }
        public BradeLia.Maths.Units.Length Spacing { get => Settings.Spacing; set => NotifyPropertyChanged(() => Settings.Spacing = value); }

        /// <summary>
        /// The single-hanger flag is copied at read time, so an existing offsets wrapper keeps the
        /// value it was built with.
        /// </summary>
        public Offset_ViewModel Offsets { get => new Offset_ViewModel(Settings.Offsets, FormData, IsSingleHanger); set => Settings.Offsets = value.Settings; }

        public bool SizeToInsulation { get => Settings.SizeToInsulation; set => NotifyPropertyChanged(() => Settings.SizeToInsulation = value); }
    }

    public class HangerRuleSingle_ViewModel : IViewModel
    {
        public const string MaterialPropertyKeyword = "Material";
        public const string ServicePropertyKeyword = "Service";

        internal HangerRule_Settings Settings { get; }

        public HangerRuleFormData FormData { get; }

        /// <summary>
        /// Reads the hanger through a new selection wrapper; false when the hanger type is missing.
        /// </summary>
        public bool IsBearerHanger => HangerSelection?.Hanger.HangerType?.CanSupportMultiRun ?? false;

        public HangerRuleSingle_ViewModel(HangerRule_Settings hangerRule, HangerRuleFormData formData)
        {
            hangerRule = hangerRule ?? new HangerRule_Settings();

            Settings = hangerRule;
            FormData = formData;
        }

        public string RuleName
        {
            get => Settings.RuleName;
            set => NotifyPropertyChanged(() => Settings.RuleName = value);
        }

        public HangerSelection_ViewModel HangerSelection
        {
            get => new HangerSelection_ViewModel(Settings.HangerSelection, FormData.HangerSelectionFormData);
            set
            {
                // IsBearerHanger depends on the selection, so it is raised after the new selection
                // settings are stored.
                NotifyPropertyChanged(() => Settings.HangerSelection = value.Settings);
                NotifyPropertyChanged(nameof(IsBearerHanger));
            }
        }
        
        public CydeVio.UserControls.ViewModels.NameGenerator_ViewModel NameGenerator
        {
            get => new CydeVio.UserControls.ViewModels.NameGenerator_ViewModel(Settings.NameGenerator, new List<string> { MaterialPropertyKeyword, ServicePropertyKeyword });
            set => Settings.NameGenerator = value.Settings;
        }
        
        public RackHanger_ViewModel RackHanger
        {
            // Unlike HangerRule_ViewModel, the rack hanger here is built without setting the
            // multi-tier flag.
            get => new RackHanger_ViewModel(Settings.RackHanger);
            set => Settings.RackHanger = value.Settings;
        }

        public RackHangerCuts_ViewModel RackHangerCuts
        {
            get => new RackHangerCuts_ViewModel(Settings.RackHangerCuts);
            set => Settings.RackHangerCuts = value.Settings;
        }

        public BradeLia.Maths.Sequences.SequenceType DistributionType { get => Settings.DistributionType; set => NotifyPropertyChanged(() => Settings.DistributionType = value); }

        public bool SizeToInsulation { get => Settings.SizeToInsulation; set => NotifyPropertyChanged(() => Settings.SizeToInsulation = value); }
    }
}
