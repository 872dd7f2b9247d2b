/*
 * Code-behind for a match-slope option bar that shows a message and records the user's choice in
 * State. The constructor picks the buttons for the current phase, and each click handler sets
 * State to the matching enum value.
 */
using DirectShapeControl.Static;
using BradeLia.Logging;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DirectShapeControl.UI.Bars
{
    public partial class MatchSlopeOptionBar : StackPanel
    {
        public MatchSlopeOptionBarState State { get; private set; }

        public enum MatchSlopeOptionBarState
        {
            INITIAL,
            NEXT,
            CANCEL,
            Apply
        }

        internal MatchSlopeOptionBar(bool isSelectionMode, string msg)
        {
            this.State = MatchSlopeOptionBarState.INITIAL;
            this.InitializeComponent();

            this.Tooltip_msg.Text = msg;

            // Selection mode shows Next and Cancel, and any other mode shows Apply and Cancel, so
            // Cancel is visible in both modes and Next and Apply never show together.
            if (isSelectionMode)
            {
                this.Next_Button.Visibility = Visibility.Visible;
                this.Cancel_Button.Visibility = Visibility.Visible;
                this.Apply_Button.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.Next_Button.Visibility = Visibility.Collapsed;
                this.Cancel_Button.Visibility = Visibility.Visible;
                this.Apply_Button.Visibility = Visibility.Visible;
            }
        }
        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            this.State = MatchSlopeOptionBarState.Apply;
            throw new Exception();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.State = MatchSlopeOptionBarState.CANCEL;
            throw new Exception();
        }

        private void Next_Click(object sender, RoutedEventArgs e)
        {
            this.State = MatchSlopeOptionBarState.NEXT;
            throw new Exception();
        }
    }
}
