/*
 * Strips colors from a set of elements in one Revit transaction. The set is the current selection,
 * or the active view's elements when nothing is selected, and it is passed with the active view to
 * GraphicUtils_Revit.Strip. The button sits in the Spools group's Colors split beside the other
 * color commands. Every outcome returns Succeeded, including an empty set and a failed strip.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using BradeLia.Logging;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;
using Revit_Core.Utilities;
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;

namespace BP.Commands.Spools
{
    /// <summary>
    /// Removes applied spool or system colors from the selected elements, or from the active view's
    /// elements when nothing is selected.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunStripColors : IBIMProCommand
    {
        internal static string ToolTipDes = "The Strip Colors command allows you to remove any Spool Colors or System Colors applied by BRADELIA BIM. This command is useful for resetting the visual appearance of your MEP elements to their original state.\n\nHow to Use:\n1.   Activate the \"Strip Colors\" command.\n2.   The tool will automatically remove all Spool Colors and System Colors applied by BRADELIA BIM from the MEP elements.";

        /// <summary>
        /// All three requirement flags are false, matching the other color commands in this group.
        /// </summary>
        internal override bool RequireNetwork => false;
        internal override bool RequireJob => false;
        internal override bool RequirePackage => false;
        /// <summary>
        /// A new button object is built each time this property is read.
        /// </summary>
        internal override BradeLia.Revit.Ribbon.BradeLiaButton Button
        {
            get
            {
                // Order 5.3 is the same value RunColorServices uses in the Colors split, and the
                // icons are the ones Show Spooled uses.
                BradeLiaButton SButton = new BradeLiaStackedSplitButton()
                {
                    ButtonName = "Strip Colors",
                    ButtonID = Name,
                    GroupName = "Spools",
                    SplitName = "Colors",
                    Order = 5.3,
                    SmallIcon = EmbeddedResource.IsSpooled32_Variation.IntPtr,
                    LargeIcon = EmbeddedResource.IsSpooled32.IntPtr,
                    LargeDarkIcon = EmbeddedResource.IsSpooled32_Dark.IntPtr,
                    SmallDarkIcon = EmbeddedResource.IsSpooled32_Dark_Variation.IntPtr,
                    ToolTip = ToolTipDes,
                    VisibilityPredicate = () => RibbonBuilder.VisibilityDefault(),
                };

                return SButton;
            }
        }
        private protected override Result RunMethod()
        {

            // RunColorServices passes false for the first flag, but this call passes true. What
            // the flags change in the returned list is decided inside the helper.
            List<Element> _selectedElements = ObroLix.HELPERS.Selections.GetSelectedOrActiveViewElements(ActiveUIDoc, true, false);

            // An empty selection or view ends the command early with a message and starts no
            // transaction.
            if (_selectedElements.Count == 0)
            {
                _ = TaskDialog.Show("No Valid Elements", $"No Valid Elements in Selection or View.  Adjust your Selection or Active View and try again.");
                return Result.Succeeded;
            }

            /** Strip the colors **/
            List<ElementId> uncoloredElements = new List<ElementId>();
            // Revit only allows view graphic changes inside an open transaction, so Strip must run
            // between Start and Commit.
            using (Transaction tG = new Transaction(ActiveUIDoc.Document, "Strip Colors"))
            {
                tG.Start();
                try
                {
                    // Commit is reached only if Strip returns without throwing. A throw skips it,
                    // and the catch rolls back the whole transaction.
                    uncoloredElements = GraphicUtils_Revit.Strip(ActiveUIDoc.Document.ActiveView, _selectedElements);
                    _ = tG.Commit();

                }
                catch (Exception ex)
                {
                    _ = tG.RollBack();
                    // The result list is not read after this point; a failure only rolls back and
                    // logs, and the command still returns Succeeded.
                    uncoloredElements = null;
                    Log.Instance.Error(ex);
                }
            }

            return Result.Succeeded;
        }
    }
}
