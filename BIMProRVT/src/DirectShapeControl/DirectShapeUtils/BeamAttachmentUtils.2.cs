/*
 * Extension methods that report whether a rod model or a strap upper attachment uses beam clamp
 * top hardware. Each checks the object's RodTopHardware against the BeamClamps collection, and a
 * null argument gives false rather than throwing.
 */
using DirectShapeControl.Model;
using DirectShapeModel.Enums;
using System.Linq;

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
            return DirectShapeConstants.BeamClampConstants.BeamClamps.Contains(rodModel.RodTopHardware);
        }

        public static bool IsClamp(this DirectShapeModel.StrapUpperAttachmentSettings strapPartSettings)
        {
            if (strapPartSettings == null)
            {
                return false;
            }
            return DirectShapeConstants.BeamClampConstants.BeamClamps.Contains(strapPartSettings.RodTopHardware);
        }
    }
}
