/*
 * Defines the Create Spool ribbon command: a single button in the Spools group whose run method
 * passes the active UI document and the command itself to SpoolCreator.createSpool. The
 * DirectShapeHangerUpdater is turned off just before that call and turned back on after it,
 * whatever the outcome. The override flags ask for a job but neither a network connection nor a
 * package. The tooltip text below doubles as the command's usage help.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using DirectShapeControl.Utils.Updaters;
using ObroLix.HELPERS;
using ObroLix.ProjectManagement;
using ObroLix.Spools;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Revit.Ribbon;
using BradeLia.Revit.Utilities;
using BradeLia.UI.Extensions;
using BradeLia.XMLSettings;
using System;
using System.ComponentModel.Composition;
using System.Linq;

namespace BP.Commands.Spools
{
    /// <summary>
    /// Manual transaction and regeneration modes let the spool creator control its own transactions
    /// and regeneration.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunCreateSpool : IBIMProCommand
    {
        /// <summary>
        /// The literals are joined into one tooltip string, and each "\n\n" pair starts a new
        /// paragraph in the text the user sees.
        /// </summary>
        internal static string ToolTipDes = "The Create Spool command allows you to create spools easily within BRADELIA BIM." +
            "By selecting any elements and clicking \"Create Spool,\" BRADELIA BIM will automatically group those elements into a spool (utilizing Revit Assemblies). \n\n" +
            "If you want to add more elements to an existing spool, simply select the spool and any additional elements, then click \"Create Spool.\" Those elements will be added to the existing spool.\n\n" +
            "For additional settings related to spool creation, refer to the \"Spool Setup\" command.\n\n" +
            "How to Use:\n" +
            "1.   Select the elements you want to include in the spool.\n" +
            "2.   Activate the \"Create Spool\" command.\n" +
            "3.   BRADELIA BIM will automatically create a spool from the selected elements using native Revit Assemblies.\n" +
            "4.   To add more elements to an existing spool, select the spool and any additional elements, then click \"Create Spool.\"";

        /// <summary>
        /// Unlike Convert Spools, this command does not require a network connection, though a job
        /// is still required.
        /// </summary>
        internal override bool RequireNetwork { get { return false; } }
        internal override bool RequireJob { get { return true; } }
        internal override bool RequirePackage { get { return false; } }
        /// <summary>
        /// A new button object is built every time this property is read, and ButtonID reuses the
        /// command's Name so that the button maps back to this class.
        /// </summary>
        internal override BradeLiaButton Button
        {
            get
            {
                // This is a plain button, whereas Convert Spools and Divide Spool use the stacked
                // variant. Its Order of 1 is the lowest among the Spools buttons here, compared
                // with 4 and 4.1.
                return new BradeLiaButton
                {
                    ButtonName = "Create\nSpool",
                    ButtonID = Name,
                    GroupName = "Spools",
                    Order = 1,
                    SmallIcon = BradeLia.UI.Extensions.EmbeddedResource.CreateSpool_16.IntPtr,
                    LargeIcon = BradeLia.UI.Extensions.EmbeddedResource.CreateSpool_32.IntPtr,
                    LargeDarkIcon = BradeLia.UI.Extensions.EmbeddedResource.CreateSpool_32_Dark.IntPtr,
                    SmallDarkIcon = BradeLia.UI.Extensions.EmbeddedResource.CreateSpool_16_Dark.IntPtr,
                    ToolTip = ToolTipDes,
                    VisibilityPredicate = () => { return BradeLia.Revit.Ribbon.RibbonBuilder.VisibilityDefault(); },
                };
            }
        }

        /// <summary>
        /// Hanger updates are suspended while the spool is created. The finally block restores them
        /// even when creation throws or returns early.
        /// </summary>
        private protected override Result RunMethod()
        {
            try
            {
                // The disable call sits inside the try, so the finally block re-enables the
                // updater even if disabling itself throws.
                DirectShapeHangerUpdater.DisableUpdater();
                // The command passes itself to the creator so that shared command state, such as
                // the active document, is available there.
                return SpoolCreator.createSpool(ActiveUIDoc, this);
            }
            finally
            {
                DirectShapeHangerUpdater.EnableUpdater();
            }
        }
    }
}
