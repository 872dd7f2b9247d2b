// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    /// <summary>
    /// What the host hands an add-in at start-up. It records the ribbon tabs and panels and the
    /// dockable panes created on it, and its events are raised by the host program through the
    /// Raise... methods.
    /// </summary>
    public class UIControlledApplication
    {
        // The host has one ribbon (Autodesk.Windows.ComponentManager.Ribbon), so its add-in panels
        // are kept for every application object alike.
        private static readonly Dictionary<string, List<RibbonPanel>> ribbonPanels = new Dictionary<string, List<RibbonPanel>>();

        public UIControlledApplication(ControlledApplication controlledApplication)
        {
            ControlledApplication = controlledApplication;
        }

        public ControlledApplication ControlledApplication { get; }

        public AddInId ActiveAddInId { get; set; }

        public IntPtr MainWindowHandle { get; set; }

        public event EventHandler<IdlingEventArgs> Idling;

        public event EventHandler<ViewActivatedEventArgs> ViewActivated;

        public event EventHandler<ViewActivatingEventArgs> ViewActivating;

        public event EventHandler<DialogBoxShowingEventArgs> DialogBoxShowing;

        public event EventHandler<ThemeChangedEventArgs> ThemeChanged;

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public event EventHandler<DockableFrameVisibilityChangedEventArgs> DockableFrameVisibilityChanged;

        /// <summary>Adds a tab of that name to the ribbon (Autodesk.Windows.ComponentManager.Ribbon).</summary>
        public void CreateRibbonTab(string tabName)
        {
            if (findTab(tabName) == null)
            {
                Autodesk.Windows.ComponentManager.Ribbon.Tabs.Add(new Autodesk.Windows.RibbonTab { Id = tabName, Name = tabName, Title = tabName });
            }
        }

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            CreateRibbonTab(tabName);
            var windowsPanel = new Autodesk.Windows.RibbonPanel
            {
                Source = new Autodesk.Windows.RibbonPanelSource { Id = $"CustomCtrl_%{tabName}%{panelName}", Title = panelName, Name = panelName }
            };
            findTab(tabName).Panels.Add(windowsPanel);

            var panel = new RibbonPanel(tabName, panelName, windowsPanel);
            if (!ribbonPanels.ContainsKey(tabName))
            {
                ribbonPanels[tabName] = new List<RibbonPanel>();
            }
            ribbonPanels[tabName].Add(panel);
            return panel;
        }

        public List<RibbonPanel> GetRibbonPanels(string tabName)
        {
            return ribbonPanels.TryGetValue(tabName, out List<RibbonPanel> panels) ? panels.ToList() : new List<RibbonPanel>();
        }

        /// <summary>Records the pane; its provider sets up the pane's content and initial state at once.</summary>
        public void RegisterDockablePane(DockablePaneId id, string title, IDockablePaneProvider provider)
        {
            var data = new DockablePaneProviderData();
            provider.SetupDockablePane(data);
            DockablePane.Register(new DockablePane(id, title, data));
        }

        /// <summary>One idle tick: the Idling handlers run, then every external event raised since the last tick.</summary>
        public void RaiseIdling(UIApplication uiApplication)
        {
            Idling?.Invoke(uiApplication, new IdlingEventArgs());
            ExternalEvent.RunPending(uiApplication);
        }

        public void RaiseViewActivated(UIApplication uiApplication, ViewActivatedEventArgs e) => ViewActivated?.Invoke(uiApplication, e);

        public void RaiseViewActivating(UIApplication uiApplication, ViewActivatingEventArgs e) => ViewActivating?.Invoke(uiApplication, e);

        public void RaiseDialogBoxShowing(UIApplication uiApplication, DialogBoxShowingEventArgs e) => DialogBoxShowing?.Invoke(uiApplication, e);

        public void RaiseThemeChanged(UIApplication uiApplication, ThemeChangedEventArgs e) => ThemeChanged?.Invoke(uiApplication, e);

        public void RaiseSelectionChanged(UIApplication uiApplication, SelectionChangedEventArgs e) => SelectionChanged?.Invoke(uiApplication, e);

        public void RaiseDockableFrameVisibilityChanged(UIApplication uiApplication, DockableFrameVisibilityChangedEventArgs e) => DockableFrameVisibilityChanged?.Invoke(uiApplication, e);

        private static Autodesk.Windows.RibbonTab findTab(string tabName)
        {
            return Autodesk.Windows.ComponentManager.Ribbon.Tabs.FirstOrDefault(tab => tab.Name == tabName);
        }
    }

    public class UIApplication
    {
        private UIDocument _activeUIDocument;

        public UIApplication(Autodesk.Revit.ApplicationServices.Application application)
        {
            Application = application;
        }

        public Autodesk.Revit.ApplicationServices.Application Application { get; }

        public UIDocument ActiveUIDocument
        {
            get => _activeUIDocument;
            set
            {
                _activeUIDocument = value;
                if (value != null)
                    value.Application = this;
            }
        }

        public AddInId ActiveAddInId { get; set; }

        public ExternalApplicationArray LoadedApplications { get; } = new ExternalApplicationArray();

        /// <summary>The registered pane with that id, or null when none is registered under it.</summary>
        public DockablePane GetDockablePane(DockablePaneId id)
        {
            return DockablePane.Get(id);
        }
    }

    public class UIDocument
    {
        private readonly List<UIView> _openViews = new List<UIView>();
        private UIApplication _application;
        private View _activeView;

        public UIDocument(Document document)
        {
            Document = document;
        }

        public Document Document { get; }

        public bool IsValidObject => true;

        /// <summary>The application this document is active in, else one for its document's application.</summary>
        public UIApplication Application
        {
            get => _application ??= new UIApplication(Document?.Application);
            internal set => _application = value;
        }

        public Selection.Selection Selection { get; } = new Selection.Selection();

        /// <summary>Setting it opens the view (see GetOpenUIViews) when it is not open yet.</summary>
        public View ActiveView
        {
            get => _activeView;
            set
            {
                _activeView = value;
                if (value != null && !_openViews.Any(uiView => uiView.ViewId == value.Id))
                    _openViews.Add(new UIView(this, value.Id));
            }
        }

        public View ActiveGraphicalView => ActiveView;

        public IList<UIView> GetOpenUIViews() => _openViews.ToList();

        public void RequestViewChange(View view) => ActiveView = view;

        public void RefreshActiveView()
        {
        }

        public void ShowElements(ICollection<ElementId> elementIds)
        {
        }

        internal void Close(UIView uiView) => _openViews.Remove(uiView);
    }

    public class UIView
    {
        private readonly UIDocument _uiDocument;

        internal UIView(UIDocument uiDocument, ElementId viewId)
        {
            _uiDocument = uiDocument;
            ViewId = viewId;
        }

        public ElementId ViewId { get; }

        public void Close() => _uiDocument.Close(this);

        public void ZoomAndCenterRectangle(XYZ viewCorner1, XYZ viewCorner2)
        {
        }

        public void ZoomToFit()
        {
        }
    }

    public enum UITheme
    {
        Light,
        Dark
    }

    public static class UIThemeManager
    {
        public static UITheme CurrentTheme { get; set; } = UITheme.Light;
    }

    /// <summary>The add-in applications the host has loaded.</summary>
    public class ExternalApplicationArray : IEnumerable
    {
        private readonly List<IExternalApplication> _applications = new List<IExternalApplication>();

        public void Append(IExternalApplication application) => _applications.Add(application);

        public IEnumerator GetEnumerator() => _applications.GetEnumerator();
    }
}
