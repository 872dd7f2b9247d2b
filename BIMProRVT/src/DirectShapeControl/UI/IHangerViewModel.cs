/*
 * View model for one hanger type. It exposes the hanger settings, the type, rod and strap flags
 * and a settable placement rule, and it can reset to unknown or update from several settings
 * objects.
 */
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using System.Collections.Generic;

namespace DirectShapeControl.UI
{
    public interface IHangerViewModel
    {
        HangerSettings AllProperties { get; }
        HangerTypes ViewModelType { get; }
        bool IsMonoRodType { get; }
        bool IsDuctStrapType { get; }
        DirectHangerPlacementRuleModel Rule { get; set; }

        void SetToUknown();

        void UpdateBySettings(IEnumerable<HangerSettings> hangerSettingsArray);
    }
}
