/*
 * Registers Item Number as a full-size ribbon button in the Data Tools group and hands the
 * numbering itself to Revit_Core.Data.NumberItems. Apart from the three requirement flags and the
 * button description, the only code here is RunMethod. RunMethod builds a NumberItems from UIApp
 * and ActiveUIDoc and returns whatever Result its GetResult produces, so success, failure or
 * cancellation is decided there.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;
using ObroLix.HELPERS;

namespace BP.Commands.DataTools
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    public class RunItemNumber : IBIMProCommand
    {
        internal static string ToolTipDes = "The Item Numbering command allows you to efficiently number specific elements within your BIM model using a customizable prefix and starting number. This command provides flexibility in numbering elements in a specific selection order and grouping similar elements together based on specific data values.";
        internal override bool RequireNetwork
        {
            get
            {
                return false;
            }
        }

        internal override bool RequireJob
        {
            get
            {
                return false;
            }
        }

        internal override bool RequirePackage
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Uses a full-size BradeLiaButton, not the stacked button the other data tools use.
        /// </summary>
        internal override BradeLiaButton Button
        {
            get
            {
                // A new button description is built on every read of this property, with ButtonID
                // reusing the command's Name and the tooltip text above.
                return new BradeLiaButton()
                {
                    ButtonName = "Item\nNumber",
                    ButtonID = Name,
                    GroupName = "Data Tools",
                    Order = 3,
                    SmallIcon = EmbeddedResource.ItemNumber_16.IntPtr,
                    LargeIcon = EmbeddedResource.ItemNumber_32.IntPtr,
                    LargeDarkIcon = EmbeddedResource.ItemNumber_32_Dark.IntPtr,
                    SmallDarkIcon = EmbeddedResource.ItemNumber_16_Dark.IntPtr,
                    ToolTip = ToolTipDes,
                    VisibilityPredicate = new System.Func<bool>(() => RibbonBuilder.VisibilityDefault())
                };
            }
        }

        private protected override Result RunMethod()
        {
            // A fresh NumberItems is constructed on every run from the current UIApp and
            // ActiveUIDoc. Its GetResult value is passed back unchanged as the command's result.
            return new Revit_Core.Data.NumberItems(UIApp, ActiveUIDoc).GetResult();
        }
    }
}
