/*
 * Defines the trapeze hanger command. RunMethod creates a PlaceHanger for this command with the
 * MUlTIPLE rule assignment and returns its result. The button is a stacked split button in the
 * hangers group, with its label and tooltip read from the instance properties.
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
    public class RunTrapezeHangers : IBIMProCommand
    {
        public string CommandName { get; } = "Trapeze Hangers";

        public string ToolTip { get; } = "Place trapeze hangers on MEP Elements.";

        public string ButtonName { get; } = "Trapeze Hangers";

        internal override bool RequireNetwork => false;
        internal override bool RequireJob => false;
        internal override bool RequirePackage => false;

        /// <summary>
        /// SplitName "Trapeze Hangers" and Order 2.2 place this button within the hangers group.
        /// ButtonName and ToolTip come from the instance properties.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaStackedSplitButton
        {
            ButtonName = ButtonName,
            ButtonID = Name,

            GroupName = BackpackGroup.Hangers,

            Order = 2.2,
            SplitName = "Trapeze Hangers",

            SmallIcon = EmbeddedResource.TrapezeHangers_16.IntPtr,
            LargeIcon = EmbeddedResource.TrapezeHangers_32.IntPtr,
            LargeDarkIcon = EmbeddedResource.TrapezeHangers_32_Dark.IntPtr,
            SmallDarkIcon = EmbeddedResource.TrapezeHangers_16_Dark.IntPtr,

            ToolTip = ToolTip,
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault()
        };

        // This method is invoked by the base class and should contain all our main logic
        private protected override Result RunMethod()
        {
            // MUlTIPLE is the assignment this command passes; the duct and single-rod commands
            // give PlaceHanger DUCTS and SINGLE for the same call.
            var placing = new PlaceHanger(this, HangerRuleAssignment.MUlTIPLE);
            return placing.RunMethod();
        }
    }
}
