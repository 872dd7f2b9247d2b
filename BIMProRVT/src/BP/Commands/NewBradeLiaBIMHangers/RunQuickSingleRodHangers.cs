/*
 * Defines the quick single-rod hanger command, which places one hanger on a clicked pipe, duct or
 * conduit regardless of spacing rules. RunMethod builds a QuickPlaceHanger for this command with
 * the SINGLE rule assignment and returns its result. The button shares the "Single Rod Hangers"
 * split with RunSingleRodHangers.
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
    public class RunQuickSingleRodHangers : IBIMProCommand
    {
        public string CommandName { get; } = "Quick Single Rod Hangers";

        /// <summary>
        /// The two string literals are joined into one tooltip sentence pair at initialization.
        /// </summary>
        public string ToolTip { get; } = "Quickly place a Single Rod Hanger anywhere on a pipe, duct, or conduit. " +
                                         "Click on an MEP element to instantly add a compatible hanger, regardless of standard spacing rules.";

        public string ButtonName { get; } = "Quick Single Rod Hangers";

        internal override bool RequireNetwork => false;
        internal override bool RequireJob => false;
        internal override bool RequirePackage => false;

        /// <summary>
        /// SplitName "Single Rod Hangers" matches RunSingleRodHangers, so both buttons sit in the
        /// same split. This one uses Order 1.1 against the other's 1.2, and both use the same
        /// icons.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaStackedSplitButton
        {
            ButtonName = ButtonName,
            ButtonID = Name,

            GroupName = BackpackGroup.Hangers,

            Order = 1.1,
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
            // QuickPlaceHanger is used here rather than PlaceHanger. The SINGLE assignment is the
            // same one RunSingleRodHangers passes to PlaceHanger.
            var quickSingleRodHangers = new QuickPlaceHanger(this, HangerRuleAssignment.SINGLE);
            return quickSingleRodHangers.RunMethod();
        }
    }
}
