using BradeLia.Net.Extensions.Primitives;

namespace ObroLix.FieldPoints
{
    /// <summary>
    /// What the point placement dialog shows of one point placement setting; every edit is
    /// written straight into the setting, so saving the settings keeps it.
    /// </summary>
    internal class PointPlacementSettingView
    {
        private PointPlacementSetting _setting = null;

        /// <summary>
        /// The description of the point type, e.g. "Control"; the dialog finds the setting by it.
        /// </summary>
        public string PointTypeDisplay => _setting.Type.GetDescription();

        public string Prefix
        {
            get => _setting.Prefix;
            set => _setting.Prefix = value;
        }

        /// <summary>
        /// The number the placed points' names count up from.
        /// </summary>
        public string Suffix
        {
            get => _setting.Suffix;
            set => _setting.Suffix = value;
        }

        public string Description
        {
            get => _setting.Description;
            set => _setting.Description = value;
        }

        public string Status
        {
            get => _setting.Status;
            set => _setting.Status = value;
        }

        public bool SupplementPointDescription
        {
            get => _setting.SupplementPointDescription;
            set => _setting.SupplementPointDescription = value;
        }

        internal PointPlacementSettingView(PointPlacementSetting setting)
        {
            _setting = setting;
        }
    }
}
