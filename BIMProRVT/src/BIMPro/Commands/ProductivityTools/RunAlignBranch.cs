/*
 * Declares four ribbon commands for the Productivity Tools group. Each one is a thin adapter: its
 * RunMethod builds the matching tool object from UIApp and ActiveUIDoc and returns that object's
 * GetResult, so the picking, the model edits and the Succeeded or Cancelled outcome all come from
 * the tool. None of the four needs a network, a job or a package. The tooltip strings carry the
 * user instructions, and their "\n" breaks lay out the "How to Use" steps. Align Branch, Match
 * Rotation and Remove Between use stacked buttons, while Match Slope to Structure uses a full-size
 * button.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using ProductivityTools_Revit.AlignBranch;
using ProductivityTools_Revit.MatchRotation;
using ProductivityTools_Revit.MatchSlopeToStructure;
using ProductivityTools_Revit.RemoveBetween;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;
using System;

namespace BIMPro.Commands.ProductivityTools
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    class RunAlignBranch : IBIMProCommand
    {
        internal override bool RequireNetwork => false;
        internal override bool RequireJob => false;
        internal override bool RequirePackage => false;
        /// <summary>
        /// The adjacent literals are joined exactly as written, and "\n\n" leaves a blank line
        /// before the numbered steps. Those steps set the pick order: the main pipe first, then the
        /// branch that gets aligned to it.
        /// </summary>
        internal static string ToolTipDes = "The \"Align Branch\" command makes it easy to align a branch pipe at a right angle to a main pipe, ensuring that they have the same slope for a smooth intersection." +
            "This command prepares the branch for easy connection to the main pipe, but does not physically connect them." +
            "It works seamlessly in both 2D and 3D views and is compatible with all MEP systems." +
            "\n\nHow to Use:\n" +
            "1. Click on the main pipe.\n" +
            "2. Then, click on the branch pipe you want to align.";

        internal override BradeLiaButton Button => new BradeLiaStackedButton
        {
            ButtonName = "Align\nBranch",
            ButtonID = Name,
            GroupName = "Productivity Tools",
            Order = 3d,
            SmallIcon = EmbeddedResource.AlignBranch_16.IntPtr,
            LargeIcon = EmbeddedResource.AlignBranch_32.IntPtr,
            LargeDarkIcon = EmbeddedResource.AlignBranch_32_Dark.IntPtr,
            SmallDarkIcon = EmbeddedResource.AlignBranch_16_Dark.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault.Invoke()
        };

        private protected override Result RunMethod()
        {
            // A new AlignBranch is built on every click, so each run starts from a fresh tool
            // object, and its GetResult is handed straight back to Revit.
            return new AlignBranch(UIApp, ActiveUIDoc).GetResult();
        }
    }
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    class RunMatchRotation : IBIMProCommand
    {
        internal override bool RequireNetwork => false;
        internal override bool RequireJob => false;
        internal override bool RequirePackage => false;
        /// <summary>
        /// The steps tell the user to pick the element to match first and then one or more elements
        /// to rotate, so the order of picks decides which element keeps its angle.
        /// </summary>
        internal static string ToolTipDes = "This feature enables you to match the rotation or angle of one element to another in Revit." +
            "It works with all MEP Revit types, such as View Crop Regions, 3D Section Boxes, and Sections in a view." +
            "This makes it simpler to precisely align and organize model elements. It also allows you to efficiently align multiple elements at once." +
            "\n\nHow to Use:\n1. Select the target element whose rotation or angle you want to match." +
            "\n2. Then, select one or multiple elements that you want to rotate to match the target element's rotation.";
        internal override BradeLiaButton Button => new BradeLiaStackedButton
        {
            ButtonName = "Match\nRotation",
            ButtonID = Name,
            GroupName = "Productivity Tools",
            Order = 4.1d,
            SmallIcon = EmbeddedResource.MatchRotation_16.IntPtr,
            LargeIcon = EmbeddedResource.MatchRotation_32.IntPtr,
            LargeDarkIcon = EmbeddedResource.MatchRotation_32_Dark.IntPtr,
            SmallDarkIcon = EmbeddedResource.MatchRotation_16_Dark.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault.Invoke()
        };

        private protected override Result RunMethod()
        {
            // As with Align Branch, the tool object owns the selection prompts and decides the
            // Result that is returned.
            return new MatchRotation(UIApp, ActiveUIDoc).GetResult();
        }
    }
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    class RunMatchSlopeToStructure : IBIMProCommand
    {
        internal override bool RequireNetwork => false;
        internal override bool RequireJob => false;
        internal override bool RequirePackage => false;
        /// <summary>
        /// The steps list the structural reference first and the MEP element second, then a choice
        /// to apply or revert the result.
        /// </summary>
        internal static string ToolTipDes = "Match Slope to Structure command allows you to align the slope of mep elements such as Pipes, Conduits, and Ducts to a target structural element (roof, beam, floor)." +
            " \n\nHow to Use:\n1. Activate the \"Match Slope to Structure\" command." +
            " \n2. Select the structure reference element." +
            " \n3. Select the target mep element." +
            " \n4. Apply or revert the result. ";
        /// <summary>
        /// This is a full-size BradeLiaButton rather than the stacked variant used by the other
        /// three commands in this group.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaButton
        {
            ButtonName = "Match Slope\nto Structure",
            ButtonID = Name,
            GroupName = "Productivity Tools",
            Order = 6d,
            SmallIcon = EmbeddedResource.MatchSlopeToStructure_16.IntPtr,
            LargeIcon = EmbeddedResource.MatchSlopeToStructure_32.IntPtr,
            LargeDarkIcon = EmbeddedResource.MatchSlopeToStructure_32_Dark.IntPtr,
            SmallDarkIcon = EmbeddedResource.MatchSlopeToStructure_16_Dark.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault.Invoke()
        };

        private protected override Result RunMethod()
        {
            // The reference and target picks happen inside MatchSlopeToStructure, and its
            // GetResult becomes the command result.
            return new MatchSlopeToStructure(UIApp, ActiveUIDoc).GetResult();
        }
    }
    /// <summary>
    /// The attributes are written fully qualified here, but they set the same Manual transaction
    /// and Manual regeneration options as the classes above.
    /// </summary>
    [Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.Regeneration(RegenerationOption.Manual)]
    class RunRemoveBetween : IBIMProCommand
    {
        internal override bool RequireNetwork => false;
        internal override bool RequireJob => false;
        internal override bool RequirePackage => false;
        /// <summary>
        /// The text tells the user that the first pick is the element that moves. Selection order
        /// therefore matters: swapping the two picks swaps which end is moved onto the other.
        /// </summary>
        internal static string ToolTipDes = "The Remove Between command allows you to remove all elements between two selected points along a run of Pipe, Conduit, or Duct." +
            "This command is similar to \"Remove Straight\" but provides more flexibility by letting you specify two elements." +
            "The tool will delete all elements between the selected points and connect the originally connected elements together." +
            "The first element you select will be moved to the target element (the second element)." +
            "\n\nHow to Use: " +
            "\n1. Select the first element along the run of Pipe, Conduit, or Duct." +
            "\n2. Select the second element along the same run." +
            "\n3. The tool will delete all elements between the two selected points and move the first element to connect with the second element.";
        internal override BradeLiaButton Button => new BradeLiaStackedButton
        {
            ButtonName = "Remove\nBetween",
            ButtonID = Name,
            GroupName = "Productivity Tools",
            Order = 3.1,
            SmallIcon = EmbeddedResource.RemoveBetween_16.IntPtr,
            LargeIcon = EmbeddedResource.RemoveBetween_32.IntPtr,
            LargeDarkIcon = EmbeddedResource.RemoveBetween_32_Dark.IntPtr,
            SmallDarkIcon = EmbeddedResource.RemoveBetween_16_Dark.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault.Invoke()
        };

        private protected override Result RunMethod()
        {
            // Deleting the elements between the picks and reconnecting the run are left to
            // RemoveBetween, whose result is returned unchanged.
            return new RemoveBetween(UIApp, ActiveUIDoc).GetResult();
        }
    }
}
