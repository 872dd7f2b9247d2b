using FieldPoints.PointManager;
using BradeLia.ViewModels;

namespace ObroLix.FieldPoints.PointManager.ViewModels
{
    /// <summary>
    /// A column of the Point Manager grid showing one more parameter of the points, for the point
    /// versions that have it.
    /// </summary>
    public class PointManagerCustomColumnViewModel : IViewModel
    {
        public string Name { get; }

        /// <summary>
        /// Where the value comes from, e.g. "Shared Instance Parameter".
        /// </summary>
        public string Source { get; }

        public bool IsReadOnly { get; }

        public FieldPointVersionType VersionType
        {
            get => Get<FieldPointVersionType>();
            private set => SetNotify(value);
        }

        public bool IsVisible
        {
            get => Get<bool>();
            set => SetNotify(value);
        }

        public PointManagerCustomColumnViewModel(string name, string source, bool isReadOnly, FieldPointVersionType versionType)
        {
            Name = name;
            Source = source;
            IsReadOnly = isReadOnly;
            VersionType = versionType;
        }

        public void UpdateVersionType(FieldPointVersionType versionType)
        {
            VersionType = versionType;
        }
    }
}
