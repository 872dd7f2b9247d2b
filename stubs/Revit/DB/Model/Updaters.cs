// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public interface IUpdater
    {
        void Execute(UpdaterData data);

        string GetAdditionalInformation();

        ChangePriority GetChangePriority();

        UpdaterId GetUpdaterId();

        string GetUpdaterName();
    }

    public class AddInId
    {
        private readonly Guid _guid;

        public AddInId(Guid guid)
        {
            _guid = guid;
        }

        internal string Name { get; set; } = string.Empty;

        public Guid GetGUID() => _guid;

        public string GetAddInName() => Name;
    }

    /// <summary>Compares by its add-in's GUID and its own.</summary>
    public class UpdaterId : IEquatable<UpdaterId>
    {
        private readonly AddInId _addInId;
        private readonly Guid _guid;

        public UpdaterId(AddInId addInId, Guid guid)
        {
            _addInId = addInId;
            _guid = guid;
        }

        public bool Equals(UpdaterId other) => other is not null && other._guid == _guid && other._addInId?.GetGUID() == _addInId?.GetGUID();

        public override bool Equals(object obj) => Equals(obj as UpdaterId);

        public override int GetHashCode() => _guid.GetHashCode();
    }

    /// <summary>A kind of change an updater is triggered by; compares by its name.</summary>
    public class ChangeType
    {
        private readonly string _name;

        internal ChangeType(string name)
        {
            _name = name;
        }

        public override bool Equals(object obj) => obj is ChangeType other && other._name == _name;

        public override int GetHashCode() => _name.GetHashCode();
    }

    /// <summary>What an updater is handed: the document and the elements added, modified and deleted.</summary>
    public class UpdaterData
    {
        private readonly Document _document;
        private readonly ICollection<ElementId> _added;
        private readonly ICollection<ElementId> _modified;
        private readonly ICollection<ElementId> _deleted;
        private readonly ICollection<ChangeType> _changeTypes;

        internal UpdaterData(Document document, ICollection<ElementId> added, ICollection<ElementId> modified,
            ICollection<ElementId> deleted, ICollection<ChangeType> changeTypes)
        {
            _document = document;
            _added = added;
            _modified = modified;
            _deleted = deleted;
            _changeTypes = changeTypes;
        }

        public Document GetDocument() => _document;

        public ICollection<ElementId> GetAddedElementIds() => _added.ToList();

        public ICollection<ElementId> GetModifiedElementIds() => _modified.ToList();

        public ICollection<ElementId> GetDeletedElementIds() => _deleted.ToList();

        /// <summary>True when the element was added or modified by a change of the given kind.</summary>
        public bool IsChangeTriggered(ElementId elementId, ChangeType changeType) =>
            (_added.Contains(elementId) || _modified.Contains(elementId)) && _changeTypes.Contains(changeType);
    }

    /// <summary>Keeps the updaters registered and the triggers added for them.</summary>
    public static class UpdaterRegistry
    {
        private static readonly Dictionary<UpdaterId, IUpdater> _updaters = new Dictionary<UpdaterId, IUpdater>();
        private static readonly List<Trigger> _triggers = new List<Trigger>();

        /// <summary>
        /// A second registration with the same id replaces the first and isOptional is ignored;
        /// Revit throws when an updater with that id is already registered.
        /// </summary>
        public static void RegisterUpdater(IUpdater updater, bool isOptional) => _updaters[updater.GetUpdaterId()] = updater;

        public static void UnregisterUpdater(UpdaterId id)
        {
            _updaters.Remove(id);
            _triggers.RemoveAll(t => t.UpdaterId.Equals(id));
        }

        public static bool IsUpdaterRegistered(UpdaterId id) => _updaters.ContainsKey(id);

        /// <summary>Every updater registered so far, for the host program to read back.</summary>
        public static IReadOnlyCollection<IUpdater> Registered => _updaters.Values;

        /// <summary>
        /// No check is made that the updater is registered, whereas Revit throws for an
        /// unregistered updater.
        /// </summary>
        public static void AddTrigger(UpdaterId id, ElementFilter filter, ChangeType change) => _triggers.Add(new Trigger(id, null, filter, change));

        public static void AddTrigger(UpdaterId id, Document document, ElementFilter filter, ChangeType change) =>
            _triggers.Add(new Trigger(id, document, filter, change));

        public static void RemoveDocumentTriggers(UpdaterId id, Document document) =>
            _triggers.RemoveAll(t => t.UpdaterId.Equals(id) && t.Document == document);

        private class Trigger
        {
            /// <summary>
            /// The filter and the change type are not kept, so triggers here record only the
            /// updater and the document.
            /// </summary>
            internal Trigger(UpdaterId updaterId, Document document, ElementFilter filter, ChangeType change)
            {
                UpdaterId = updaterId;
                Document = document;
            }

            internal UpdaterId UpdaterId { get; }

            internal Document Document { get; }
        }
    }
}
