/*
 * Describes a stacked split button for trapeze hangers and, when run, starts the PlaceHanger flow
 * with the MUlTIPLE rule assignment. It follows the same pattern as the single-rod and duct
 * commands: get-only text properties fixed at construction, a new split button built from them on
 * each read of Button, and a fresh PlaceHanger per run whose result is returned unchanged.
 */
using Autodesk.Revit.Attributes;
using System;
using System.Windows;

namespace BP.Commands.NewBradeLiaBIMHangers
{
    /// <summary>
    /// Rule-based trapeze placement holding several elements per hanger.
    /// </summary>
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class RunTrapezeHangers : ObroLix.HELPERS.IBIMProCommand
    {
        public string CommandName { get; } = "Trapeze Hangers";
        public string ToolTip { get; } = "Place trapeze hangers on MEP Elements.";
        public string ButtonName { get; } = "Trapeze Hangers";
        // Overriding base properties using internal modifier
        internal override bool RequireNetwork { get { return false; } }
        internal override bool RequireJob { get { return false; } }
        internal override bool RequirePackage { get { return false; } }
        internal override BradeLia.Revit.Ribbon.BradeLiaButton Button
        {
            get
            {
                // SplitName matches ButtonName here. Order 2.2 falls between Single Rod Hangers
                // (1.2) and Duct Hangers (3.1) in this group's numbering.
                return new BradeLia.Revit.Ribbon.BradeLiaStackedSplitButton
                {
                    ButtonName = ButtonName,
                    ButtonID = Name,
                    GroupName = "New BRADELIA BIM Hangers",
                    Order = 2.2,
                    SplitName = "Trapeze Hangers",
                    // Icons light
                    SmallIcon = BradeLia.UI.Extensions.EmbeddedResource.TrapezeHangers_16.IntPtr,
                    LargeIcon = BradeLia.UI.Extensions.EmbeddedResource.TrapezeHangers_32.IntPtr,
                    // Icons dark
                    LargeDarkIcon = BradeLia.UI.Extensions.EmbeddedResource.TrapezeHangers_32_Dark.IntPtr,
                    SmallDarkIcon = BradeLia.UI.Extensions.EmbeddedResource.TrapezeHangers_16_Dark.IntPtr,
                    ToolTip = ToolTip,
                    VisibilityPredicate = () => BradeLia.Revit.Ribbon.RibbonBuilder.VisibilityDefault()
                };
            }
        }
        /// <summary>
        /// The MUlTIPLE assignment name is used as declared, with that casing.
        /// </summary>
        private protected override Autodesk.Revit.UI.Result RunMethod()
        {
            // PlaceHanger.RunMethod's result goes back to the base command as it is, so a cancel
            // or failure there is this command's result too.
            var placeHanger = new PlaceHanger(this, Rules.HangerRuleAssignment.MUlTIPLE);
            return placeHanger.RunMethod();
        }
    }
}
