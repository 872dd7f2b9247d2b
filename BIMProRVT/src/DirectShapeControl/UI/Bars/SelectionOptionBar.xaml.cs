/*
 * Code-behind for a selection option bar that shows a tooltip and records a finish or cancel
 * choice in State. The constructor sets the tooltip and the finish button's label and visibility,
 * and the click handlers set State.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DirectShapeControl.UI.Bars
{
    /// <summary>
    /// Interaction logic for SelectionOptionBar.xaml
    /// </summary>
    public sealed partial class SelectionOptionBar : StackPanel
    {
        public SelectionOptionBarState State { get; private set; }

        public enum SelectionOptionBarState
        {
            INITIAL,
            FINISH,
            CANCEL
        }

        internal SelectionOptionBar(string tooltip, bool selectDeselectMode = false, bool nextStepBtn = false) : base()
        {
            this.State = SelectionOptionBarState.INITIAL;
            this.InitializeComponent();

            this.Tooltip_msg.Text = tooltip;
            // The label only matters in select/deselect mode, because in any other mode the button
            // is collapsed and nextStepBtn has no visible effect.
            this.Finish_Button.Content = nextStepBtn ? "Next Step" : "Finish";
            this.Finish_Button.Visibility = selectDeselectMode ? Visibility.Visible : Visibility.Collapsed;
        }

        private void Finish_Click(object sender, RoutedEventArgs e)
        {
            this.State = SelectionOptionBarState.FINISH;
            throw new Exception();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.State = SelectionOptionBarState.CANCEL;
            throw new Exception();
        }
    }
}
