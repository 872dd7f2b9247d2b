// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Autodesk.Revit.UI
{
    /// <summary>
    /// A panel of an add-in tab. Each item added to it is also put on the ribbon library's panel
    /// (Autodesk.Windows) under the id "CustomCtrl_%CustomCtrl_%{tab}%{panel}%{item}", where the
    /// plug-in looks it up again.
    /// </summary>
    public class RibbonPanel
    {
        private readonly List<RibbonItem> _items = new List<RibbonItem>();

        internal RibbonPanel(string tabName, string name, Autodesk.Windows.RibbonPanel windowsPanel)
        {
            TabName = tabName;
            Name = name;
            WindowsPanel = windowsPanel;
        }

        public string Name { get; }

        internal string TabName { get; }

        internal Autodesk.Windows.RibbonPanel WindowsPanel { get; }

        public bool Visible
        {
            get => WindowsPanel.IsVisible;
            set => WindowsPanel.IsVisible = value;
        }

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            RibbonItem item = createItem(itemData);
            _items.Add(item);
            WindowsPanel.Source.Items.Add(item.WindowsItem);
            return item;
        }

        /// <summary>
        /// Each item is added to the panel on its own, one after the other; Revit stacks the two or
        /// three items one above the other in a single column.
        /// </summary>
        public IList<RibbonItem> AddStackedItems(RibbonItemData item1, RibbonItemData item2)
        {
            return new List<RibbonItem> { AddItem(item1), AddItem(item2) };
        }

        public IList<RibbonItem> AddStackedItems(RibbonItemData item1, RibbonItemData item2, RibbonItemData item3)
        {
            return new List<RibbonItem> { AddItem(item1), AddItem(item2), AddItem(item3) };
        }

        public IList<RibbonItem> GetItems()
        {
            return _items.ToList();
        }

        private RibbonItem createItem(RibbonItemData itemData)
        {
            string id = $"CustomCtrl_%CustomCtrl_%{TabName}%{Name}%{itemData.Name}";
            switch (itemData)
            {
                case SplitButtonData splitData:
                    return new SplitButton(splitData, id);
                case PulldownButtonData pulldownData:
                    return new PulldownButton(pulldownData, id);
                case PushButtonData pushData:
                    return new PushButton(pushData, id);
                default:
                    return new RibbonItem(itemData, id);
            }
        }
    }

    /// <summary>
    /// An item on an add-in panel. Its text, images, visibility and enabled state are those of its
    /// item in the ribbon library (Autodesk.Windows), so a change made through either is seen by both.
    /// </summary>
    public class RibbonItem
    {
        private string _toolTip;

        internal RibbonItem(RibbonItemData itemData, string id)
        {
            Name = itemData.Name;
            WindowsItem = new Autodesk.Windows.RibbonButton { Id = id, Name = itemData.Name, ShowText = true, ShowImage = true };
            ItemText = itemData.Text;
            ToolTip = itemData.ToolTip;
        }

        public string Name { get; }

        internal Autodesk.Windows.RibbonButton WindowsItem { get; }

        public string ItemText
        {
            get => WindowsItem.Text;
            set => WindowsItem.Text = value;
        }

        public string ToolTip
        {
            get => _toolTip;
            set
            {
                _toolTip = value;
                WindowsItem.ToolTip = value;
            }
        }

        public bool Visible
        {
            get => WindowsItem.IsVisible;
            set => WindowsItem.IsVisible = value;
        }
    }

    public class RibbonButton : RibbonItem
    {
        internal RibbonButton(ButtonData buttonData, string id) : base(buttonData, id)
        {
            WindowsItem.ImageValue = buttonData.ImageValue;
            WindowsItem.LargeImageValue = buttonData.LargeImageValue;
        }

        public ImageSource Image
        {
            get => (ImageSource)WindowsItem.ImageValue;
            set => WindowsItem.ImageValue = value;
        }

        public ImageSource LargeImage
        {
            get => (ImageSource)WindowsItem.LargeImageValue;
            set => WindowsItem.LargeImageValue = value;
        }
    }

    public class PushButton : RibbonButton
    {
        /// <summary>
        /// The data's AvailabilityClassName is not carried over to the button; Revit's PushButton
        /// keeps it to decide when the button is available.
        /// </summary>
        internal PushButton(PushButtonData pushButtonData, string id) : base(pushButtonData, id)
        {
            AssemblyName = pushButtonData.AssemblyName;
            ClassName = pushButtonData.ClassName;
        }

        public string AssemblyName { get; }

        public string ClassName { get; }
    }

    /// <summary>
    /// A button with a list of push buttons under it; each of them is also put under this button's
    /// item in the ribbon library, with the id "CustomCtrl_%CustomCtrl_%CustomCtrl_%{tab}%{panel}%{this}%{button}".
    /// </summary>
    public class PulldownButton : RibbonButton
    {
        private readonly List<PushButton> _items = new List<PushButton>();
        private readonly string _subItemIdPrefix;

        internal PulldownButton(PulldownButtonData pulldownButtonData, string id) : base(pulldownButtonData, id)
        {
            _subItemIdPrefix = "CustomCtrl_%" + id + "%";
        }

        public PushButton AddPushButton(PushButtonData buttonData)
        {
            PushButton pushButton = new PushButton(buttonData, _subItemIdPrefix + buttonData.Name);
            _items.Add(pushButton);
            WindowsItem.SubItems.Add(pushButton.WindowsItem);
            return pushButton;
        }

        public IList<PushButton> GetItems()
        {
            return _items.ToList();
        }
    }

    public class SplitButton : PulldownButton
    {
        internal SplitButton(SplitButtonData splitButtonData, string id) : base(splitButtonData, id)
        {
        }
    }

    public class RibbonItemData
    {
        internal RibbonItemData(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public string Text { get; set; }

        public string ToolTip { get; set; }
    }

    public class ButtonData : RibbonItemData
    {
        internal ButtonData(string name, string text) : base(name)
        {
            Text = text;
        }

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

        // Kept untyped, so that a button can be made from this data where the WPF assemblies are
        // absent.
        internal object ImageValue { get; set; }

        internal object LargeImageValue { get; set; }
    }

    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text)
        {
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string AssemblyName { get; set; }

        public string ClassName { get; set; }

        public string AvailabilityClassName { get; set; }
    }

    public class PulldownButtonData : ButtonData
    {
        public PulldownButtonData(string name, string text) : base(name, text)
        {
        }
    }

    public class SplitButtonData : PulldownButtonData
    {
        public SplitButtonData(string name, string text) : base(name, text)
        {
        }
    }
}
