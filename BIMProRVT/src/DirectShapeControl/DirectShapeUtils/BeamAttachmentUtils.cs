/*
 * Extension checks for whether a rod model or strap upper-attachment settings use beam clamp top
 * hardware. A null argument gives false; otherwise RodTopHardware is looked up in
 * BeamClampConstants.BeamClamps.
 */
using System.Linq;
using DirectShapeControl.Model;
using DirectShapeConstants;
using DirectShapeModel;

namespace DirectShapeControl.DirectShapeUtils
{
    internal static class BeamAttachmentUtils
    {
        public static bool IsClamp(this RodModel rodModel)
        {
            if (rodModel == null)
            {
                return false;
            }

            return BeamClampConstants.BeamClamps.Contains(rodModel.RodTopHardware);
        }

        public static bool IsClamp(this StrapUpperAttachmentSettings strapPartSettings)
        {
            if (strapPartSettings == null)
            {
                return false;
            }

            return BeamClampConstants.BeamClamps.Contains(strapPartSettings.RodTopHardware);
        }
    }
}
