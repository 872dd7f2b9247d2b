/*
 * Code-behind for a control that edits the naming parts of a NameGenerator_ViewModel. Buttons add
 * or delete parts, focus on a part's editors marks that part selected, and dragging a part onto
 * another list item moves it. Delete acts on the selected part, so it relies on the focus
 * handlers. After a delete or a drop, Order is renumbered from 1 so it follows list position.
 */
using BradeLia.UI.Extensions;
using CydeVio.UserControls.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace CydeVio.UserControls
{
    /// <summary>
    /// Interaction logic for NameGenerator.xaml
    /// </summary>
    public partial class NameGenerator : UserControl
    {
        public NameGenerator()
        {
            InitializeComponent();
        }

        private void btn_AddNamePart_Click(object sender, RoutedEventArgs e)
        {
            if (!((sender as Button)?.DataContext is NameGenerator_ViewModel vm))
                return;

            // The part starts from empty settings; Count + 1 places it last only while existing
            // orders run 1 to n, which the renumbering keeps.
            var newPart = new NamingPart_ViewModel(new Settings.NamingPart_Settings() { }, vm)
            {
                Order = vm.NamingParts.Count + 1
            };

            vm.NamingParts.Add(newPart);
        }

        private void btn_DeleteNamePart_Click(object sender, RoutedEventArgs e)
        {
            var vm = ((sender as Button)?.DataContext as NameGenerator_ViewModel);
            if (vm == null)
                return;

            // Only the first selected part is removed; with none selected the click does nothing.
            var selected = vm.NamingParts.Where(x => x.IsSelected).FirstOrDefault();
            if (selected == null)
                return;

            vm.NamingParts.Remove(selected);
            int i = 1;
            // Renumber by previous Order to close the gap, e.g. orders 1,2,3 with 2 deleted become
            // 1,2.
            foreach (var item in vm.NamingParts.OrderBy(x => x.Order))
            {
                item.Order = i;
                i++;
            }

            vm.NotifyPropertyChanged("NamePreview", null);
        }

        private void tglBtn_TextEntry_GotFocus(object sender, RoutedEventArgs e)
        {
            var tglBtn = sender as ToggleButton;
            setNamePartFocus(tglBtn);
        }
        private void textBox_Delimiter_GotFocus(object sender, RoutedEventArgs e)
        {
            var txtBox = sender as TextBox;
            setNamePartFocus(txtBox);
        }
        private void textBox_NameValue_GotFocus(object sender, RoutedEventArgs e)
        {
            var txtBox = sender as TextBox;
            setNamePartFocus(txtBox);
        }
        private void comboBox_NameValue_GotFocus(object sender, RoutedEventArgs e)
        {
            var combo = sender as ComboBox;
            setNamePartFocus(combo);
        }

        /// <summary>
        /// Marks the part behind the focused editor as selected so delete can find it; controls
        /// whose DataContext is not a NamingPart_ViewModel are ignored.
        /// </summary>
        private void setNamePartFocus(Control control)
        {
            var namePartVm = control?.DataContext as NamingPart_ViewModel;
            if (namePartVm == null)
                return;

            namePartVm.IsSelected = true;
        }

        #region Rearrange Name Parts
        private void textBlock_NameReorder_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            DependencyObject parent = sender is TextBlock ? ((TextBlock)sender).FindParent<ListBoxItem>() : null;
            if (parent is ListBoxItem item && e.LeftButton == MouseButtonState.Pressed)
            {
                // DoDragDrop blocks until the drag ends; the part view model is the payload that
                // ListBoxItem_Drop reads back by type.
                DragDrop.DoDragDrop(item, item.DataContext, DragDropEffects.Move);

                item.IsSelected = true;
            }
        }

        private void ListBoxItem_Drop(object sender, DragEventArgs e)
        {
            var dropTarget = sender as ListBoxItem;
            var parent = dropTarget?.FindParent<ListBox>();

            var vm = parent?.DataContext as NameGenerator_ViewModel;
            if (vm == null)
                return;

            var target = dropTarget.DataContext as NamingPart_ViewModel;
            NamingPart_ViewModel obj = e.Data.GetData(typeof(NamingPart_ViewModel)) as NamingPart_ViewModel;
            int sourceIndex = parent.Items.IndexOf(obj);
            int targetIndex = parent.Items.IndexOf(target);
            // A payload or target not in the list leaves it unchanged.
            if (sourceIndex < 0 || targetIndex < 0)
                return;

            // Dragging down lands after the target, e.g. A,B,C,D with A onto C: insert at 3 gives
            // A,B,C,A,D, remove 0 gives B,C,A,D.
            if (sourceIndex < targetIndex)
            {
                vm.NamingParts.Insert(targetIndex + 1, obj);
                vm.NamingParts.RemoveAt(sourceIndex);
            }
            else
            {
                // Dragging up lands before the target and the old copy shifts right, e.g. D (3)
                // onto B (1): insert at 1 gives A,D,B,C,D, remove 4 gives A,D,B,C; equal indices
                // change nothing.
                int removeIndex = sourceIndex + 1;
                if (vm.NamingParts.Count + 1 > removeIndex)
                {
                    vm.NamingParts.Insert(targetIndex, obj);
                    vm.NamingParts.RemoveAt(removeIndex);
                }
            }

            // Renumber in the order the ListBox now shows.
            int i = 1;
            foreach (NamingPart_ViewModel listBoxItem in parent.Items)
            {
                listBoxItem.Order = i;
                i++;
            }
        }
        #endregion
    }
}
