/*
 * Describes a stacked split button for single-rod hangers and, when run, starts the PlaceHanger
 * flow with the SINGLE rule assignment. Its text comes from three get-only properties set once at
 * construction. Button builds a new button from them on every read, and the visibility lambda
 * defers to RibbonBuilder.VisibilityDefault each time it is evaluated.
 */
using Autodesk.Revit.Attributes;
using System;
using System.Windows;

namespace BP.Commands.NewBradeLiaBIMHangers
{
    /// <summary>
    /// Rule-based single-rod placement, unlike the quick command that skips spacing rules.
    /// </summary>
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class RunSingleRodHangers : ObroLix.HELPERS.IBIMProCommand
    {
        public string CommandName { get; } = "Single Rod Hangers";
        public string ToolTip { get; } = "Place single rod hangers on MEP Elements.";
        public string ButtonName { get; } = "Single Rod Hangers";

        // Overriding base properties using internal modifier
        internal override bool RequireNetwork { get { return false; } }
        internal override bool RequireJob { get { return false; } }
        internal override bool RequirePackage { get { return false; } }
        internal override BradeLia.Revit.Ribbon.BradeLiaButton Button
        {
            get
            {
                // ButtonName = ButtonName and ToolTip = ToolTip copy this command's values onto
                // the new button, because the left side of an object initializer always names a
                // member of the created object. Order 1.2 sits after Hanger Rules (0) and before
                // Trapeze Hangers (2.2).
                return new BradeLia.Revit.Ribbon.BradeLiaStackedSplitButton
                {
                    ButtonName = ButtonName,
                    ButtonID = Name,
                    GroupName = "New BRADELIA BIM Hangers",
                    Order = 1.2,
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

        /// <summary>
        /// Uses PlaceHanger, not QuickPlaceHanger, with the SINGLE assignment.
        /// </summary>
        private protected override Autodesk.Revit.UI.Result RunMethod()
        {
            // Passing this gives PlaceHanger the running command. The assignment value is the only
            // argument that differs from the duct and trapeze commands.
            var placeHanger = new PlaceHanger(this, Rules.HangerRuleAssignment.SINGLE);
            return placeHanger.RunMethod();
        }

    }
}
