/*
 * Registers the quick single-rod hanger command as a stacked split button and delegates placement
 * to QuickPlaceHanger. RunMethod builds QuickPlaceHanger with this command and the SINGLE hanger
 * rule assignment and returns its result unchanged.
 */
using Autodesk.Revit.Attributes;
using System;
using System.Windows;

namespace BP.Commands.NewBradeLiaBIMHangers
{
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class RunQuickSingleRodHangers : ObroLix.HELPERS.IBIMProCommand
    {
        public string CommandName { get; } = "Quick Single Rod Hangers";
        /// <summary>
        /// Button takes its label and tooltip from these get-only properties, so changing them here
        /// changes the ribbon entry.
        /// </summary>
        public string ToolTip { get; } = "Quickly place a Single Rod Hanger anywhere on a pipe, duct, or conduit. Click on an MEP element to instantly add a compatible hanger, regardless of standard spacing rules.";
        public string ButtonName { get; } = "Quick Single Rod Hangers";
        internal override bool RequireNetwork { get { return false; } }
        internal override bool RequireJob { get { return false; } }
        internal override bool RequirePackage { get { return false; } }
        internal override BradeLia.Revit.Ribbon.BradeLiaButton Button
        {
            get
            {
                // SplitName places this entry in the "Single Rod Hangers" split, and Order 1.1 is
                // its position value within the New BRADELIA BIM Hangers group.
                return new BradeLia.Revit.Ribbon.BradeLiaStackedSplitButton
                {
                    ButtonName = ButtonName,
                    ButtonID = Name,
                    GroupName = "New BRADELIA BIM Hangers",
                    Order = 1.1,
                    SplitName = "Single Rod Hangers",
                    // Icons light
                    SmallIcon = BradeLia.UI.Extensions.EmbeddedResource.SingleRodHangers_16.IntPtr,
                    LargeIcon = BradeLia.UI.Extensions.EmbeddedResource.SingleRodHangers_32.IntPtr,
                    // Icons dark
                    LargeDarkIcon = BradeLia.UI.Extensions.EmbeddedResource.SingleRodHangers_32_Dark.IntPtr,
                    SmallDarkIcon = BradeLia.UI.Extensions.EmbeddedResource.SingleRodHangers_16_Dark.IntPtr,
                    ToolTip = ToolTip,
                    VisibilityPredicate = () => BradeLia.Revit.Ribbon.RibbonBuilder.VisibilityDefault()
                };
            }
        }

        private protected override Autodesk.Revit.UI.Result RunMethod()
        {
            // Passing HangerRuleAssignment.SINGLE is what ties this command to single-rod
            // placement; the rest of the behavior lives in QuickPlaceHanger.
            QuickPlaceHanger placeHanger = new QuickPlaceHanger(this, Rules.HangerRuleAssignment.SINGLE);
            return placeHanger.RunMethod();
        }
    }
}
