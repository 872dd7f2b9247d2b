/*
 * View model for full strap duct hangers, exported through MEF as an IHangerViewModel. It extends
 * the shared duct strap view model by also resetting and merging FullStrapHangerType.
 */
namespace DirectShapeUI.ViewModel
{
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using DirectShapeModel.Hangers.Settings;
    using DirectShapeControl.UI;
    using DirectShapeControl.Model;
    using DirectShapeControl.Model.Enums;
    using DirectShapeControl.Model.Hangers;
    using DirectShapeControl.Model.Utils;

    [Export(typeof(IHangerViewModel))]
    public class FullStrapHangerViewModel : DuctStrapHangerViewModel<FullStrapHangerSettings>
    {
        public override void SetToUknown()
        {
            // The base reset runs first, and then the type is set to DEFAULT.
            base.SetToUknown();
            Model.FullStrapHangerType = FullStrapHangerTypes.DEFAULT;
        }

        public override void UpdateBySettings(IEnumerable<HangerSettings> hangerSettings)
        {
            // Cast is deferred and throws when enumerated if any item is not a
            // FullStrapHangerSettings.
            var fullStrapHangerSettings = hangerSettings.Cast<FullStrapHangerSettings>();

            // Merges the type across all the given settings into one value, and sets it before the
            // base merge runs.
            Model.FullStrapHangerType = DirectShapeVariesParameterUtils.GetVariesValue(fullStrapHangerSettings.Select(properties => properties.FullStrapHangerType));

            base.UpdateBySettings(hangerSettings);
        }
    }
}
