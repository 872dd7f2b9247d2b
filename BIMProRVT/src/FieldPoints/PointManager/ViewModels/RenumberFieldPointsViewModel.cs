/*
 * Base for the renumber dialog's view model: it copies the naming, numbering and tag options out
 * of PointManagerSettings into notifying properties, and ApplySettings writes them back along with
 * the chosen tag's name. Properties that feed the validity check pass nameof(IsDataValid) to
 * SetNotify, so a binding on that computed property is re-read whenever one of them changes. A
 * derived class supplies the model's tags through GetFieldPointTags; the base constructor leaves
 * AnnotationTags and SelectedTag unset.
 */
using System.Collections.Generic;
using System.Linq;
using FieldPoints.PointManager;
using BradeLia.ViewModels;

namespace ObroLix.FieldPoints.PointManager.ViewModels
{
    /// <summary>
    /// The renumber dialog's choices. They start from the saved settings and are written back
    /// only by ApplySettings.
    /// </summary>
    public abstract class RenumberFieldPointsViewModel : IViewModel
    {
        /// <summary>
        /// The name of the placeholder tag offered when the model has no tag for the points.
        /// </summary>
        protected const string EmptyTagName = "<None>";

        public PointManagerSettings Settings { get; }

        /// <summary>
        /// Kept as given; nothing in this class enumerates it.
        /// </summary>
        public IEnumerable<FieldPointViewModel> FieldPoints { get; }

        #region Traditional Points

        public string TraditionalPointPrefix { get => Get<string>(); set => SetNotify(value, nameof(IsDataValid)); }

        /// <summary>
        /// Kept as raw text and checked by IsDataValid, e.g. "12" passes while "abc", "" and "-1"
        /// fail.
        /// </summary>
        public string TraditionalPointStartNumber { get => Get<string>(); set => SetNotify(value, nameof(IsDataValid)); }

        public bool UseTraditionalPointNameSeparator { get => Get<bool>(); set => SetNotify(value); }

        public string TraditionalPointSelectedSeparator { get => Get<string>(); set => SetNotify(value); }

        #endregion

        #region Hanger Points

        public bool UseHangerNameAsPrefix { get => Get<bool>(); set => SetNotify(value, nameof(IsDataValid)); }

        public string HangerPointPrefix { get => Get<string>(); set => SetNotify(value, nameof(IsDataValid)); }

        public bool UseHangerPointNameSeparator { get => Get<bool>(); set => SetNotify(value); }

        public string HangerPointSelectedSeparator { get => Get<string>(); set => SetNotify(value); }

        /// <summary>
        /// When true, IsDataValid stops checking HangerPointStartNumber, so turning this on can
        /// make an invalid hanger start number acceptable.
        /// </summary>
        public bool UseHangerRodNumberAsStartNumber { get => Get<bool>(); set => SetNotify(value, nameof(IsDataValid)); }

        public string HangerPointStartNumber { get => Get<string>(); set => SetNotify(value, nameof(IsDataValid)); }

        #endregion

        #region Numbering and Tags

        public FieldPointRenumberOption NumberingOption { get => Get<FieldPointRenumberOption>(); set => SetNotify(value); }

        public FieldPointRenumberDirection NumberingDirection { get => Get<FieldPointRenumberDirection>(); set => SetNotify(value); }

        public bool IsPlaceTag { get => Get<bool>(); set => SetNotify(value); }

        public bool UseDefaultCategoryTag { get => Get<bool>(); set => SetNotify(value); }

        /// <summary>
        /// When never set, the factory supplies an empty list, so IsPlaceTagAvailable reads false
        /// instead of failing; assigning a new list also re-raises IsPlaceTagAvailable.
        /// </summary>
        public List<FieldPointTag> AnnotationTags { get => Get(nameof(AnnotationTags), () => new List<FieldPointTag>()); set => SetNotify(value, nameof(IsPlaceTagAvailable)); }

        /// <summary>
        /// Not loaded from the settings; ApplySettings stores only its TagName.
        /// </summary>
        public FieldPointTag SelectedTag { get => Get<FieldPointTag>(); set => SetNotify(value, nameof(IsPlaceTagAvailable)); }

        /// <summary>
        /// A tag can be placed when the model has at least one tag for the points.
        /// </summary>
        public bool IsPlaceTagAvailable => AnnotationTags.Any(t => t.TagName != EmptyTagName);

        #endregion

        /// <summary>
        /// The start numbers in use must be whole numbers of zero or more.
        /// </summary>
        public bool IsDataValid =>
            isValidStartNumber(TraditionalPointStartNumber)
            && (UseHangerRodNumberAsStartNumber || isValidStartNumber(HangerPointStartNumber));

        /// <summary>
        /// Each assignment goes through SetNotify, so change notifications are raised while the
        /// values are loaded.
        /// </summary>
        protected RenumberFieldPointsViewModel(PointManagerSettings settings, IEnumerable<FieldPointViewModel> fieldPoints)
        {
            Settings = settings;
            FieldPoints = fieldPoints;

            TraditionalPointPrefix = settings.TraditionalPointPrefix;
            TraditionalPointStartNumber = settings.TraditionalPointStartNumber;
            UseTraditionalPointNameSeparator = settings.UseTraditionalPointNameSeparator;
            TraditionalPointSelectedSeparator = settings.TraditionalPointNameSeparator;

            UseHangerNameAsPrefix = settings.UseHangerNameAsPrefix;
            HangerPointPrefix = settings.HangerPointPrefix;
            UseHangerPointNameSeparator = settings.UseHangerPointNameSeparator;
            HangerPointSelectedSeparator = settings.HangerPointNameSeparator;
            UseHangerRodNumberAsStartNumber = settings.UseHangerRodNumberAsStartNumber;
            HangerPointStartNumber = settings.HangerPointStartNumber;

            NumberingOption = settings.RenumberOption;
            NumberingDirection = settings.RenumberDirection;
            IsPlaceTag = settings.RenumberPlaceTag;
            UseDefaultCategoryTag = settings.RenumberUseDefaultCategoryTag;
        }

        /// <summary>
        /// The tags the model offers for the points' categories.
        /// </summary>
        protected abstract List<FieldPointTag> GetFieldPointTags(IEnumerable<FieldPointViewModel> fieldPoints);

        public void ApplySettings()
        {
            Settings.TraditionalPointPrefix = TraditionalPointPrefix;
            Settings.TraditionalPointStartNumber = TraditionalPointStartNumber;
            Settings.UseTraditionalPointNameSeparator = UseTraditionalPointNameSeparator;
            Settings.TraditionalPointNameSeparator = TraditionalPointSelectedSeparator;

            Settings.UseHangerNameAsPrefix = UseHangerNameAsPrefix;
            Settings.HangerPointPrefix = HangerPointPrefix;
            Settings.UseHangerPointNameSeparator = UseHangerPointNameSeparator;
            Settings.HangerPointNameSeparator = HangerPointSelectedSeparator;
            Settings.UseHangerRodNumberAsStartNumber = UseHangerRodNumberAsStartNumber;
            Settings.HangerPointStartNumber = HangerPointStartNumber;

            Settings.RenumberOption = NumberingOption;
            Settings.RenumberDirection = NumberingDirection;
            Settings.RenumberPlaceTag = IsPlaceTag;
            Settings.RenumberUseDefaultCategoryTag = UseDefaultCategoryTag;
            // With no tag selected this stores null; selecting the placeholder stores its "<None>"
            // name as it is.
            Settings.RenumberTagName = SelectedTag?.TagName;
        }

        /// <summary>
        /// int.TryParse accepts surrounding spaces and a sign, so " 7" and "+3" pass, "-0" parses
        /// to 0 and passes, "1.5" fails, and anything above int.MaxValue fails the parse.
        /// </summary>
        private static bool isValidStartNumber(string startNumber) => int.TryParse(startNumber, out int number) && number >= 0;
    }
}
