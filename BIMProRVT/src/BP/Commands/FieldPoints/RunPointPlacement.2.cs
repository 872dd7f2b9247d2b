/*
 * Registers the point-placement command on the ribbon and delegates the work: RunMethod builds a
 * PointPlacement around this command and returns whatever RunPointPlacement reports. Only the
 * button description and the delegation live here.
 */
using Autodesk.Revit.Attributes;
using BradeLia.UI.Extensions;
using BradeLia.Revit.Ribbon;
using BradeLia.Revit.State;
using BradeLia.Revit.Extensions;
using Newtonsoft.Json;
using Autodesk.Revit.DB;
using System;
using Application = Autodesk.Revit.ApplicationServices.Application;
using FieldPoints_Revit;
namespace BP.Commands.FieldPoints
{
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class RunPointPlacement : ObroLix.HELPERS.IBIMProCommand
    {
        internal static string ToolTipDes = "Place Field Points in the model.";
        /// <summary>
        /// All three requirement flags report false.
        /// </summary>
        internal override bool RequireNetwork { get { return false; } }
        internal override bool RequireJob { get { return false; } }
        internal override bool RequirePackage { get { return false; } }
        /// <summary>
        /// A fresh stacked-three button is built on each read and placed in the Legacy Points group
        /// with Order 1, below the 1.2 that RunPointConverting uses for the same group.
        /// </summary>
        internal override BradeLiaButton Button
        {
            get
            {
                return new BradeLiaStackedButtonThree
                {
                    ButtonName = "Point\nPlacement (Legacy)",
                    ButtonID = Name,
                    GroupName = "Legacy Points",
                    Order = 1,
                    // Icons light
                    SmallIcon = BradeLia.UI.Extensions.EmbeddedResource.PointPlacement_16.IntPtr,
                    LargeIcon = BradeLia.UI.Extensions.EmbeddedResource.PointPlacement_32.IntPtr,
                    // Icons dark
                    LargeDarkIcon = BradeLia.UI.Extensions.EmbeddedResource.PointPlacement_32_Dark.IntPtr,
                    SmallDarkIcon = BradeLia.UI.Extensions.EmbeddedResource.PointPlacement_16_Dark.IntPtr,
                    ToolTip = ToolTipDes,
                    VisibilityPredicate = () => BradeLia.Revit.Ribbon.RibbonBuilder.VisibilityDefault()
                };
            }
        }

        private protected override Autodesk.Revit.UI.Result RunMethod()
        {
            // The PointPlacement instance lives only for this run; its Result is returned
            // unchanged.
            var PointPlacement = new PointPlacement(this);
            return PointPlacement.RunPointPlacement();
        }
    }
}
