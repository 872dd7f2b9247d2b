/*
 * Describes one report column by header, position and visibility. Only the two visibility setters
 * raise PropertyChanged, and they raise it even when the value is unchanged. Setting IsHidden
 * raises its own event, then sets IsVisible to the opposite, which raises a second.
 */
using CydeVio;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ObroLix.Hangers
{
    public class HangerReportsSetting : INotifyPropertyChanged, IManagedDataGridColumn
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string Header { get; set; }

        public int DisplayIndex { get; set; }

        private bool isHidden;
        public bool IsHidden
        {
            get => isHidden;
            set
            {
                isHidden = value;
                OnPropertyChanged(nameof(IsHidden));

                IsVisible = !value;
            }
        }

        private bool isVisible;
        /// <summary>
        /// Setting IsVisible directly leaves IsHidden as it was, so the two can disagree.
        /// </summary>
        public bool IsVisible
        {
            get => isVisible;
            set
            {
                isVisible = value;
                OnPropertyChanged(nameof(IsVisible));
            }
        }
    }
}
