/*
 * Holds one custom column value for a point; Name is fixed at construction and Value raises change
 * notification when edited.
 */
using BradeLia.ViewModels;

namespace ObroLix.FieldPoints.PointManager.ViewModels
{
    /// <summary>
    /// The value of one custom column for one point.
    /// </summary>
    public class FieldPointCustomPropertyViewModel : IViewModel
    {
        public string Name { get; }

        public string Value
        {
            get => Get<string>();
            set => SetNotify(value);
        }

        /// <summary>
        /// A plain flag, so changing it after construction raises no notification.
        /// </summary>
        public bool IsReadOnly { get; set; }

        public FieldPointCustomPropertyViewModel(string name, string value, bool isReadOnly = false)
        {
            Name = name;
            Value = value;
            IsReadOnly = isReadOnly;
        }
    }
}
