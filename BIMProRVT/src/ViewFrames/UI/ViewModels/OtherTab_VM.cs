/*
 * View model for a tab that lists schedule definitions, each wrapped in
 * OtherScheduleDefinition_VM. Rows added to or removed from ScheduleDefinitions are mirrored into
 * the settings' definition list, and each such change rebuilds the error message.
 */
using BradeLia.ViewModels;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using ViewFrames.Schedules;

namespace ViewFrames.UI.ViewModels
{
    /// <summary>
    /// The Other schedules tab: the user's schedule definitions as rows, kept in step with the
    /// settings' list, with what the model offers for them.
    /// </summary>
    public class OtherTab_VM : IViewModel
    {
        public OtherTabSettings Settings { get; }
        public IOtherTabModelData ModelData { get; }

        public ObservableCollection<OtherScheduleDefinition_VM> ScheduleDefinitions { get; }

        public OtherTab_VM(OtherTabSettings settings, IOtherTabModelData modelData)
        {
            // A null settings object is replaced by an empty one, so the collection always has a
            // list to mirror.
            Settings = settings ?? new OtherTabSettings();
            ModelData = modelData;
            ScheduleDefinitions = InitializeCollection(onScheduleDefinitionsChanged,
                Settings.OtherScheduleDefinitions.Select(x => new OtherScheduleDefinition_VM(x)).ToList());
        }

        private string _errorMessage = string.Empty;
        public string ErrorMessage
        {
            get => _errorMessage;
            set => NotifyPropertyChanged(() => _errorMessage = value, nameof(ErrorMessage));
        }

        /// <summary>
        /// Names the rows in error, or clears the message when there are none.
        /// </summary>
        public void UpdateErrorMessage()
        {
            // Rows in error are named, and blank names are shown as <No Name>; a row called A and
            // an unnamed row give a message ending "A, <No Name>".
            var names = ScheduleDefinitions.Where(x => x.HasErrors).Select(x => string.IsNullOrWhiteSpace(x.Name) ? "<No Name>" : x.Name).ToList();
            ErrorMessage = names.Count == 0
                ? string.Empty
                : "Each schedule needs a valid name and a view template: " + string.Join(", ", names);
        }

        private void onScheduleDefinitionsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Old items are removed before new ones are added. A replaced row's definition is
            // therefore removed and the new one appended at the end of the settings' list rather
            // than at its old position; a moved row likewise goes to the end.
            if (e.OldItems != null)
            {
                foreach (OtherScheduleDefinition_VM item in e.OldItems)
                    Settings.OtherScheduleDefinitions.Remove(item.Definition);
            }
            if (e.NewItems != null)
            {
                foreach (OtherScheduleDefinition_VM item in e.NewItems)
                    Settings.OtherScheduleDefinitions.Add(item.Definition);
            }
            UpdateErrorMessage();
        }
    }
}
