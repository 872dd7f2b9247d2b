// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Events
{
    public class DialogBoxShowingEventArgs : EventArgs
    {
        public DialogBoxShowingEventArgs(string dialogId)
        {
            DialogId = dialogId;
        }

        public string DialogId { get; }

        /// <summary>
        /// Does nothing in this stub; in Revit this dismisses the dialog with the given result.
        /// </summary>
        public void OverrideResult(int resultCode)
        {
        }
    }

    public class TaskDialogShowingEventArgs : DialogBoxShowingEventArgs
    {
        public TaskDialogShowingEventArgs(string dialogId) : base(dialogId)
        {
        }
    }

    public class DockableFrameVisibilityChangedEventArgs : EventArgs
    {
        public DockableFrameVisibilityChangedEventArgs(DockablePaneId paneId, bool dockableFrameShown)
        {
            PaneId = paneId;
            DockableFrameShown = dockableFrameShown;
        }

        public DockablePaneId PaneId { get; }

        public bool DockableFrameShown { get; }
    }

    public class IdlingEventArgs : EventArgs
    {
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        private readonly List<ElementId> _selectedElements;

        public SelectionChangedEventArgs(ICollection<ElementId> selectedElements)
        {
            _selectedElements = new List<ElementId>(selectedElements);
        }

        public ISet<ElementId> GetSelectedElements() => new HashSet<ElementId>(_selectedElements);
    }

    public class ThemeChangedEventArgs : EventArgs
    {
    }

    public class ViewActivatedEventArgs : EventArgs
    {
        public ViewActivatedEventArgs(View previousActiveView, View currentActiveView)
        {
            PreviousActiveView = previousActiveView;
            CurrentActiveView = currentActiveView;
        }

        public View PreviousActiveView { get; }

        public View CurrentActiveView { get; }

        public Document Document => CurrentActiveView?.Document;
    }

    public class ViewActivatingEventArgs : EventArgs
    {
        public ViewActivatingEventArgs(View currentActiveView, View newActiveView)
        {
            CurrentActiveView = currentActiveView;
            NewActiveView = newActiveView;
        }

        public View CurrentActiveView { get; }

        public View NewActiveView { get; }
    }
}
