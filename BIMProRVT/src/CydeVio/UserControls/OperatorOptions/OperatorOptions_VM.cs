/*
 * Exposes an OperatorOptionsSettings object to binding, reading each property straight from it and
 * raising a change notification when it is written.
 */
using BradeLia.Common.Enumerations;
using BradeLia.ViewModels;

namespace CydeVio.UserControls.OperatorOptions
{
    public class OperatorOptions_VM : IViewModel
    {
        /// <summary>
        /// Get-only, so the view model always edits the instance passed in, and the caller sees
        /// every change made through it.
        /// </summary>
        public OperatorOptionsSettings Settings { get; }

        public OperatorOptions_VM(OperatorOptionsSettings settings)
        {
            // A null argument gives default settings that no caller holds a reference to.
            Settings = settings ?? new OperatorOptionsSettings();
        }

        public BradeLia.Common.Enumerations.Operator Operator
        {
            get => Settings.Operator;
            set
            {
                // The setter writes through to Settings inside NotifyPropertyChanged, so the
                // stored value and the change event stay together.
                NotifyPropertyChanged(() => { Settings.Operator = value; }, nameof(Operator));
            }
        }

        public string Concat_Delimiter
        {
            get => Settings.Concat_Delimiter;
            set
            {
                NotifyPropertyChanged(() => { Settings.Concat_Delimiter = value; }, nameof(Concat_Delimiter));
            }
        }

        public bool Concat_UseDistinct
        {
            get => Settings.Concat_UseDistinct;
            set
            {
                NotifyPropertyChanged(() => { Settings.Concat_UseDistinct = value; }, nameof(Concat_UseDistinct));
            }
        }
    }
}
