/*
 * Code-behind for an option bar that takes the user through one step of an edit: it shows either a
 * next-step or a finish button with a matching tooltip, plus an optional switch-mode checkbox and
 * an optional linked checkbox. The public constructor sends a single custom text to whichever step
 * the bar stands for, and the private constructor sets visibility and enabled state from the
 * flags. Each click or check handler records the user's action in State, and IsLinked mirrors the
 * linked checkbox. _isInitialized separates check changes made while the bar is being built from
 * changes made by the user.
 */
using DirectShapeControl.Static;
using BradeLia.Logging;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DirectShapeControl.UI.Bars
{
    /// <summary>
    /// Interaction logic for EditAssignmentOptionBar.xaml
    /// </summary>
    public sealed partial class EditAssignmentOptionBar : StackPanel
    {
        /// <summary>
        /// Stays false until the last step of the constructor; CheckBox_Changed reads it to tell
        /// check changes made during construction from changes made by the user.
        /// </summary>
        private bool _isInitialized = false;

        public bool IsLinked { get; private set; }

        public EditAssignmentOptionBarState State { get; private set; }

        /// <summary>
        /// Sends the one text to a single step: with isFinishStep true and "Pick hosts", the finish
        /// tooltip gets "Pick hosts" and the first-step text is empty, so the first-step tooltip
        /// keeps its markup text; with isFinishStep false the two roles swap.
        /// </summary>
        internal EditAssignmentOptionBar(bool isFinishStep, string customStepText, 
            bool isSingleSelection = false, bool switchMode = false, bool isLinked = false, bool isLinkedSwitchMode = false)
            : this(isFinishStep, isFinishStep ? string.Empty : customStepText, isFinishStep ? customStepText : string.Empty, isSingleSelection, switchMode, isLinked, isLinkedSwitchMode)
        {
        }
        private EditAssignmentOptionBar(bool isFinishStep, string customFirstStepText, string customFinishStepText,
            bool isSingleSelection, bool switchMode, bool isLinked, bool isLinkedSwitchMode)
            : base()
        {
            this.State = EditAssignmentOptionBarState.INITIAL;
            this.InitializeComponent();
            this.Finish_Button.Visibility = isFinishStep ? Visibility.Visible : Visibility.Collapsed;
            this.Checkbox_Linked.IsChecked = isLinked;
            this.Panel_Linked.Visibility = isLinkedSwitchMode ? Visibility.Visible : Visibility.Collapsed;

            if (!string.IsNullOrEmpty(customFinishStepText))
            {
                this.Final_Step_Tooltip.Text = customFinishStepText;
            }
            this.Final_Step_Tooltip.Visibility = this.Finish_Button.Visibility;

            if (!string.IsNullOrEmpty(customFirstStepText))
            {
                this.First_Step_Tooltip.Text = customFirstStepText;
            }
            this.Next_Button.Visibility = isFinishStep ? Visibility.Collapsed: Visibility.Visible;
            this.First_Step_Tooltip.Visibility = this.Next_Button.Visibility;

            // Each tooltip has already copied its button's visibility above, so in
            // single-selection mode the step tooltip stays visible even though both buttons end up
            // collapsed.
            if (isSingleSelection)
            {
                // Hide both buttons in single-selection mode.
                this.Next_Button.Visibility = Visibility.Collapsed;
                this.Finish_Button.Visibility = Visibility.Collapsed;
            }

            this.SwitchMode_CB.Visibility = switchMode ? Visibility.Visible : Visibility.Collapsed;
            // The switch-mode checkbox is disabled whenever the bar starts linked, even if
            // switchMode makes it visible.
            this.SwitchMode_CB.IsEnabled = !isLinked;
            this.IsLinked = isLinked;
            this._isInitialized = true;
        }

        private void Next_Click(object sender, RoutedEventArgs e)
        {
            this.State = EditAssignmentOptionBarState.EDIT;
            throw new Exception();
        }

        private void Finish_Click(object sender, RoutedEventArgs e)
        {
            this.State = EditAssignmentOptionBarState.FINISH;
            throw new Exception();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.State = EditAssignmentOptionBarState.CANCEL;
            throw new Exception();
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox element = (CheckBox)sender;
            // Leaves State unchanged unless the checkbox has keyboard focus within it or the mouse
            // is over it, so only clicks that come with user focus or pointer count.
            if (!element.IsKeyboardFocusWithin && !element.IsMouseOver)
            {
                return;
            }
            // Checked switches to the second mode; unchecked, or an indeterminate (null) check
            // state, clears back to the first.
            this.State = element.IsChecked.GetValueOrDefault() ? EditAssignmentOptionBarState.SWITCH : EditAssignmentOptionBarState.CLEAR;
            throw new Exception();
        }

        private void CheckBox_Changed(object sender, RoutedEventArgs e)
        {
            // IsLinked is updated even during construction, and an indeterminate (null) check
            // state counts as not linked.
            this.IsLinked = Checkbox_Linked.IsChecked.GetValueOrDefault();

            // Don't call this before the constructor finished executing (== initialization).
            if (_isInitialized)
            {
                this.State = EditAssignmentOptionBarState.LINKED_SWITCH;
                throw new Exception();
            }
        }
    }
}
