/*
 * Defines the ribbon command for placing hangers on ducts. RunMethod creates a PlaceHanger for
 * this command with the DUCTS rule assignment and returns its result. The button is a stacked
 * split button in the hangers group. Its label and tooltip come from the instance properties
 * below.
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
    public class RunDuctHangers : IBIMProCommand
    {
        /// <summary>
        /// Instance property, unlike the static ToolTipDes strings used by several other commands
        /// here.
        /// </summary>
        public string CommandName { get; } = "Duct Hangers";

        public string ToolTip { get; } = "Place hangers on Duct Elements.";

        public string ButtonName { get; } = "Duct Hangers";

        internal override bool RequireNetwork => false;
        internal override bool RequireJob => false;
        internal override bool RequirePackage => false;

        /// <summary>
        /// The SplitName "Duct Hangers" names the split this button joins. ButtonName and ToolTip
        /// are read from the instance properties, so changing those properties changes the ribbon
        /// text.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaStackedSplitButton
        {
            ButtonName = ButtonName,
            ButtonID = Name,

            GroupName = BackpackGroup.Hangers,

            Order = 3.1,
            SplitName = "Duct Hangers",

            SmallIcon = EmbeddedResource.DuctHangers_16.IntPtr,
            LargeIcon = EmbeddedResource.DuctHangers_32.IntPtr,
            LargeDarkIcon = EmbeddedResource.DuctHangers_32_Dark.IntPtr,
            SmallDarkIcon = EmbeddedResource.DuctHangers_16_Dark.IntPtr,

            ToolTip = ToolTip,
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault()
        };

        // This method is invoked by the base class and should contain all our main logic
        private protected override Result RunMethod()
        {
            // The DUCTS assignment is what separates this command from RunSingleRodHangers and
            // RunTrapezeHangers, which build PlaceHanger with SINGLE and MUlTIPLE.
            var placing = new PlaceHanger(this, HangerRuleAssignment.DUCTS);
            return placing.RunMethod();
        }
    }
}
