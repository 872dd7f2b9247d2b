/*
 * Wraps one naming part's settings for editing. Every setter writes to the settings and then asks
 * the owning name generator to raise NamePreview, so the preview follows each edit. DisplayValue
 * is the piece that the generator concatenates. Selection state lives only in this view model, not
 * in the settings.
 */
using CydeVio.UserControls.Settings;
using BradeLia.ViewModels;
using System;

namespace CydeVio.UserControls.ViewModels
{
    public class NamingPart_ViewModel : BradeLia.ViewModels.IViewModel, BradeLia.ViewModels.ViewModel<NamingPart_Settings>
    {
        internal NamingPart_Settings Settings { get; set; }
        internal NameGenerator_ViewModel NameGenerator_ViewModel { get; set; }

        public NamingPart_ViewModel(NamingPart_Settings settings, NameGenerator_ViewModel nameGenerator_ViewModel)
        {
            this.Settings = settings;
            NameGenerator_ViewModel = nameGenerator_ViewModel;
        }

        public bool IsTextEntry
        {
            get { return Settings.IsTextEntry; }
            set
            {
                // The wrapped action assigns first and notifies the preview second, so the preview
                // is computed from the new value. The combined action is passed to
                // NotifyPropertyChanged together with this property's name.
                NotifyPropertyChanged(notifyUpdateAndUpdateNamePreview(() => Settings.IsTextEntry = value),
                                    nameof(IsTextEntry));
            }
        }

        public string TextEntryValue
        {
            get { return Settings.TextEntryValue; }
            set
            {
                NotifyPropertyChanged(notifyUpdateAndUpdateNamePreview(() => Settings.TextEntryValue = value),
                                    nameof(TextEntryValue));
            }
        }

        public string Property
        {
            get { return Settings.Property; }
            set
            {
                NotifyPropertyChanged(notifyUpdateAndUpdateNamePreview(() => Settings.Property = value),
                                        nameof(Property));
            }
        }

        public string Delimiter
        {
            get { return Settings.Delimiter; }
            set
            {
                NotifyPropertyChanged(notifyUpdateAndUpdateNamePreview(() => Settings.Delimiter = value),
                                        nameof(Delimiter)); }
        }

        public int Order
        {
            get { return Settings.Order; }
            set
            {
                NotifyPropertyChanged(notifyUpdateAndUpdateNamePreview(() => Settings.Order = value),
                                        nameof(Order)); 
            }
        }

        /// <summary>
        /// A text entry part contributes its typed text and any other part the chosen property
        /// name, each followed by the delimiter. Property "Level" with delimiter "-" gives
        /// "Level-"; a null delimiter adds nothing.
        /// </summary>
        internal string DisplayValue => (IsTextEntry ? this.TextEntryValue : Property) + Delimiter;

        #region ModalView
        /// <summary>
        /// Kept through Get and SetNotify rather than in the settings, so it is not stored with the
        /// model. It defaults to false.
        /// </summary>
        public bool IsSelected
        {
            get => Get(defaultValue: false);
            set => SetNotify(value);
        }
        #endregion
        public NamingPart_Settings Model => Settings;

        /// <summary>
        /// The new view model shares this part's generator, so parts it creates also refresh the
        /// same preview.
        /// </summary>
        public BradeLia.ViewModels.ViewModel<NamingPart_Settings> GetViewModel(NamingPart_Settings model)
        {
            return new NamingPart_ViewModel(model, NameGenerator_ViewModel);
        }

        /// <summary>
        /// Returns a new action rather than running it, so the caller decides when the assignment
        /// and the preview notification happen.
        /// </summary>
        private Action notifyUpdateAndUpdateNamePreview(Action action)
        {
            return new Action(() =>
            {
                action();
                this.NameGenerator_ViewModel.NotifyPropertyChanged(nameof(NameGenerator_ViewModel.NamePreview));
            });
        }
    }
}
