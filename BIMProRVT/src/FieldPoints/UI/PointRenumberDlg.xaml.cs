/*
 * Modal dialog that collects a renumbering prefix and starting number. Its fields are bound to a
 * shared reporting view model, and it disposes that view model when the window closes.
 */
using ObroLix.BRADELIA.WPF.Controls;
using System;
using System.ComponentModel;
using System.Windows;

namespace FieldPoints.UI
{
    public partial class PointRenumberDlg : BIMProWindow, IDisposable
    {
        private PointReportingViewModel _viewModel;
        public PointRenumberDlg(PointReportingViewModel viewModel)
        {
            InitializeComponent();
            this._viewModel = viewModel;
            this.DataContext = viewModel;
        }

        public override void Dispose()
        {
            base.Dispose();
            this._viewModel.Dispose();
        }

        /// <summary>
        /// Accepts only when both boxes hold non-blank text and the number parses as an int. For
        /// example, "abc" shows a message and leaves the dialog open, while "12" sets DialogResult,
        /// which closes a window shown with ShowDialog.
        /// </summary>
        private void Button_Click(object sender,  RoutedEventArgs e)
        {
            //input validation for prefix and number
            if (string.IsNullOrWhiteSpace(prefix.Text) || string.IsNullOrWhiteSpace(number.Text))
            {
                System.Windows.Forms.MessageBox.Show("Prefix and Number cannot be blank");
                return;
            }
            if (!int.TryParse(number.Text, out int intvalue))
            {
                System.Windows.Forms.MessageBox.Show("Number must be an integer");
                return;
            }
            this.DialogResult = true;
        }

        /// <summary>
        /// Disposing here also releases the view model's table and view, so that view model cannot
        /// be reused once this dialog has closed.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            Dispose();
        }
    }
}
