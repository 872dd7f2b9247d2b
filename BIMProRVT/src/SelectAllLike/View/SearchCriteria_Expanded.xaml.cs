/*
 * Code-behind for a criterion editor that works out how many value columns fit, and how wide each
 * value's text may be, from the width of its enclosing BIMProSettingsListBox. Both values fall
 * back to defaults when the parent list box or FilterTypeBox is absent, or when anything throws. A
 * layout handler raises change notifications for both, so bindings recompute them as widths
 * change.
 */
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.Logging;
using BradeLia.UI.Extensions;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace SelectAllLike.View
{
    public sealed partial class SearchCriteria_Expanded : UserControl, INotifyPropertyChanged
    {
        public SearchCriteria_Expanded()
        {
            InitializeComponent();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The optional action runs before the event, so a caller can update state and notify in
        /// one call.
        /// </summary>
        internal void NotifyPropertyChanged([CallerMemberName] string propertyName = "", Action action = null)
        {
            action?.Invoke();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Example: list box 1000, FilterTypeBox 150, FilterTypePropBox 100 gives
        /// 1000-225-150-100-60 = 465. ValuesColumnsCount gives 2, so each item gets 232.5.
        /// </summary>
        public double MaxValueItemTextWidth
        {
            get
            {
                double defaultValue = 250;
                try
                {
                    BIMProSettingsListBox smallGroupsLB = this.FindParent<BIMProSettingsListBox>();
                    if (smallGroupsLB == null || FilterTypeBox == null) return defaultValue;

                    int width1ItemBox = 225;
                    double usableWidth = ((smallGroupsLB.ActualWidth - width1ItemBox - FilterTypeBox.ActualWidth - (FilterTypePropBox?.ActualWidth ?? 0))) - 60;
                    return usableWidth / ValuesColumnsCount;
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex);
                    return defaultValue;
                }
            }
        }
        /// <summary>
        /// Each column is taken as 180 wide, and the result is never below 1. Example:
        /// 1000-225-150-100 = 525, and floor(525/180) = 2.
        /// </summary>
        public int ValuesColumnsCount
        {
            get
            {
                int maxColumnCount = 1;
                try
                {
                    BIMProSettingsListBox smallGroupsLB = this.FindParent<BIMProSettingsListBox>();
                    if (smallGroupsLB == null || FilterTypeBox == null) return maxColumnCount;

                    int width1ItemBox = 225;
                    double usableWidth = (smallGroupsLB.ActualWidth - width1ItemBox - FilterTypeBox.ActualWidth) - FilterTypePropBox?.ActualWidth ?? -50;
                    return Math.Max(maxColumnCount, (int)Math.Floor(usableWidth / 180));
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex);
                    return maxColumnCount;
                }
            }
        }

        /// <summary>
        /// Detaches itself while raising the two notifications and reattaches afterwards, so the
        /// handler is not attached while bindings react to them.
        /// </summary>
        private void LayoutUpdated(object sender, EventArgs e)
        {
            MainGrid.LayoutUpdated -= LayoutUpdated;

            this.NotifyPropertyChanged(nameof(ValuesColumnsCount));
            this.NotifyPropertyChanged(nameof(MaxValueItemTextWidth));

            MainGrid.LayoutUpdated += LayoutUpdated;
        }
    }
}
