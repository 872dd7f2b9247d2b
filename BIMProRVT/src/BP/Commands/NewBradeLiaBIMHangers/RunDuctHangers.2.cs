/*
 * Describes a stacked split button for duct hangers and, when run, starts the shared PlaceHanger
 * flow with the DUCTS rule assignment. CommandName, ToolTip and ButtonName are get-only properties
 * fixed at construction. Button reads ToolTip and ButtonName each time it builds a new button, so
 * changing their initial values changes the ribbon text.
 */
using Autodesk.Revit.Attributes;
using System;
using System.Windows;

namespace BP.Commands.NewBradeLiaBIMHangers
{
    /// <summary>
    /// Rule-based hanger placement for ducts.
    /// </summary>
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class RunDuctHangers : ObroLix.HELPERS.IBIMProCommand
    {
        public string CommandName { get; } = "Duct Hangers";
        public string ToolTip { get; } = "Place hangers on Duct Elements.";
        public string ButtonName { get; } = "Duct Hangers";

        // Overriding base properties using internal modifier
        internal override bool RequireNetwork { get { return false; } }
        internal override bool RequireJob { get { return false; } }
        internal override bool RequirePackage { get { return false; } }
        internal override BradeLia.Revit.Ribbon.BradeLiaButton Button
        {
            get
            {
                // In ButtonName = ButtonName and ToolTip = ToolTip, the left side names the new
                // button's property and the right side names this command's property, so the
                // button copies the command's text. The visibility lambda calls
                // RibbonBuilder.VisibilityDefault each time it is invoked, not once here.
                return new BradeLia.Revit.Ribbon.BradeLiaStackedSplitButton
                {
                    ButtonName = ButtonName,
                    ButtonID = Name,
                    GroupName = "New BRADELIA BIM Hangers",
                    Order = 3.1,
                    SplitName = "Duct Hangers",
                    // Icons light
                    SmallIcon = BradeLia.UI.Extensions.EmbeddedResource.DuctHangers_16.IntPtr,
                    LargeIcon = BradeLia.UI.Extensions.EmbeddedResource.DuctHangers_32.IntPtr,
                    // Icons dark
                    LargeDarkIcon = BradeLia.UI.Extensions.EmbeddedResource.DuctHangers_32_Dark.IntPtr,
                    SmallDarkIcon = BradeLia.UI.Extensions.EmbeddedResource.DuctHangers_16_Dark.IntPtr,
                    ToolTip = ToolTip,
                    VisibilityPredicate = () => BradeLia.Revit.Ribbon.RibbonBuilder.VisibilityDefault()
                };
            }
        }
        /// <summary>
        /// The same PlaceHanger flow as single and trapeze, driven by the DUCTS assignment.
        /// </summary>
        private protected override Autodesk.Revit.UI.Result RunMethod()
        {
            // A new PlaceHanger is built on each run, so nothing this command holds carries over
            // from one run to the next.
            var placeHanger = new PlaceHanger(this, Rules.HangerRuleAssignment.DUCTS);
            return placeHanger.RunMethod();
        }

    }
}
