/*
 * Extension methods that run an action inside a Revit transaction, transaction group or
 * sub-transaction and report the resulting TransactionStatus. Each returns Uninitialized at once
 * for a null, invalid or read-only document. If the document is already modifiable, meaning a
 * transaction is open, the transaction variants nest a SubTransaction; otherwise they open their
 * own Transaction. The variants differ at the end: commit with logging, commit with no catching,
 * or always roll back.
 */
using BradeLia.Logging;
using System;

namespace BradeLia.Revit.Utilities
{
    internal static class TransactionUtils
    {
        /// <summary>
        /// Gathers the transactions the action opens into one undo step. When the document is
        /// already modifiable, the group is never started, the action runs on its own, and the
        /// status returned is that of the unstarted group.
        /// </summary>
        internal static Autodesk.Revit.DB.TransactionStatus WrapInTransactionGroup(this Autodesk.Revit.DB.Document doc, System.Action action, string transactionGroupName)
        {
            if (doc == null || !doc.IsValidObject || doc.IsReadOnly)
                return Autodesk.Revit.DB.TransactionStatus.Uninitialized;

            using (Autodesk.Revit.DB.TransactionGroup trans = new Autodesk.Revit.DB.TransactionGroup(doc, transactionGroupName))
            {
                try
                {
                    if (!doc.IsModifiable)
                        trans.Start();

                    action.Invoke();

                    if (trans.HasStarted())
                        trans.Assimilate();
                }
                catch (Exception e)
                {
                    // Exceptions are logged and swallowed; the caller sees them only through the
                    // returned status.
                    if (trans.HasStarted())
                        trans.RollBack();
                    BradeLia.Logging.Log.Instance.Error(e);
                }

                return trans.GetStatus();
            }
        }

        internal static Autodesk.Revit.DB.TransactionStatus WrapInTransaction(this Autodesk.Revit.DB.Document doc, System.Action action, string transactionName)
        {
            if (doc == null || !doc.IsValidObject || doc.IsReadOnly)
                return Autodesk.Revit.DB.TransactionStatus.Uninitialized;
            // A modifiable document already has an open transaction, and Revit does not allow
            // starting a second Transaction there, so a SubTransaction is nested instead; it takes
            // no name.
            if (doc.IsModifiable)
            {
                using (Autodesk.Revit.DB.SubTransaction trans = new Autodesk.Revit.DB.SubTransaction(doc))
                {
                    trans.Start();

                    try
                    {
                        action.Invoke();

                        trans.Commit();
                    }
                    catch (Exception e)
                    {
                        BradeLia.Logging.Log.Instance.Error(e);

                        // This rollback undoes only the sub-transaction's changes; the enclosing
                        // transaction stays open.
                        trans.RollBack();
                    }

                    return trans.GetStatus();
                }
            }
            else
            {
                using (Autodesk.Revit.DB.Transaction trans = new Autodesk.Revit.DB.Transaction(doc, transactionName))
                {
                    try
                    {
                        if (!doc.IsModifiable)
                            trans.Start();

                        action.Invoke();

                        if (trans.HasStarted())
                            trans.Commit();
                    }
                    catch (Exception e)
                    {
                        // A failed action is logged and rolled back, so the returned status is
                        // RolledBack rather than Committed.
                        if (trans.HasStarted())
                            trans.RollBack();

                        BradeLia.Logging.Log.Instance.Error(e);
                    }
                    return trans.GetStatus();
                }
            }
        }

        /// <summary>
        /// Takes the same paths as WrapInTransaction but with no catch: an exception from the
        /// action goes to the caller, and the using block disposes the started transaction without
        /// committing it.
        /// </summary>
        internal static Autodesk.Revit.DB.TransactionStatus WrapInTransaction_NoErrorCatching(this Autodesk.Revit.DB.Document doc, System.Action action, string transactionName)
        {
            if (doc == null || !doc.IsValidObject || doc.IsReadOnly)
                return Autodesk.Revit.DB.TransactionStatus.Uninitialized;
            if (doc.IsModifiable)
            {
                using (Autodesk.Revit.DB.SubTransaction trans = new Autodesk.Revit.DB.SubTransaction(doc))
                {
                    trans.Start();

                    action.Invoke();

                    trans.Commit();

                    return trans.GetStatus();
                }
            }
            else
            {
                using (Autodesk.Revit.DB.Transaction trans = new Autodesk.Revit.DB.Transaction(doc, transactionName))
                {
                    if (!doc.IsModifiable)
                        trans.Start();

                    action.Invoke();

                    if (trans.HasStarted())
                        trans.Commit();

                    return trans.GetStatus();
                }
            }
        }

        /// <summary>
        /// Runs the action and then rolls back whether it succeeds or throws, so its changes never
        /// persist in the model.
        /// </summary>
        internal static Autodesk.Revit.DB.TransactionStatus WrapInTransactionAndRollback(this Autodesk.Revit.DB.Document doc, System.Action action, string transactionName)
        {
            if (doc == null || !doc.IsValidObject || doc.IsReadOnly)
                return Autodesk.Revit.DB.TransactionStatus.Uninitialized;

            if (doc.IsModifiable)
            {
                using (Autodesk.Revit.DB.SubTransaction trans = new Autodesk.Revit.DB.SubTransaction(doc))
                {
                    trans.Start();

                    try
                    {
                        action.Invoke();
                        // This rollback also runs on success, so any result has to be read inside
                        // the action, before this line.
                        trans.RollBack();
                    }
                    catch (Exception e)
                    {
                        BradeLia.Logging.Log.Instance.Error(e);
                        trans.RollBack();
                    }
                    return trans.GetStatus();
                }
            }
            else
            {
                using (Autodesk.Revit.DB.Transaction trans = new Autodesk.Revit.DB.Transaction(doc, transactionName))
                {
                    try
                    {
                        if (!doc.IsModifiable)
                            trans.Start();

                        action.Invoke();

                        if (trans.HasStarted())
                            trans.RollBack();
                    }
                    catch (Exception e)
                    {
                        if (trans.HasStarted())
                            trans.RollBack();

                        BradeLia.Logging.Log.Instance.Error(e);
                    }

                    return trans.GetStatus();
                }
            }
        }
    }
}
