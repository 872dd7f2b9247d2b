/*
 * Code-behind for a placement option bar with one linked checkbox. IsLinked mirrors the checkbox,
 * and a change made after construction sets State to SWITCH.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DirectShapeControl.UI.Bars
{
    /// <summary>
    /// Interaction logic for PlacementOptionBar.xaml
    /// </summary>
    public sealed partial class PlacementOptionBar : StackPanel
    {
        private bool _isInitialized = false;

        public PlacementOptionBarState State { get; private set; }
        public bool IsLinked { get; private set; }

        internal PlacementOptionBar(bool isLinked) : base()
        {
            this.InitializeComponent();

            this.Checkbox_Linked.IsChecked = isLinked;
            this.State = PlacementOptionBarState.INITIAL;
            this.IsLinked = isLinked;
            this._isInitialized = true;
        }

        private void CheckBox_Changed(object sender, RoutedEventArgs e)
        {
            // Runs before the _isInitialized check, so IsLinked follows the checkbox even for
            // changes made during construction; a null check state counts as false.
            this.IsLinked = Checkbox_Linked.IsChecked.GetValueOrDefault();

            // Don't call this before the constructor finished executing (== initialization).
            if (_isInitialized)
            {
                this.State = PlacementOptionBarState.SWITCH;
                throw new Exception();
            }
        }
    }
}
