// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.UI
{
    /// <summary>Identifies a dockable pane; two ids with the same Guid are the same pane.</summary>
    public class DockablePaneId : IEquatable<DockablePaneId>
    {
        public DockablePaneId(Guid guid)
        {
            Guid = guid;
        }

        public Guid Guid { get; }

        public bool Equals(DockablePaneId other) => other is not null && Guid == other.Guid;

        public override bool Equals(object obj) => Equals(obj as DockablePaneId);

        public override int GetHashCode() => Guid.GetHashCode();

        public static bool operator ==(DockablePaneId left, DockablePaneId right) => left is null ? right is null : left.Equals(right);

        public static bool operator !=(DockablePaneId left, DockablePaneId right) => !(left == right);
    }

    /// <summary>
    /// A pane registered through UIControlledApplication.RegisterDockablePane. The registry is the
    /// host's one list of panes, so it is kept here for every application object to read.
    /// </summary>
    public class DockablePane
    {
        private static readonly Dictionary<DockablePaneId, DockablePane> registered = new Dictionary<DockablePaneId, DockablePane>();

        private bool _isShown;

        internal DockablePane(DockablePaneId id, string title, DockablePaneProviderData data)
        {
            Id = id;
            Title = title;
            _isShown = data.VisibleByDefault;
        }

        public DockablePaneId Id { get; }

        public string Title { get; }

        /// <summary>Every pane registered so far, in the order of registration.</summary>
        public static IReadOnlyCollection<DockablePane> Registered => registered.Values;

        public bool IsShown() => _isShown;

        public void Show() => _isShown = true;

        public void Hide() => _isShown = false;

        public static bool PaneIsRegistered(DockablePaneId id) => registered.ContainsKey(id);

        public static bool PaneExists(DockablePaneId id) => registered.ContainsKey(id);

        internal static void Register(DockablePane pane) => registered[pane.Id] = pane;

        internal static DockablePane Get(DockablePaneId id) => registered.TryGetValue(id, out DockablePane pane) ? pane : null;
    }

    public class DockablePaneProviderData
    {
        public System.Windows.FrameworkElement FrameworkElement { get; set; }

        public DockablePaneState InitialState { get; set; } = new DockablePaneState();

        public bool VisibleByDefault { get; set; } = true;
    }

    public class DockablePaneState
    {
        public DockPosition DockPosition { get; set; }

        public DockablePaneId TabBehind { get; set; }
    }

    public enum DockPosition
    {
        Tabbed
    }

    public class DockablePanes
    {
        public class BuiltInDockablePanes
        {
            public static DockablePaneId ProjectBrowser { get; } = new DockablePaneId(Guid.NewGuid());

            public static DockablePaneId FabricationPartBrowser { get; } = new DockablePaneId(Guid.NewGuid());
        }
    }
}
