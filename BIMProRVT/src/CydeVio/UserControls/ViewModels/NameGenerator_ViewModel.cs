/*
 * Exposes the name generator settings to the UI and builds a preview name from the naming parts
 * followed by a zero-padded starting number. Each property reads from and writes to the shared
 * settings object. Changes that affect the preview also raise a NamePreview notification; the
 * naming part view models raise it themselves through the reference passed to them.
 */
using CydeVio.UserControls.Settings;
using System.Collections.Generic;
using System.Linq;

namespace CydeVio.UserControls.ViewModels
{
    public class NameGenerator_ViewModel : BradeLia.ViewModels.IViewModel
    {
        #region Private
        internal NameGenerator_Settings Settings { get; }
        #endregion
        public NameGenerator_ViewModel()
        {

        }
        public NameGenerator_ViewModel(NameGenerator_Settings settings, List<string> namePropertyOptions)
        {
            this.Settings = settings;
            this.NamePropertyOptions = namePropertyOptions;

            // Each part view model receives this instance so its edits can refresh NamePreview.
            this.NamingParts = new BradeLia.ViewModels.ViewModelCollection<NamingPart_ViewModel, NamingPart_Settings>(
                settings.NamingParts,
                namingPart_Settings => new NamingPart_ViewModel(namingPart_Settings, this));
        }

        public BradeLia.ViewModels.ViewModelCollection<NamingPart_ViewModel, NamingPart_Settings> NamingParts { get; set; }

        public bool AutoIncrement
        {
            get { return Settings.AutoIncrement; }
            // AutoIncrement is not part of the preview, so only its own change is raised.
            set { NotifyPropertyChanged(() => Settings.AutoIncrement = value, nameof(AutoIncrement)); }
        }

        public int StartingNumber
        {
            get { return Settings.StartingNumber; }
            set
            {
                NotifyPropertyChanged(() => Settings.StartingNumber = value, nameof(StartingNumber));
                // The preview depends on this value, so it is announced again after the write.
                NotifyPropertyChanged(nameof(NamePreview));
            }
        }

        public int NumberOfDigits
        {
            get { return Settings.NumberOfDigits; }
            set
            {
                NotifyPropertyChanged(() => Settings.NumberOfDigits = value, nameof(NumberOfDigits));
                NotifyPropertyChanged(nameof(NamePreview));
            }
        }

        public List<string> NamePropertyOptions { get; set; }

        #region Private
        /// <summary>
        /// Joins each part's DisplayValue in collection order with no separator; any delimiters
        /// come from the parts themselves.
        /// </summary>
        internal string NameFormat => string.Join("", this.NamingParts.Select(x => x.DisplayValue));
        #endregion

        /// <summary>
        /// Example: parts "Lvl-" and "A_" with StartingNumber 7 and NumberOfDigits 3 use format
        /// "D3" and give "Lvl-A_007". NumberOfDigits 0 gives "Lvl-A_7". Padding never truncates, so
        /// 1234 with "D3" stays "1234".
        /// </summary>
        public string NamePreview => $"{this.NameFormat}{this.StartingNumber.ToString("D" + NumberOfDigits.ToString())}";
    }
}
