/*
 * View model that exposes a settable display string for the hanger size.
 */
using DirectShapeControl.Model;

namespace DirectShapeControl.UI
{
    public interface ISizeableViewModel
    {
        #region Properties

        string HangerSizeDisplayValue { get; set; }

        #endregion
    }
}
