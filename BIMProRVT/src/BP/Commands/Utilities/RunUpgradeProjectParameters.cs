/*
 * Adds a Utilities ribbon button whose run hands all of its work to ParameterTransitioner, built
 * with this command instance. The command opens no transaction and reads no selection itself.
 * Whatever the transitioner does, and the Result it returns, becomes this command's result.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using System;
using System.Linq;
using System.Windows;
using BradeLia.ParameterTransition.Revit;
using BradeLia.Revit;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;
using Autodesk.Revit.UI;
using BradeLia.Common.Products;

namespace BP.Commands.Utilities
{
    /// <summary>
    /// Ribbon command that copies data from old project parameters into their "m_"-prefixed
    /// counterparts in the open project; it needs no network, job or package.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunUpgradeProjectParameters : IBIMProCommand
    {
        internal static string ToolTipDes = "Automatically copies data from old parameters to new parameters with \"m_\" prefix in Revit 2023 for a smooth transition of your currently open or active project.";
        internal override bool RequireNetwork => false;
        internal override bool RequireJob => false;
        internal override bool RequirePackage => false;
        /// <summary>
        /// The button is rebuilt each time this property is read.
        /// </summary>
        internal override BradeLia.Revit.Ribbon.BradeLiaButton Button
        {
            get
            {
                // Order 2D is the double 2.0. The predicate adds one product exclusion on top of
                // the default visibility rule, so the button stays hidden in that product.
                BradeLiaButton SButton = new BradeLiaButton()
                {
                    ButtonName = "Upgrade Project\nParameters",
                    ButtonID = this.Name,
                    GroupName = "Utilities",
                    Order = 2D,
                    SmallIcon = EmbeddedResource.Update_16.IntPtr,
                    LargeIcon = EmbeddedResource.Update_32.IntPtr,
                    LargeDarkIcon = EmbeddedResource.Update_32_Dark.IntPtr,
                    SmallDarkIcon = EmbeddedResource.Update_16_Dark.IntPtr,
                    ToolTip = ToolTipDes,
                    VisibilityPredicate = () => RibbonBuilder.VisibilityDefault() && BradeLiaProducts.ApplicationProduct != BradeLiaProducts.FabProUploader_Brimeto
                };

                return SButton;
            }
        }
        private protected override Result RunMethod()
        {
            // Passing this gives the transitioner the command object itself, not just its
            // document.
            ParameterTransitioner pt = new ParameterTransitioner(this);
            // The false argument is passed through as is; the command's Result comes straight from
            // the transitioner.
            return pt.RunParameterTransitioner(false);
        }
    }
}
