/*
 * Shows a modal message dialog whose text and buttons come from a BradeLiaMessage_ViewModel. The
 * static Show overloads build the dialog, run ShowDialog and return its result. That result is
 * true when OK or the action button closes the window, false on cancel, and can be null if the
 * window is closed another way. The constructor that takes strings builds the view model and
 * passes it to the one that does the layout.
 */
using ObroLix.BRADELIA.WPF.Controls;
using CydeVio.Dialogs.ViewModels.Message;
using System;
using System.Windows;

namespace BRADELIA.WPF.Dialogs
{
    public partial class BradeLiaMessageDlg : BIMProWindow
    {
        public BradeLiaMessage_ViewModel Model { get; set; }
        public TextAlignment MessagesTextAlignment { get; private set; }

        /// <summary>
        /// One-button mode comes from okBtntext. When it is null, empty or whitespace, the OK
        /// button is collapsed, so Show("Title", "Text", "Details") leaves only the cancel button
        /// and any action button.
        /// </summary>
        internal BradeLiaMessageDlg(string dialogHeader, string primaryMessage, string header, string secondaryMessage,
            string okBtntext = null, string cancelBtnText = null, TextAlignment textAlignment = TextAlignment.Center,
            string actionBtnText = null, Action action = null)
            : this(new BradeLiaMessage_ViewModel(dialogHeader, primaryMessage, header, secondaryMessage, okBtntext,
                cancelBtnText, actionBtnText, action), string.IsNullOrWhiteSpace(okBtntext), textAlignment)
        { }

        internal BradeLiaMessageDlg(BradeLiaMessage_ViewModel message, bool oneButtonMode = false,
            TextAlignment textAlignment = TextAlignment.Center)
        {
            Model = message;
            DataContext = Model;
            // DataContext is assigned before InitializeComponent, so bindings in the XAML resolve
            // against Model as soon as they are created.
            InitializeComponent();

            if (oneButtonMode)
                Ok_btn.Visibility = Visibility.Collapsed;

            // Adds 50 to the window width whenever the view model reports an action.
            if (Model.ActionExists)
                Width += 50;

            MessagesTextAlignment = textAlignment;
        }

        public static bool? Show(string dialogHeader, string primaryMessage, string header, string secondaryMessage,
            string okBtntext = null, string cancelBtnText = null, TextAlignment textAlignment = TextAlignment.Center,
            string actionBtnText = null, Action action = null)
        {
            var view = new BradeLiaMessageDlg(dialogHeader, primaryMessage, header, secondaryMessage, okBtntext, cancelBtnText, textAlignment, actionBtnText, action);
            return view.ShowDialog();
        }

        public static bool? Show(string dialogHeader, string primaryMessage, string secondaryMessage,
            string okBtntext = null, string cancelBtnText = null, TextAlignment textAlignment = TextAlignment.Center,
            string actionBtnText = null, Action action = null)
        {
            // Same as the overload above but with a null header.
            return Show(dialogHeader, primaryMessage, null, secondaryMessage, okBtntext, cancelBtnText, textAlignment, actionBtnText, action);
        }

        private void Okay_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        /// <summary>
        /// Does nothing when no action was supplied. Otherwise the action runs first and the dialog
        /// closes with true only after it returns, so an exception thrown by the action leaves the
        /// window open.
        /// </summary>
        private void Action_Click(object sender, RoutedEventArgs e)
        {
            if (Model.Action != null)
            {
                Model.Action.Invoke();
                DialogResult = true;
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
