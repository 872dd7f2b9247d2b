/*
 * Registers two ribbon entries under one QuickDimension split button, and both run the same
 * dimensioning engine. RunQuickDimension supplies the default entry and runs with RunHeadless set
 * to true. RunQuickDimension_Setup inherits that RunMethod and changes only RunHeadless, to false,
 * and its own button. The flag is passed into QuickDimension_4_4_2_2 together with the command and
 * the document, and a warning suppression stays active for the whole run.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Dimensions_Revit.Engine;
using ObroLix.HELPERS;
using BradeLia.Revit.Application;
using BradeLia.Revit.Ribbon;
using System;

namespace BP.Commands.Annotation
{
    /// <summary>
    /// Second entry of the split: the same command with RunHeadless switched off, so the engine
    /// receives false.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunQuickDimension_Setup : RunQuickDimension
    {
        protected override bool RunHeadless => false;

        /// <summary>
        /// Shares SplitName QuickDimension with the base entry so both appear in one split button;
        /// Order 1.2 places it after the base entry's 1.1.
        /// </summary>
        internal override BradeLiaButton Button
        {
            get
            {
                return new BradeLiaStackedSplitButton()
                {
                    ButtonName = "Dimension Setup",
                    ButtonID = Name,
                    GroupName = "Annotation",
                    SplitName = "QuickDimension",
                    Order = 1.2,
                    SmallIcon = BradeLia.UI.Extensions.EmbeddedResource.QuickDimension_32.IntPtr,
                    LargeIcon = BradeLia.UI.Extensions.EmbeddedResource.QuickDimension_32.IntPtr,
                    LargeDarkIcon = BradeLia.UI.Extensions.EmbeddedResource.QuickDimension_32_Dark.IntPtr,
                    SmallDarkIcon = BradeLia.UI.Extensions.EmbeddedResource.QuickDimension_16_Dark.IntPtr,
                    ToolTip = ToolTipDes,
                    VisibilityPredicate = () => RibbonBuilder.VisibilityDefault()
                };
            }
        }

        // Need to reference both options to register button for QuickDimension
        internal static string ToolTipDes = "Adds Dimension(s) between the selected element(s).";
    }

    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunQuickDimension : IBIMProCommand
    {
        /// <summary>
        /// RunMethod reads this value, so a subclass changes the engine's mode just by overriding
        /// it.
        /// </summary>
        protected virtual bool RunHeadless => true;

        #region ------------------------ Command Attributes ----------------------------------
        /// <summary>
        /// No network, job or package prerequisite is declared for this command.
        /// </summary>
        internal override bool RequireNetwork { get { return false; } }
        internal override bool RequireJob { get { return false; } }
        internal override bool RequirePackage { get { return false; } }

        internal override BradeLiaButton Button
        {
            get
            {
                return new BradeLiaStackedSplitButton()
                {
                    ButtonName = "Quick Dimension",
                    GroupName = "Annotation",
                    SplitName = "QuickDimension",
                    Order = 1.1,
                    SmallIcon = BradeLia.UI.Extensions.EmbeddedResource.QuickDimension_16.IntPtr,
                    LargeIcon = BradeLia.UI.Extensions.EmbeddedResource.QuickDimension_32.IntPtr,
                    LargeDarkIcon = BradeLia.UI.Extensions.EmbeddedResource.QuickDimension_32_Dark.IntPtr,
                    SmallDarkIcon = BradeLia.UI.Extensions.EmbeddedResource.QuickDimension_16_Dark.IntPtr,
                    ToolTip = ToolTipDes,
                    VisibilityPredicate = () => RibbonBuilder.VisibilityDefault()
                };
            }
        }

        // Need to reference both options to register button for QuickDimension
        internal static string ToolTipDes = "Adds Dimension(s) between the selected element(s).";

        #endregion

        /// <summary>
        /// The suppression is disposed when the using block ends, also when the engine throws. The
        /// result is Succeeded whenever the engine returns normally, and exceptions pass to the
        /// caller.
        /// </summary>
        private protected override Result RunMethod()
        {
            using (WarningSuppressions.SuppressQuickDimensionWarning(UIApp))
            {
                QuickDimension_4_4_2_2 quickDimension = new QuickDimension_4_4_2_2(this, RunHeadless, Doc);
                quickDimension.RunMethod();
                return Result.Succeeded;
            }
        }
    }
}
