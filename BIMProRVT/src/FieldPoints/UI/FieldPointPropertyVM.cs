using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.ViewModels;

namespace FieldPoints.UI
{
    /// <summary>
    /// A custom column of the point report as offered in the column list; selected columns are
    /// shown in the grid.
    /// </summary>
    public class FieldPointPropertyVM : IViewModel, ViewModel<CustomColumn>
    {
        public CustomColumn CustomColumn { get; }

        public string Id => CustomColumn.Id;

        public string Header
        {
            get => CustomColumn.Header;
            set => NotifyPropertyChanged(() => CustomColumn.Header = value, nameof(Header));
        }

        public PropertyKey PropertyKey => CustomColumn.PropertyKey;

        public bool IsSelected
        {
            get => Get<bool>();
            set => SetNotify(value);
        }

        CustomColumn ViewModel<CustomColumn>.Model => CustomColumn;

        public FieldPointPropertyVM(CustomColumn customColumn)
        {
            CustomColumn = customColumn;
        }

        /// <summary>
        /// Columns are the same when they show the same parameter.
        /// </summary>
        public override bool Equals(object obj) => obj is FieldPointPropertyVM other && Id == other.Id;

        public override int GetHashCode() => Id?.GetHashCode() ?? 0;
    }
}
