/*
 * Defines the rule-based single-rod hanger command. RunMethod creates a PlaceHanger for this
 * command with the SINGLE rule assignment and returns its result. The button joins the "Single Rod
 * Hangers" split next to the quick-placement command and reuses its icons.
 */
using Autodesk.Revit.Attributes;
using BIMv3.Rules;
using ObroLix.HELPERS;
using BradeLia.Revit.Ribbon;
using System;
using BradeLia.UI.Extensions;
using Autodesk.Revit.UI;

namespace BP.Commands.NewBradeLiaBIMHangers
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunSingleRodHangers : IBIMProCommand
    {
        public string CommandName { get; } = "Single Rod Hangers";

        public string ToolTip { get; } = "Place single rod hangers on MEP Elements.";

        public string ButtonName { get; } = "Single Rod Hangers";

        internal override bool RequireNetwork => false;
        internal override bool RequireJob => false;
        internal override bool RequirePackage => false;

        /// <summary>
        /// SplitName matches RunQuickSingleRodHangers, and Order 1.2 follows that command's 1.1.
        /// The label and tooltip come from the instance properties above.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaStackedSplitButton
        {
            ButtonName = ButtonName,
            ButtonID = Name,

            GroupName = BackpackGroup.Hangers,

            Order = 1.2,
            SplitName = "Single Rod Hangers",

            SmallIcon = EmbeddedResource.SingleRodHangers_16.IntPtr,
            LargeIcon = EmbeddedResource.SingleRodHangers_32.IntPtr,
            LargeDarkIcon = EmbeddedResource.SingleRodHangers_32_Dark.IntPtr,
            SmallDarkIcon = EmbeddedResource.SingleRodHangers_16_Dark.IntPtr,

            ToolTip = ToolTip,
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault()
        };

        // This method is invoked by the base class and should contain all our main logic
        private protected override Result RunMethod()
        {
            // Same PlaceHanger type as the duct and trapeze commands. Only the SINGLE assignment
            // differs, while the quick variant passes SINGLE to QuickPlaceHanger instead.
            var placing = new PlaceHanger(this, HangerRuleAssignment.SINGLE);
            return placing.RunMethod();
        }
    }
}
