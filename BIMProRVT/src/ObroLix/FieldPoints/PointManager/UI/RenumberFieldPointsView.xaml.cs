/*
 * Code-behind for the renumber dialog. It binds to the given view model, and Apply or Cancel set
 * DialogResult and close the window. The prefix text box is kept free of leading spaces and runs
 * of spaces in three ways. Typed input is filtered before it lands, every text change is
 * normalized, and pastes are assembled and normalized by hand, then the default paste is
 * cancelled.
 */
#region Namespaces
using ObroLix.FieldPoints.PointManager.ViewModels;
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.UI.Extensions;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
#endregion

namespace ObroLix.FieldPoints.PointManager.UI
{
    public partial class RenumberFieldPointsView : BIMProWindow
    {
        #region Properties

        public RenumberFieldPointsViewModel DataModel { get; }

        #endregion

        #region Constructors

        public RenumberFieldPointsView(RenumberFieldPointsViewModel viewModel)
        {
            // Runs before InitializeComponent so the merged resources are in place when the XAML
            // loads.
            this.MergeBradeLiaResourceDictionary();

            this.DataModel = viewModel;
            // Set before InitializeComponent so the XAML bindings resolve against the view model
            // as soon as they are created.
            this.DataContext = viewModel;
            InitializeComponent();
        }

        #endregion

        #region Event Handlers

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // False tells the ShowDialog caller that no renumbering was requested.
            this.DialogResult = false;

            this.Close();
        }

        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            // True tells the ShowDialog caller to apply the renumbering.
            this.DialogResult = true;

            this.Close();
        }

        private void prefixTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb != null)
            {
                // The candidate inserts the typed text at the caret without removing any
                // selection.
                string text = tb.Text.Insert(tb.CaretIndex, e.Text);
                // Only the two lookaheads constrain the input: the text may not start with a space
                // or contain two spaces in a row. The trailing group always matches. For example,
                // "AB" plus a space is allowed, but "AB " plus a space is rejected.
                e.Handled = !Regex.IsMatch(text, @"^(?! )(?!.* {2})(?:.*?)( ?)$");
            }
        }

        private void prefixTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb != null)
            {
                string correctedText = normalizeText(tb.Text);
                // Setting Text raises TextChanged again, but the second pass finds the text
                // already normalized, so it stops.
                if (!string.Equals(tb.Text, correctedText, StringComparison.OrdinalIgnoreCase))
                {
                    // Save the caret position
                    int caretPosition = tb.CaretIndex;

                    // Update the text in the TextBox
                    tb.Text = correctedText;

                    // Restore the caret position
                    tb.CaretIndex = Math.Min(caretPosition, tb.Text.Length);
                }
            }
        }

        /// <summary>
        /// Paste bypasses PreviewTextInput, so the pasted text replaces the selection (or goes in
        /// at the caret) and is normalized here, then the default paste is cancelled.
        /// </summary>
        private void prefixTextBox_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb != null && e.DataObject.GetDataPresent(typeof(string)))
            {
                string pastingText = e.DataObject.GetData(typeof(string)) as string;
                if (pastingText != null) 
                {
                    string tbNewText = tb.Text.Remove(tb.SelectionStart, tb.SelectionLength);
                    // Example: for "ABC" with "B" selected (start 1, length 1), pasting "  X"
                    // gives "A  XC", which is normalized to "A XC". The caret then goes to the
                    // end.
                    int caretPosition = tb.SelectionStart;
                    tbNewText = tbNewText.Insert(caretPosition, pastingText);

                    var normalizedText = normalizeText(tbNewText);
                    tb.Text = normalizedText;
                    tb.CaretIndex = normalizedText.Length;
                    // Cancels the built-in paste so the text is not inserted a second time.
                    e.CancelCommand();
                }
            }
        }

        /// <summary>
        /// Only spaces are collapsed; tabs inside the text are kept. Example: "  A   B  " becomes
        /// "A   B  " after the trim and "A B " after collapsing, so a single trailing space
        /// survives.
        /// </summary>
        private string normalizeText(string prefixText) 
        {
            // Null or whitespace-only input becomes an empty string.
            if (string.IsNullOrWhiteSpace(prefixText))
            {
                return string.Empty;
            }

            // Remove leading whitespaces
            prefixText = prefixText.TrimStart(Array.Empty<char>());
            // Replace 2+ spaces with a single space
            prefixText = Regex.Replace(prefixText, @" {2,}", " ");
            // Replace 2+ trailing spaces with a single space
            prefixText = Regex.Replace(prefixText, @" {2,}$", " ");

            return prefixText;
        }

        #endregion
    }
}
