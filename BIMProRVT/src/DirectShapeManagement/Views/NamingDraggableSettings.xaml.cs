/*
 * Lets the user reorder, add and remove settings in a list, and passes every change to the view
 * model. Pressing an item starts a drag that carries its ListBoxItem. Each item the drag passes
 * over asks the view model to move the dragged setting to it, and _dragItem is cleared when the
 * drag ends. Adding opens a popup of radio options, and a handler attached for that one opening
 * reads the checked option on close, hands its setting to the view model and resets the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using DirectShapeManagement.Models.SettingsConfiguration;
using ObroLix.BRADELIA.WPF.Controls;
using DirectShapeManagement.Utils;
using DirectShapeManagement.ViewModels;
using BradeLia.UI.Extensions;

namespace DirectShapeManagement.Views
{
    /// <summary>
    /// Interaction logic for NamingDraggableSettings.xaml
    /// </summary>
    public partial class NamingDraggableSettings : BIMProUserControl
    {
        /// <summary>
        /// Setting being dragged. It is captured on the first DragOver of a drag and cleared on
        /// Drop or when DoDragDrop returns.
        /// </summary>
        private DraggableSetting _dragItem;
        private Popup _popup;
        private INamingDraggableViewModel _viewModel;

        /// <summary>
        /// Caches DataContext the first time it is the expected view model type. Until then it
        /// returns null, and later DataContext changes are ignored.
        /// </summary>
        public INamingDraggableViewModel ViewModel
        {
            get
            {
                if (_viewModel == null)
                {
                    if (DataContext is INamingDraggableViewModel namingDraggableViewModel)
                    {
                        _viewModel = namingDraggableViewModel;
                    }
                }
                return _viewModel;
            }
        }
        public NamingDraggableSettings()
        {
            WPFExtensions.MergeBradeLiaResourceDictionary(this);
            InitializeComponent();
        }

        private void AddItem(object sender)
        {
            if (_popup == null)
            {
                return;
            }

            var element = sender as FrameworkElement;
            ViewModel.OpenPopup();
            _popup.PlacementTarget = element;
            AddClosedHandler();
            _popup.IsOpen = true;
        }

        private void AddClosedHandler()
        {
            EventHandler closedHandler = null; // has to be handled differently since item can be added several times. 

            // The lambda removes itself through closedHandler, so each opening adds one handler
            // that runs once. Without that removal, handlers from earlier openings would also run
            // and add the same setting again.
            closedHandler = (sen, eventArg) =>
            {
                var btn = getActiveAndResetRadio(_popup);
                if (btn != null)
                {
                    ViewModel.AddItem(btn.DataContext as DraggableSetting);
                    ClearPopup(btn);
                }

                _popup.Closed -= closedHandler;
            };
            _popup.Closed += closedHandler;
        }

     
        /// <summary>
        /// Clears the combo box beside the chosen radio in its StackPanel, so the next opening
        /// starts with no selection there.
        /// </summary>
        private void ClearPopup(RadioButton btn)
        {
            var fixtureStackPanel = btn.Parent as StackPanel;
            if (fixtureStackPanel == null)
            {
                return;
            }

            var comboBox = fixtureStackPanel.GetChildOfType<ComboBox>();
            if (comboBox == null)
            {
                return;
            }

            comboBox.SelectedItem = null;
        }

        /// <summary>
        /// Takes the first StackPanel in the popup, records its first checked direct-child radio,
        /// then unchecks them all. The radio is picked before the reset loop, because after it none
        /// would be checked.
        /// </summary>
        private RadioButton getActiveAndResetRadio(Popup popup)
        {
            var stackPnl = GetChild<StackPanel>(popup);

            if (stackPnl == null)
            {
                return null;
            }
            
            var radioButtonEnumerable = stackPnl.Children.OfType<RadioButton>();
            var activeRadio = radioButtonEnumerable.FirstOrDefault(r => r.IsChecked.IsTrue());

            foreach (var radioButton in radioButtonEnumerable)
            {
                radioButton.IsChecked = false;
            }

            return activeRadio;
        }

        /// <summary>
        /// Breadth-first search of the logical tree from element itself, so a shallower match wins.
        /// For a popup holding a Border holding a StackPanel, the StackPanel two levels down is
        /// returned. Children that are not FrameworkElements are not searched.
        /// </summary>
        private T GetChild<T>(FrameworkElement element) where T : FrameworkElement
        {
            var queue = new Queue<FrameworkElement>();
            queue.Enqueue(element);
            
            while (queue.Count > 0)
            {
                var currentElement = queue.Dequeue();

                if (currentElement != null)
                {
                    if (currentElement is T castedCurrentElement)
                    {
                        return castedCurrentElement;
                    }
                }

                foreach (var child in LogicalTreeHelper.GetChildren(currentElement).OfType<FrameworkElement>())
                {
                    queue.Enqueue(child);
                }
            }

            return null;
        }
        
        /// <summary>
        /// The dragged setting is captured once per drag and kept until the drag ends, so every
        /// item passed over moves that same setting.
        /// </summary>
        private void DragOver(ListBoxItem item, ListBoxItem otherItem)
        {
            item.BorderBrush = Brushes.Black;
            item.BorderThickness = new Thickness(1);
           
            var ownerDoc = item.DataContext as DraggableSetting;
            _dragItem = _dragItem ?? otherItem.DataContext as DraggableSetting;

            ViewModel.MoveElement(_dragItem, ownerDoc);
                
        }

      

        private void ListBox_PreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            // A press outside any ListBoxItem, or one that comes from a TextBox, is left unhandled
            // so that text editing still works.
            var item = (sender as DockPanel).FindParent<ListBoxItem>();
            if (item == null || e.Source.GetType() == typeof(TextBox))
            {
                e.Handled = false;
                return;
            }


            // DoDragDrop returns only when the drag finishes. The ListBoxItem is the payload that
            // ListBox_DragEnter and ListBox_DragOver look for, and clearing _dragItem lets the
            // next drag capture a fresh setting.
            DragDrop.DoDragDrop(listBox, item, DragDropEffects.All);
            _dragItem = null;
        }

        private void Popup_Initialized(object sender, EventArgs e)
        {
            _popup = sender as Popup;
        }

        private void RemoveIconClicked(object sender, MouseButtonEventArgs e)
        {
            ViewModel.RemoveItem(sender);
        }

        private void AddItemClicked(object sender, RoutedEventArgs e)
        {
            AddItem(sender);
        }

      
        private void RadioButtonClicked(object sender, EventArgs e)
        {
            if (!(sender is ComboBox comboBox)) return;
            // Picking in a combo box checks the radio that contains it, so that option is the one
            // the close handler adds.
            var parentBtn = comboBox.FindParent<RadioButton>();
            if (parentBtn == null) return;
            parentBtn.IsChecked = true;
        }

        private void ListBox_DragEnter(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(typeof(ListBoxItem)))
            {
                e.Effects = DragDropEffects.None;
                return;
            }

            e.Effects = DragDropEffects.Move;
        }

        private void ListBox_DragOver(object sender, DragEventArgs e)
        {
            // Here sender is the item under the cursor and the payload is the item being dragged.
            var item = sender as ListBoxItem;
            var otherItem = e.Data.GetData(typeof(ListBoxItem)) as ListBoxItem;
            if (otherItem == null)
            {
                return;
            }
            DragOver(item, otherItem);
        }

        private void ListBox_Drop(object sender, DragEventArgs e)
        {
            _dragItem = null; 
        }

        private void ListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var window = Window.GetWindow(this);
            ViewModel.HandleMouseDoubleClick(window, e);
        }
    }
}
