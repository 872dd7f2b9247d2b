// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Events
{
    /// <summary>
    /// Only TransactionCommitted exists in this stub; Revit's UndoOperation also has values for
    /// undone and redone transactions.
    /// </summary>
    public enum UndoOperation { TransactionCommitted }

    /// <summary>The event arguments that name a document.</summary>
    public class RevitAPIPostDocEventArgs : EventArgs
    {
        internal RevitAPIPostDocEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }

    public class ApplicationInitializedEventArgs : EventArgs
    {
    }

    public class DocumentChangedEventArgs : EventArgs
    {
        private readonly Document _document;
        private readonly ICollection<ElementId> _added;
        private readonly ICollection<ElementId> _modified;
        private readonly ICollection<ElementId> _deleted;
        private readonly IList<string> _transactionNames;

        internal DocumentChangedEventArgs(Document document, ICollection<ElementId> added, ICollection<ElementId> modified,
            ICollection<ElementId> deleted, IList<string> transactionNames, UndoOperation operation)
        {
            _document = document;
            _added = added;
            _modified = modified;
            _deleted = deleted;
            _transactionNames = transactionNames;
            Operation = operation;
        }

        public UndoOperation Operation { get; }

        public Document GetDocument() => _document;

        public ICollection<ElementId> GetAddedElementIds() => _added.ToList();

        public ICollection<ElementId> GetModifiedElementIds() => _modified.ToList();

        /// <summary>The modified elements that pass the filter.</summary>
        public ICollection<ElementId> GetModifiedElementIds(ElementFilter filter) =>
            _modified.Where(id => _document.GetElement(id) is Element element && filter.PassesFilter(element)).ToList();

        public ICollection<ElementId> GetDeletedElementIds() => _deleted.ToList();

        public IList<string> GetTransactionNames() => _transactionNames.ToList();
    }

    public class DocumentClosingEventArgs : RevitAPIPostDocEventArgs
    {
        internal DocumentClosingEventArgs(Document document) : base(document) { }
    }

    public class DocumentCreatedEventArgs : RevitAPIPostDocEventArgs
    {
        internal DocumentCreatedEventArgs(Document document) : base(document) { }
    }

    public class DocumentOpenedEventArgs : RevitAPIPostDocEventArgs
    {
        internal DocumentOpenedEventArgs(Document document) : base(document) { }
    }

    public class DocumentSavedAsEventArgs : RevitAPIPostDocEventArgs
    {
        internal DocumentSavedAsEventArgs(Document document) : base(document) { }
    }

    public class DocumentSavedEventArgs : RevitAPIPostDocEventArgs
    {
        internal DocumentSavedEventArgs(Document document) : base(document) { }
    }

    public class DocumentSavingAsEventArgs : RevitAPIPostDocEventArgs
    {
        internal DocumentSavingAsEventArgs(Document document) : base(document) { }
    }

    public class DocumentSavingEventArgs : RevitAPIPostDocEventArgs
    {
        internal DocumentSavingEventArgs(Document document) : base(document) { }
    }

    public class DocumentSynchronizedWithCentralEventArgs : RevitAPIPostDocEventArgs
    {
        internal DocumentSynchronizedWithCentralEventArgs(Document document) : base(document) { }
    }

    public class DocumentSynchronizingWithCentralEventArgs : RevitAPIPostDocEventArgs
    {
        internal DocumentSynchronizingWithCentralEventArgs(Document document) : base(document) { }
    }

    public class FailuresProcessingEventArgs : EventArgs
    {
        private readonly FailuresAccessor _failuresAccessor;

        internal FailuresProcessingEventArgs(FailuresAccessor failuresAccessor)
        {
            _failuresAccessor = failuresAccessor;
        }

        public FailuresAccessor GetFailuresAccessor() => _failuresAccessor;

        /// <summary>
        /// The result is dropped in this stub; in Revit it tells the host how to go on after the
        /// failures are processed.
        /// </summary>
        public void SetProcessingResult(FailureProcessingResult result)
        {
        }
    }
}
