/*
 * Copies the rod extension, area-of-influence diameter and description of an older rule onto a
 * current AnchorRule, leaving all its other fields unchanged.
 */
using HangerWorksPro.AnchorPlacement.OldSettings._6_0_0_0;

namespace HangerWorksPro.AnchorPlacement
{
    internal static class RuleExtensions {
        public static void UpdateToCurrent(this AnchorRule currentRule, AttachmentRule oldRule) {
            currentRule.RodExtensionLength = oldRule.RodExtensionLength;
            currentRule.AreaOfInfluenceLength = oldRule.AreaOfInfluenceDiameter;
            currentRule.Description = oldRule.AttachmentDescription;
        }
    }
}
