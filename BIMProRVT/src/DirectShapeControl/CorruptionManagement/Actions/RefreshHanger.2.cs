/*
 * Refreshes hangers with the Valid or MissedTransform issue by running HangerUtils.UpdateHangers
 * on all of them in one update transaction and returning its counts.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Autodesk.Revit.DB;
using DirectShapeControl.CorruptionManagement.Actions;
using DirectShapeControl.DirectDockablePane.Logs;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Static;
using DirectShapeControl.Utils;
using BradeLia.Revit.Utilities;

namespace DirectShapeControl.CorruptionManagement.Actions
{
    [Export(typeof(FixHangerAction))]
    public class RefreshHanger : FixHangerAction
    {
        /// <summary>
        /// A new list is built on each access to Issues.
        /// </summary>
        public override List<HangerIssue> Issues => new List<HangerIssue>()
        {
            HangerIssue.Valid,
            HangerIssue.MissedTransform,
        };
        public override FixHangersInfo FixHangers(Document document, IEnumerable<DirectShape> hangers)
        {
            var fixHangersInfo = new FixHangersInfo();
            TransactionUtils.WrapInTransaction(document, () =>
            {
                fixHangersInfo = HangerUtils.UpdateHangers(hangers);
            }, Constants.Transactions.UPDATE_TRANSACTION);

            return fixHangersInfo;
        }
    }
}
