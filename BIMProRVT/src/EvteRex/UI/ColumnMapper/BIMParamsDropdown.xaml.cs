/*
 * Code-behind for a searchable dropdown that picks a BIM parameter for one column-map rule, with a
 * CustomColumnMapRule_ViewModel as its DataContext. The selection and search handlers push results
 * into that view model, then open or close the combo box's templated popup through EnablePopup.
 * EnablePopup can start from any element inside the combo box, because it walks up the visual tree
 * to find the owning ComboBox. On load the control subscribes to its window's PreviewMouseDown.
 * From then on, each click in the window checks the first Popup in this control's tree and closes
 * it when the click lands outside the popup's child.
 */
using ObroLix.BRADELIA.WPF;
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.UI.Extensions;
using EvteRex.DataModels.ColumnMapper;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace EvteRex.UI.ColumnMapper
{
    /// <summary>
    /// Interaction logic for BIMParamsDropdown.xaml
    /// </summary>
    public partial class BIMParamsDropdown : UserControl
    {
        public BIMParamsDropdown()
        {
            this.MergeBradeLiaResourceDictionary();
            InitializeComponent();
        }

        /// <summary>
        /// Only a real pick (index not -1) with a rule view model behind the control updates
        /// SelectedBIMParameter, and only then is the popup closed.
        /// </summary>
        private void BIMParam_SelectionChanged(object sender, RoutedEventArgs e)
        {
            var bimComboBox = sender as ComboBox;
            if (bimComboBox != null && bimComboBox.SelectedIndex != -1)
            {
                var dataContext = this.DataContext as CustomColumnMapRule_ViewModel;
                if (dataContext != null)
                {
                    dataContext.SelectedBIMParameter = bimComboBox.SelectedValue as BIMColumnParameter;
                    this.EnablePopup(sender, false);
                }
            }
        }

        /// <summary>
        /// Asks the view model to re-filter its parameter list on each keystroke, then puts
        /// keyboard focus back on the search box that raised the event.
        /// </summary>
        private void SearchTextChanged_BIMParams(object sender, TextChangedEventArgs e)
        {
            var dataContext = this.DataContext as CustomColumnMapRule_ViewModel;
            if (dataContext != null)
            {
                dataContext.FilterParams();

                var panelParent = sender as TextBox;
                if(panelParent != null)
                    panelParent.Focus();
            }
        }

        /// <summary>
        /// Passes the multi-select box's DisplayText, not its selected items, to
        /// SelectSourceAndFilter; nothing happens without a rule view model.
        /// </summary>
        private void sourceDropdown_SelectionChanged(object sender, SelectedItemsChangedEventArgs e)
        {
            var dataContext = this.DataContext as CustomColumnMapRule_ViewModel;
            if (dataContext == null)
                return;

            var multiBox = sender as MultiSelectBox;
            if(multiBox != null)
                dataContext.SelectSourceAndFilter(multiBox.DisplayText);
        }

        /// <summary>
        /// A sender that is not itself a ComboBox is resolved by climbing the visual tree. The
        /// popup is the template part named Popup_BIMParams, and if the template has no such part
        /// nothing changes.
        /// </summary>
        public void EnablePopup(object sender, bool isEnabled)
        {
            var cmBox = sender as ComboBox ?? FindParent<ComboBox>(sender as DependencyObject);
            var popup = cmBox?.Template.FindName("Popup_BIMParams", cmBox) as Popup;
            if (popup != null)
                popup.IsOpen = isEnabled;
        }

        /// <summary>
        /// Opens the popup through the same ComboBox and template-part lookup that the close path
        /// uses.
        /// </summary>
        public void MouseDown_Selected(object sender, RoutedEventArgs e)
        {
            this.EnablePopup(sender, true);
        }

        /// <summary>
        /// Finds a parent based on the type of the child.
        /// A recursive function call will run to check if the parent of the current parent not is of the given type 
        /// </summary>
        /// <typeparam name="T">The type of object you want to find.</typeparam>
        /// <param name="child">The object you want to find a parent of.</param>
        /// <returns>The object that is found</returns>
        private T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            // get parent item
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            // Each level either matches T by type or recurses one parent higher, so the nearest
            // ancestor of type T is returned.
            T result = parentObject as T;
            if (result == null)
            {
                // go up another level in the tree
                return FindParent<T>(parentObject);
            }

            return result;
        }

        /// <summary>
        /// Listening to the window's preview (tunneling) event lets clicks anywhere in the window
        /// reach this control before child elements handle them.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Attach the event handler to the containing Window
            Window.GetWindow(this).PreviewMouseDown += UserControl_PreviewMouseDown;
        }

        /// <summary>
        /// Runs for every mouse press in the window; the press closes the popup only when it lands
        /// outside the bounds of the popup's child.
        /// </summary>
        private void UserControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var popup = FindPopup(this);
            if (popup != null)
            {
                var shouldClosePopup = !IsClickInsidePopup(popup, e);
                if (shouldClosePopup)
                    popup.IsOpen = false;
            }
        }

        /// <summary>
        /// Depth-first search tests each child before its own subtree and returns the first Popup
        /// in visual order, or null if there is none.
        /// </summary>
        private Popup FindPopup(DependencyObject parent)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is Popup popup)
                    return popup;

                var result = FindPopup(child);
                if (result != null)
                    return result;
            }

            return null;
        }

        private bool IsClickInsidePopup(Popup popup, MouseButtonEventArgs e)
        {
            // The test uses the popup child's own coordinates, so the area runs from (0,0) to its
            // rendered size. For example, a 200×300 child contains (150, 20) but not (-5, 20) or
            // (150, 310).
            var mousePosition = e.GetPosition(popup.Child);
            var popupArea = new Rect(0, 0, popup.Child.RenderSize.Width, popup.Child.RenderSize.Height);
            return popupArea.Contains(mousePosition);
        }
    }
}
