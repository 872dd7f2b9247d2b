using System.Collections.Generic;
using System.Linq;

namespace ObroLix.FieldPoints
{
    /// <summary>
    /// The point placement settings as the dialog shows them, one view per setting.
    /// </summary>
    internal class PointPlacementSettingsView
    {
        public List<PointPlacementSettingView> Settings { get; private set; }

        internal PointPlacementSettingsView(PointPlacementSettings settings)
        {
            Settings = settings.Settings.Select(p => new PointPlacementSettingView(p)).ToList();
        }
    }
}
