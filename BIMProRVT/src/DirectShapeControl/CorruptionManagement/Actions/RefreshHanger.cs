/*
 * Handles valid hangers and hangers with a missing transform by updating all of the given hangers
 * inside a single transaction, and returns the counts that the update produces.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Autodesk.Revit.DB;
using DirectShapeControl.DirectDockablePane.Logs;
using DirectShapeControl.Extensions;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Static;
using DirectShapeControl.Utils;
using DirectShapeControl.Utils.Updaters;
using BradeLia.Logging;
using BradeLia.Revit.Utilities;

namespace DirectShapeControl.CorruptionManagement.Actions
{
    [Export(typeof(FixHangerAction))]
    public class RefreshHanger : FixHangerAction
    {
        /// <summary>
        /// Both issues map here, so CorruptionManager picks this action for either one.
        /// </summary>
        public override List<HangerIssue> Issues => new List<HangerIssue> { HangerIssue.Valid, HangerIssue.MissedTransform };

        public override FixHangersInfo FixHangers(Document document, IEnumerable<DirectShape> hangers)
        {
            var fixHangersInfo = new FixHangersInfo();
            
            TransactionUtils.WrapInTransaction(document, () =>
            {
                // The returned object is assigned inside the transaction and replaces the empty
                // one created above.
                fixHangersInfo = hangers.UpdateHangers();
            }, Constants.Transactions.UPDATE_TRANSACTION);
            return fixHangersInfo;
        }
    }
}
