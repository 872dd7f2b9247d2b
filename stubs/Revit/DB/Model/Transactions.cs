// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
using System;

namespace Autodesk.Revit.DB
{
    /// <summary>What Transaction, TransactionGroup and SubTransaction share: the status they pass through.</summary>
    public abstract class TransactionBase : IDisposable
    {
        private TransactionStatus _status = TransactionStatus.Uninitialized;

        private protected TransactionBase(Document document, string name)
        {
            Document = document;
            Name = name;
        }

        internal Document Document { get; }

        internal string Name { get; set; }

        /// <summary>False once disposed.</summary>
        public bool IsValidObject { get; private set; } = true;

        public TransactionStatus GetStatus() => _status;

        public string GetName() => Name;

        public bool HasStarted() => _status != TransactionStatus.Uninitialized;

        public bool HasEnded() => _status == TransactionStatus.Committed || _status == TransactionStatus.RolledBack;

        public TransactionStatus Start()
        {
            if (_status == TransactionStatus.Started)
                throw new InvalidOperationException("The transaction has already been started.");
            _status = TransactionStatus.Started;
            OnStarted();
            return _status;
        }

        public TransactionStatus Start(string name)
        {
            Name = name;
            return Start();
        }

        public TransactionStatus Commit() => End(TransactionStatus.Committed);

        public TransactionStatus RollBack() => End(TransactionStatus.RolledBack);

        private protected TransactionStatus End(TransactionStatus status)
        {
            if (_status != TransactionStatus.Started)
                throw new InvalidOperationException("The transaction has not been started.");
            _status = status;
            OnEnded();
            return _status;
        }

        private protected virtual void OnStarted()
        {
        }

        private protected virtual void OnEnded()
        {
        }

        /// <summary>A transaction still open when disposed is rolled back.</summary>
        public void Dispose()
        {
            if (_status == TransactionStatus.Started)
                RollBack();
            IsValidObject = false;
        }
    }

    /// <summary>While started, the document is modifiable.</summary>
    public class Transaction : TransactionBase
    {
        public Transaction(Document document) : base(document, string.Empty) { }

        public Transaction(Document document, string name) : base(document, name) { }

        /// <summary>
        /// Starting with an empty name succeeds in this stub; Revit throws when a Transaction
        /// without a name is started.
        /// </summary>
        private protected override void OnStarted()
        {
            if (Document.OpenTransactions++ == 0)
                Document.BeginChanges();
        }

        private protected override void OnEnded()
        {
            if (--Document.OpenTransactions == 0 && GetStatus() == TransactionStatus.Committed)
                Document.CommitChanges(Name);
        }
    }

    /// <summary>
    /// Rolling back a group here only changes its status and undoes nothing, unlike Revit, which
    /// undoes every transaction committed inside the group.
    /// </summary>
    public class TransactionGroup : TransactionBase
    {
        public TransactionGroup(Document document) : base(document, string.Empty) { }

        public TransactionGroup(Document document, string name) : base(document, name) { }

        /// <summary>Ends the group as one committed undo entry.</summary>
        public TransactionStatus Assimilate() => End(TransactionStatus.Committed);
    }

    /// <summary>
    /// This stub needs no enclosing open Transaction and does not touch the document, so its
    /// RollBack undoes nothing; Revit requires an open transaction and undoes the sub-transaction's
    /// changes.
    /// </summary>
    public class SubTransaction : TransactionBase
    {
        public SubTransaction(Document document) : base(document, string.Empty) { }
    }
}
