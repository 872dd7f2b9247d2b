/*
 * Handles the expanded card of a hanger placement rule, where the user builds the hanger name from
 * ordered name parts. The focus handlers mark a part as selected, and the delete button then uses
 * that mark to pick the part to remove. Deleting and drag-and-drop reordering renumber each part's
 * Order from 1 to n to match its position. Adding a part numbers it one past the current count.
 * The two image properties expose embedded bitmaps for the card's XAML to bind.
 */
using ObroLix.Hangers.DataModel;
using BradeLia.UI.Extensions;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Media = System.Windows.Media;

namespace ObroLix.Hangers.UI
{
    public partial class HangerPlacementSettings_ExpandedCard : UserControl
    {
        public Media.ImageSource HangerPlacement_RackSettingsImage
        {
            get
            {
                return EmbeddedResource.HangerPlacement_RackSettings.BitmapImage;
            }
        }

        public Media.ImageSource HangerPlacement_CutSettingsImage
        {
            get
            {
                return EmbeddedResource.HangerPlacement_CutSettings.BitmapImage;
            }
        }
        public HangerPlacementSettings_ExpandedCard()
        {
            InitializeComponent();
        }

        private void btn_AddHangerNamePart_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            var hangerPlacementRule = button?.DataContext as HangerPlacementRule;
            if (hangerPlacementRule == null) { return; }

            HangerNamePart newHangerNamePart = new HangerNamePart();
            // New parts go at the end: with three parts numbered 1 to 3, the new one gets Order 4.
            newHangerNamePart.Order = hangerPlacementRule.HangerNameParts.Count() + 1;

            hangerPlacementRule.HangerNameParts.Add(newHangerNamePart);
        }

        private void btn_DeleteHangerNamePart_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            var hangerPlacementRule = button?.DataContext as HangerPlacementRule;
            if (hangerPlacementRule == null) { return; }

            // Only the first part marked IsSelected is removed.
            var hangerNamePart = hangerPlacementRule.HangerNameParts.Where(x => x.IsSelected).FirstOrDefault();
            if (hangerNamePart == null) { return; }

            hangerPlacementRule.HangerNameParts.Remove(hangerNamePart);
            // Renumbering closes the gap: orders 1, 2, 3 with 2 deleted become 1, 2.
            var reOrderCounter = 1;
            foreach (var part in hangerPlacementRule.HangerNameParts.OrderBy(x => x.Order))
            {
                part.Order = reOrderCounter;
                reOrderCounter++;
            }
        }
        private void tglBtn_TextEntry_GotFocus(object sender, RoutedEventArgs e)
        {
            var tglButton = sender as System.Windows.Controls.Primitives.ToggleButton;
            setHangerPartFocus(tglButton);
        }
        private void textBox_Delimiter_GotFocus(object sender, RoutedEventArgs e)
        {
            var tglButton = sender as TextBox;
            setHangerPartFocus(tglButton);
        }

        private void textBox_HangerNameValue_GotFocus(object sender, RoutedEventArgs e)
        {
            var tglButton = sender as TextBox;
            setHangerPartFocus(tglButton);
        }
        private void comboBox_HangerNameValue_GotFocus(object sender, RoutedEventArgs e)
        {
            var tglButton = sender as ComboBox;
            setHangerPartFocus(tglButton);
        }

        private void setHangerPartFocus(Control control)
        {
            // A null control, or one whose DataContext is not a HangerNamePart, leaves selection
            // untouched.
            if (!(control?.DataContext is HangerNamePart hangerNamePart)) { return; }
            hangerNamePart.IsSelected = true;
        }



        private void textBlock_HangerNameReorder_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            var textBlock = sender as TextBlock;

            var listBoxItem = sender is TextBlock ? textBlock.FindParent<ListBoxItem>() : null;

            if (listBoxItem != null && e.LeftButton == MouseButtonState.Pressed)
            {
                // DoDragDrop blocks until the drop finishes, so the item is selected only
                // afterwards.
                DragDrop.DoDragDrop(listBoxItem, listBoxItem.DataContext, DragDropEffects.Move);

                // Select item.
                listBoxItem.IsSelected = true;
            }
        }
        private void ListBoxItem_Drop(object sender, DragEventArgs e)
        {
            var listBoxItem = sender as ListBoxItem;
            var listBox = listBoxItem?.FindParent<ListBox>();

            var hangerPlacementRule = listBox?.DataContext as HangerPlacementRule;
            if (hangerPlacementRule == null) { return; }

            var target = listBoxItem.DataContext as HangerNamePart;
            var source = e.Data.GetData(typeof(HangerNamePart)) as HangerNamePart;

            // Positions are read from listBox.Items and then used as indices into HangerNameParts.
            var sourceIndex = listBox.Items.IndexOf(source);
            var targetIndex = listBox.Items.IndexOf(target);

            // When moving down, the copy is inserted after the target first, so the original
            // before it keeps sourceIndex. For example, in A,B,C,D, moving A onto C inserts at 3
            // to give A,B,C,A,D, then removes index 0 to give B,C,A,D.
            if (sourceIndex < targetIndex)
            {
                hangerPlacementRule.HangerNameParts.Insert(targetIndex + 1, source);
                hangerPlacementRule.HangerNameParts.RemoveAt(sourceIndex);
            }
            else
            {
                // When moving up or onto itself, inserting at targetIndex shifts the original one
                // place right, so it is removed at sourceIndex + 1. For example, in A,B,C,D,
                // moving D onto B gives A,D,B,C,D and then A,D,B,C; dropping B onto B leaves the
                // list unchanged.
                var remIdx = sourceIndex + 1;
                if (hangerPlacementRule.HangerNameParts.Count + 1 > remIdx)
                {
                    hangerPlacementRule.HangerNameParts.Insert(targetIndex, source);
                    hangerPlacementRule.HangerNameParts.RemoveAt(remIdx);
                }
            }

            // Orders are rewritten from the list's display order so they match the new positions.
            int order = 1;
            foreach (HangerNamePart hangerPart in listBox.Items)
            {
                hangerPart.Order = order;
                order = order + 1;
            }
        }
    }
}
