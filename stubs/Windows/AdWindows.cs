// Stand-in for the CAD host's ribbon library (Autodesk.Windows, not the library itself): written from the plug-in's callers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows.Media;

namespace Autodesk.Windows
{
    /// <summary>
    /// The host's one ribbon. Tabs and panels are kept as they are added, by the host (see
    /// Autodesk.Revit.UI.UIControlledApplication) or by the plug-in.
    /// </summary>
    public static class ComponentManager
    {
        public static RibbonControl Ribbon { get; } = new RibbonControl();

        public static InfoCenterPaletteManager InfoCenterPaletteManager { get; } = new InfoCenterPaletteManager();

        public static event EventHandler<UIElementActivatedEventArgs> UIElementActivated;

        /// <summary>Lets the host program report a click on a ribbon item.</summary>
        public static void RaiseUIElementActivated(RibbonItem item)
        {
            UIElementActivated?.Invoke(null, new UIElementActivatedEventArgs(item));
        }
    }

    public class InfoCenterPaletteManager
    {
        /// <summary>No balloon is drawn here: its category and title go to the console.</summary>
        public void ShowBalloon(Autodesk.Internal.InfoCenter.ResultItem resultItem)
        {
            Console.WriteLine($"[Balloon] {resultItem?.Category}: {resultItem?.Title}");
        }
    }

    public class RibbonControl
    {
        public ObservableCollection<RibbonTab> Tabs { get; } = new ObservableCollection<RibbonTab>();

        public bool IsPanelEnabled { get; set; } = true;
    }

    /// <summary>A ribbon tab; a change of Title, IsActive or IsVisible is reported through PropertyChanged.</summary>
    public class RibbonTab : INotifyPropertyChanged
    {
        private string _title;
        private bool _isActive;
        private bool _isVisible = true;

        public RibbonTab()
        {
            Panels.CollectionChanged += (sender, e) =>
            {
                if (e.NewItems == null)
                    return;
                foreach (RibbonPanel panel in e.NewItems)
                    panel.Tab = this;
            };
        }

        public string Id { get; set; }

        public string Name { get; set; }

        public string Title
        {
            get => _title;
            set => Set(ref _title, value);
        }

        public bool IsActive
        {
            get => _isActive;
            set => Set(ref _isActive, value);
        }

        public bool IsVisible
        {
            get => _isVisible;
            set => Set(ref _isVisible, value);
        }

        public ObservableCollection<RibbonPanel> Panels { get; } = new ObservableCollection<RibbonPanel>();

        public event PropertyChangedEventHandler PropertyChanged;

        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class RibbonPanel
    {
        private bool _isVisible = true;

        public RibbonPanelSource Source { get; set; }

        public RibbonTab Tab { get; internal set; }

        public bool IsEnabled { get; set; } = true;

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (_isVisible == value)
                    return;
                _isVisible = value;
                IsVisibleChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler IsVisibleChanged;

        /// <summary>
        /// The item of this panel with the given id; with searchInSubPanels also the items of its
        /// rows and of its split buttons. Null when none has it.
        /// </summary>
        public RibbonItem FindItem(string id, bool searchInSubPanels)
        {
            return Source == null ? null : find(Source.Items, id, searchInSubPanels);
        }

        private static RibbonItem find(IEnumerable<RibbonItem> items, string id, bool searchInSubPanels)
        {
            foreach (RibbonItem item in items)
            {
                if (item.Id == id)
                    return item;
                if (!searchInSubPanels)
                    continue;
                RibbonItem found = null;
                if (item is RibbonRowPanel row && row.Source != null)
                    found = find(row.Source.Items, id, true);
                else if (item is RibbonButton button)
                    found = find(button.SubItems, id, true);
                if (found != null)
                    return found;
            }
            return null;
        }
    }

    public class RibbonPanelSource
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string UID { get; set; }

        public object Tag { get; set; }

        public ICommand DialogLauncher { get; set; }

        public bool IsSlideOutPanelVisible { get; set; }

        public ObservableCollection<RibbonItem> Items { get; } = new ObservableCollection<RibbonItem>();
    }

    public class RibbonSubPanelSource : RibbonPanelSource
    {
    }

    public class RibbonItem
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Text { get; set; }

        public object ToolTip { get; set; }

        public ImageSource Image
        {
            get => (ImageSource)ImageValue;
            set => ImageValue = value;
        }

        public ImageSource LargeImage
        {
            get => (ImageSource)LargeImageValue;
            set => LargeImageValue = value;
        }

        // The images are kept untyped, so that the host can copy them where the WPF assemblies
        // are absent (see Autodesk.Revit.UI.RibbonButton).
        internal object ImageValue { get; set; }

        internal object LargeImageValue { get; set; }

        public bool ShowText { get; set; }

        public bool ShowImage { get; set; }

        public RibbonItemSize Size { get; set; }

        public RibbonItemResizeStyles ResizeStyle { get; set; }

        public RibbonItemGroupLocation GroupLocation { get; set; }

        public bool IsEnabled { get; set; } = true;

        public bool IsVisible { get; set; } = true;

        public bool IsCheckable { get; set; }

        public bool AllowInStatusBar { get; set; }

        public bool AllowInToolBar { get; set; }

        public double Height { get; set; }

        public double Width { get; set; }

        public double MinHeight { get; set; }

        public double MinWidth { get; set; }
    }

    public class RibbonButton : RibbonItem
    {
        // Kept boxed, so that a button can be made where the WPF assemblies are absent (the
        // orientation's enum type lives in one of them).
        private object _orientation;

        public ICommand CommandHandler { get; set; }

        public System.Windows.Controls.Orientation Orientation
        {
            get => _orientation == null ? default : (System.Windows.Controls.Orientation)_orientation;
            set => _orientation = value;
        }

        /// <summary>The buttons listed under a split or pulldown button.</summary>
        internal List<RibbonItem> SubItems { get; } = new List<RibbonItem>();
    }

    public class RibbonLabel : RibbonItem
    {
    }

    public class RibbonSeparator : RibbonItem
    {
        public RibbonSeparatorStyle SeparatorStyle { get; set; }
    }

    public class RibbonRowBreak : RibbonItem
    {
    }

    public class RibbonRowPanel : RibbonItem
    {
        public RibbonSubPanelSource Source { get; set; }
    }

    public class RibbonToolTip
    {
        public string Title { get; set; }

        public object Content { get; set; }
    }

    public enum RibbonItemSize
    {
        Standard,
        Large
    }

    public enum RibbonItemGroupLocation
    {
        Single
    }

    [Flags]
    public enum RibbonItemResizeStyles
    {
        HideText = 1
    }

    public enum RibbonSeparatorStyle
    {
        Invisible,
        Spacer
    }

    public class UIElementActivatedEventArgs : EventArgs
    {
        public UIElementActivatedEventArgs(RibbonItem item)
        {
            Item = item;
        }

        public RibbonItem Item { get; }
    }
}
