/*
 * Works out, for a collapsed search-criteria row, how wide its criteria list may grow and whether
 * an ellipsis should appear. Both values are computed in property getters on demand. LayoutUpdated
 * raises change notifications for them so bindings re-read them after layout. The width comes from
 * the nearest ListBoxItem found by walking up the visual tree.
 */
using System;

using System.Windows;
using System.Windows.Controls;

using System.Runtime.CompilerServices;
using System.Xaml;

using System.ComponentModel;
using System.Windows.Media;

namespace SelectAllLike.View
{
    //INotifyPropertyChanged inherentance used for directly to enable MaxCriteriaControlsWidth binding
    public sealed partial class SearchCriteria_Collapsed : UserControl, INotifyPropertyChanged
    {
        public SearchCriteria_Collapsed()
        {
            InitializeComponent();
        }

        //-------------------------Fields Start---------------------------------            

        //-------------------------Fields End-----------------------------------  

        //-------------------------Properties Start-----------------------------

        public double MaxCriteriaControlsWidth
        {
            get
            {
                // FindParentWindow returns the nearest ListBoxItem ancestor, or null if there is
                // none.
                var thisWindowPort = FindParentWindow(this);
                if (thisWindowPort!=null && thisWindowPort.ActualWidth != double.PositiveInfinity)
                {
                    // Leaves room for the type and evaluation columns plus a 50 margin; an
                    // 800-wide item with 120 and 80 columns gives 800 - 120 - 80 - 50 = 550.
                    return thisWindowPort.ActualWidth 
                        - gridColumn_Type.ActualWidth 
                        - gridColumn_Evaluation.ActualWidth
                        - 50;
                }
                else
                {
                    // Used when the control is not inside a ListBoxItem or that item's width is
                    // unbounded.
                    return 500;
                }
            }  
        }

        public Visibility ElipsesVisibility
        {
            get
            {
                // The ellipsis shows once the criteria list has reached its MaxWidth; with the
                // default infinite MaxWidth it stays collapsed.
                if (this.itemsControl_Criteria.ActualWidth < this.itemsControl_Criteria.MaxWidth)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }


        //-------------------------Properties End-------------------------------

        //-------------------------Methods Start--------------------------------

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The optional action runs before the event is raised, so handlers see its result;
        /// CallerMemberName supplies the name when omitted.
        /// </summary>
        internal void NotifyPropertyChanged([CallerMemberName] string propertyName = "", Action action = null)
        {
            if (action != null)
            {
                action();
            }

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void LayoutUpdated(object sender, EventArgs e) 
        {

            // Both values are getters with no backing fields, so bindings refresh only when these
            // notifications are raised.
            NotifyPropertyChanged("MaxCriteriaControlsWidth", null);
            NotifyPropertyChanged("ElipsesVisibility", null);
        }

        private static ListBoxItem FindParentWindow(DependencyObject child)
        {
            DependencyObject parent = VisualTreeHelper.GetParent(child);

            //CHeck if this is the end of the tree 
            if (parent == null) return null;

            ListBoxItem parentWindow = parent as ListBoxItem;
            if (parentWindow != null)
            {
                return parentWindow;
            }
            else
            {
                //use recursion until it reaches a ListBoxItem 
                return FindParentWindow(parent);
            }
        }

        //-------------------------Methods End----------------------------------
    }
}
