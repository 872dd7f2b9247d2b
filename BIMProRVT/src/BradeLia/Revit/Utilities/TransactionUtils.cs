/*
 * Extension methods that run an action inside a transaction suited to the document's state. Each
 * returns Uninitialized for a null, invalid or read-only document without calling the action.
 * Otherwise the transaction variants nest a sub-transaction when a transaction is already open and
 * start a named transaction when none is. They differ in whether changes are kept or always rolled
 * back, and in whether exceptions are logged and swallowed or reach the caller.
 */
using Autodesk.Revit.DB;
using BradeLia.Logging;
using System;

namespace BradeLia.Revit.Utilities
{
    internal static class TransactionUtils
    {
        internal static TransactionStatus WrapInTransactionGroup(this Document doc, Action action, string transactionGroupName)
        {
            // The null test comes first, so the property reads never run on a null document.
            if (doc == null || doc.IsValidObject == false || doc.IsReadOnly)
            {
                return TransactionStatus.Uninitialized;
            }

            using (TransactionGroup transactionGroup = new TransactionGroup(doc, transactionGroupName))
            {
                try
                {
                    // A group can start only while no transaction is open. If the caller already
                    // has one, the action runs inside it, the group stays unstarted, and the
                    // returned status is that of an unstarted group.
                    if (doc.IsModifiable == false)
                    {
                        transactionGroup.Start();
                    }

                    action.Invoke();

                    if (transactionGroup.HasStarted())
                    {
                        // Assimilate merges the transactions the action committed into a single
                        // undo entry under the group name.
                        transactionGroup.Assimilate();
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged and not rethrown, so the caller learns of it only
                    // through the returned status.
                    if (transactionGroup.HasStarted())
                    {
                        transactionGroup.RollBack();
                    }
                    Log.Instance.Error(ex);
                }
                return transactionGroup.GetStatus();
            }
        }

        internal static TransactionStatus WrapInTransaction(this Document doc, Action action, string transactionName)
        {
            if (doc == null || doc.IsValidObject == false || doc.IsReadOnly)
            {
                return TransactionStatus.Uninitialized;
            }

            TransactionStatus status;

            // An open transaction belongs to the caller, so changes go into a sub-transaction that
            // can commit or roll back without ending the caller's transaction.
            if (doc.IsModifiable)
            {
                using (SubTransaction t = new SubTransaction(doc))
                {
                    t.Start();
                    try
                    {
                        action.Invoke();
                        t.Commit();
                    }
                    catch (Exception ex)
                    {
                        // On failure only this call's changes are rolled back, and the caller's
                        // earlier changes stay in its transaction.
                        Log.Instance.Error(ex);
                        t.RollBack();
                    }

                    status = t.GetStatus();
                }
            }
            else
            {
                // With no open transaction, one named transactionName is started, committed after
                // the action, or rolled back if the action throws.
                using (Transaction t = new Transaction(doc, transactionName))
                {
                    try
                    {
                        if (doc.IsModifiable == false)
                        {
                            t.Start();
                        }

                        action.Invoke();

                        if (t.HasStarted())
                        {
                            t.Commit();
                        }
                    }
                    catch (Exception ex)
                    {
                        if (t.HasStarted())
                        {
                            t.RollBack();
                        }
                        Log.Instance.Error(ex);
                    }
                    status = t.GetStatus();
                }
            }

            return status;
        }

        /// <summary>
        /// Same branching as WrapInTransaction, but nothing is caught. An exception from the action
        /// propagates out of the using block, which disposes the open transaction or
        /// sub-transaction, and no status is returned.
        /// </summary>
        internal static TransactionStatus WrapInTransaction_NoErrorCatching(this Document doc, Action action, string transactionName)
        {
            if (doc == null || doc.IsValidObject == false || doc.IsReadOnly)
            {
                return TransactionStatus.Uninitialized;
            }

            TransactionStatus status;

            if (doc.IsModifiable)
            {
                using (SubTransaction t = new SubTransaction(doc))
                {
                    t.Start();

                        action.Invoke();
                        t.Commit();
                    

                    status = t.GetStatus();
                }
            }
            else
            {
                using (Transaction t = new Transaction(doc, transactionName))
                {
                    if (doc.IsModifiable == false)
                    {
                        t.Start();
                    }

                        action.Invoke();

                    if (t.HasStarted())
                        {
                            t.Commit();
                        }

                    status = t.GetStatus();
                }
            }

            return status;
        }

        /// <summary>
        /// Applies the action's changes and then always rolls them back, so the document ends
        /// unchanged. Anything useful must be captured by the action while the changes are in
        /// place. On success the status is RolledBack too.
        /// </summary>
        internal static TransactionStatus WrapInTransactionAndRollback(this Document doc, Action action, string transactionName)
        {
            if (doc == null || doc.IsValidObject == false || doc.IsReadOnly)
            {
                return TransactionStatus.Uninitialized;
            }

            TransactionStatus status;

            if (doc.IsModifiable)
            {
                using (SubTransaction t = new SubTransaction(doc))
                {
                    t.Start();
                    try
                    {
                        action.Invoke();
                        t.RollBack();
                    }
                    catch (Exception ex)
                    {
                        Log.Instance.Error(ex);
                        t.RollBack();
                    }

                    status = t.GetStatus();
                }
            }
            else
            {
                using (Transaction t = new Transaction(doc, transactionName))
                {
                    try
                    {
                        if (doc.IsModifiable == false)
                        {
                            t.Start();
                        }
                        
                        action.Invoke();

                        if (t.HasStarted())
                        {
                            t.RollBack();
                        }
                    }
                    catch (Exception ex)
                    {
                        if (t.HasStarted())
                        {
                            t.RollBack();
                        }
                        Log.Instance.Error(ex);
                    }
                    status = t.GetStatus();
                }
            }

            return status;
        }
    }
}
