/*
 * Holds the text, tooltips, two flags and two Revit ExternalEvent handles for a custom option bar.
 * Every property reads through the Get extension, keyed by its own property name, and writes
 * through SetNotify. The constructor fills only the bar text and message, so the caller sets every
 * other value after construction.
 */
using Autodesk.Revit.UI;
using BradeLia.ViewModels;
using static BradeLia.ViewModels.ViewModelExtensions;

namespace Legacy_RevitUI.DataModels.DrawingAndProductivity
{
    public class CustomOptionBarSetting : IViewModel
    {
        private readonly string barMessage;

        public bool ShowButtons
        {
            get => this.Get<bool>(nameof(ShowButtons));
            set => SetNotify(value);
        }

        public string BarText
        {
            get => this.Get<string>(nameof(BarText));
            set => SetNotify(value);
        }

        public string BarMessage
        {
            get => this.Get<string>(nameof(BarMessage));
            set => SetNotify(value);
        }

        public string FinishTooltip
        {
            get => this.Get<string>(nameof(FinishTooltip));
            set => SetNotify(value);
        }

        public string CancelTooltip
        {
            get => this.Get<string>(nameof(CancelTooltip));
            set => SetNotify(value);
        }

        public bool IsEventRaisable
        {
            get => this.Get<bool>(nameof(IsEventRaisable));
            set => SetNotify(value);
        }

        /// <summary>
        /// An ExternalEvent is Revit's handle for work that is queued and then run where API calls
        /// are allowed. This one and CancelExternalEvent are only stored here, and nothing in this
        /// class raises either of them.
        /// </summary>
        public ExternalEvent ExternalEvent
        {
            get => this.Get<ExternalEvent>(nameof(ExternalEvent));
            set => SetNotify(value);
        }

        public ExternalEvent CancelExternalEvent
        {
            get => this.Get<ExternalEvent>(nameof(CancelExternalEvent));
            set => SetNotify(value);
        }

        /// <summary>
        /// Assigns through the property setters, so both values go through SetNotify like any later
        /// change would.
        /// </summary>
        public CustomOptionBarSetting(string barText, string barMessage)
        {
            BarText = barText;
            BarMessage = barMessage;
        }
    }
}
