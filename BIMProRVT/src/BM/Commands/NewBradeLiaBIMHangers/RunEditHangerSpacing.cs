/*
 * Adds an Edit Hanger Spacing command to the ribbon. When it runs, it builds a HangerSpacingUtils
 * around the active UI document and returns whatever Result RunEditSpacing reports.
 */
using System;
using Autodesk.Revit.Attributes;
using DirectShapeControl.Utils;
using ObroLix.HELPERS;
using BradeLia.Maths.Units;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;
using Autodesk.Revit.UI;
using DirectShapeModel;

namespace BM.Commands.NewBradeLiaBIMHangers
{
    ////{{AFX_COMMAND
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    //}}AFX_COMMAND
    class RunEditHangerSpacing : IBIMProCommand
    {
        #region Properties

        /// <summary>
        /// All three Require flags return false, so this command asks for no network, job or
        /// package before it runs.
        /// </summary>
        internal override bool RequireNetwork { get { return false; } }

        internal override bool RequireJob { get { return false; } }

        internal override bool RequirePackage { get { return false; } }

        public string CommandName { get; } = "Edit Hanger Spacing";

        internal override BradeLiaButton Button
        {
            get
            {
                // In the initializer, the left-hand ButtonName and ToolTip are the button's own
                // properties and the right-hand ones are this command's, so the label and tool tip
                // come from the two auto-properties further down.
                var node = new BradeLiaStackedButton()
                {
                    ButtonName = ButtonName,
                    ButtonID = this.Name,
                    GroupName = "New BRADELIA BIM Hangers",
                    Order = 6.1,
                    SmallIcon = EmbeddedResource.EditHangerSpacing_16.IntPtr,
                    LargeIcon = EmbeddedResource.EditHangerSpacing_32.IntPtr,
                    LargeDarkIcon = EmbeddedResource.EditHangerSpacing_32_Dark.IntPtr,
                    SmallDarkIcon = EmbeddedResource.EditHangerSpacing_16_Dark.IntPtr,
                    ToolTip = ToolTip,
                };
                // The lambda reads RibbonBuilder.VisibilityDefault each time the predicate is
                // evaluated, so a later reassignment of that delegate is picked up.
                node.VisibilityPredicate = () => RibbonBuilder.VisibilityDefault.Invoke();
                return node;
            }
        }

        public string ToolTip { get; } = "Edit Hanger Spacing.";

        /// <summary>
        /// The embedded newline splits the label over two lines.
        /// </summary>
        public string ButtonName { get; } = "Edit Hanger\nSpacing";

        #endregion

        #region Command methods
        private protected override Result RunMethod()
        {
            // A new HangerSpacingUtils is made on every run, and its Result goes back unchanged.
            return new HangerSpacingUtils(ActiveUIDoc).RunEditSpacing();
        }
        #endregion
    }
}
