/*
 * Registers the point-converting command on the ribbon and hands the work to PointConverting,
 * whose RunPointConverting result becomes the command's result. The Button getter only describes
 * the ribbon entry; all conversion work happens in PointConverting.
 */
using Autodesk.Revit.Attributes;
using BradeLia.Revit.Ribbon;
using FieldPoints_Revit;
namespace BP.Commands.FieldPoints
{
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class RunPointConverting : ObroLix.HELPERS.IBIMProCommand
    {
        internal static string ToolTipDes = "Convert Points from one type to another.";
        /// <summary>
        /// All three requirement flags report false for this command.
        /// </summary>
        internal override bool RequireNetwork { get { return false; } }
        internal override bool RequireJob { get { return false; } }
        internal override bool RequirePackage { get { return false; } }
        /// <summary>
        /// Each read builds a new stacked-three button object in the Legacy Points group with Order
        /// 1.2, and the visibility check is passed to the ribbon default.
        /// </summary>
        internal override BradeLiaButton Button
        {
            get
            {
                return new BradeLiaStackedButtonThree
                {
                    ButtonName = "Point\nConverting (Legacy)",
                    ButtonID = Name,
                    GroupName = "Legacy Points",
                    Order = 1.2,
                    // Icons light
                    SmallIcon = BradeLia.UI.Extensions.EmbeddedResource.ConvertPoints_16.IntPtr,
                    LargeIcon = BradeLia.UI.Extensions.EmbeddedResource.ConvertPoints_32.IntPtr,
                    // Icons dark
                    LargeDarkIcon = BradeLia.UI.Extensions.EmbeddedResource.ConvertPoints_32_Dark.IntPtr,
                    SmallDarkIcon = BradeLia.UI.Extensions.EmbeddedResource.ConvertPoints_16_Dark.IntPtr,
                    ToolTip = ToolTipDes,
                    VisibilityPredicate = () => BradeLia.Revit.Ribbon.RibbonBuilder.VisibilityDefault()
                };
            }
        }

        private protected override Autodesk.Revit.UI.Result RunMethod()
        {
            // PointConverting receives this command instance, and its Result is returned
            // unchanged.
            var pointConverting = new PointConverting(this);
            return pointConverting.RunPointConverting();
        }
    }
}
