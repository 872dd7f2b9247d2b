/*
 * Code-behind for the login window, with the view model held in DataModel and used as the
 * DataContext. Login copies the password box into the model, checks that both fields are filled,
 * calls Authenticate and maps the HTTP status to a close or a failure message. Key handling sends
 * Enter to login and Escape to cancel, and feeds other keys to a hidden key sequence and a
 * caps-lock hint. Password handling distinguishes a stored existing password from typed text.
 */
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.Logging;
using BradeLia.UI.Extensions;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BradeLia.Common.Constants;
using BradeLia.ViewModels;

namespace PriraFen.Login
{
    public partial class RunLoginDlg : BIMProWindow, INotifyPropertyChanged
    {
        internal ILoginDataModel DataModel { get; set; }
        private string _existingUserName;
        /// <summary>
        /// State of the key sequence: char.MinValue before the first key, the next expected
        /// character while in progress, and char.MaxValue once the sequence is complete.
        /// </summary>
        private char nextNeededchar { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        internal RunLoginDlg(ILoginDataModel viewModel)
        {
            InitializeComponent();
            DataModel = viewModel;
            DataContext = DataModel;
            // Runs after DataContext is set, so the focus step can read the user name already held
            // by the model.
            GetExistingCredentials();
            SetFocusToFirstEmptyControl();
        }

        private void GetExistingCredentials()
        {
            var loginHistory = DataModel.LoginHistory;
            loginHistory?.FirstOrDefault();
            _existingUserName = DataModel.UserName;
            Log.Instance.Info("Existing Username: " + _existingUserName);
        }

        private void FailLogin(string failureMessage)
        {
            Log.Instance.Info("Login failed : " + failureMessage, true, null);
            DataModel.FailureMessage = failureMessage;
            DataModel.LoginFailed = true;
            SetFocusToFirstEmptyControl();
        }

        /// <summary>
        /// Enter and Escape do not reach the key sequence or clear LoginFailed. Any other key hides
        /// a shown failure and rechecks caps lock.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    btnLogin_Click(sender, e);
                    break;
                case Key.Escape:
                    btnCancel_Click(sender, e);
                    break;
                default:
                    checkForShowEnvironmentUrls(e.Key);
                    DataModel.LoginFailed = false;
                    checkCapsLock();
                    break;
            }
        }

        private void checkForShowEnvironmentUrls(Key key)
        {
            // After completion the sequence is never checked again for the life of this window.
            if (nextNeededchar == char.MaxValue) return;
            if (nextNeededchar == char.MinValue)
                reset();

            var currentChar = char.ToLower(key.GetCharFromKey());

            // The key is lower-cased before comparing. For a pattern of a, b, c, typing a, b, c in
            // order moves the expected character through b and c, and the last match turns on URL
            // selection. A wrong key only restarts the sequence; that key itself is not tested as
            // a new first character.
            if (nextNeededchar == currentChar)
            {
                setNextNeededChar(currentChar);
            }
            else
            {
                reset();
            }
        }

        private void reset()
        {
            nextNeededchar = DataModel.ShowEnvironmentUrlsKeyPattern.FirstOrDefault();
        }

        private void setNextNeededChar(char currentChar)
        {
            // The position is found by searching the pattern for the matched character, and the
            // following entry becomes the next expected one.
            var currentCharIndex = Array.IndexOf(DataModel.ShowEnvironmentUrlsKeyPattern, currentChar);
            if (currentCharIndex == DataModel.ShowEnvironmentUrlsKeyPattern.Length - 1)
            {
                nextNeededchar = char.MaxValue;
                DataModel.ShowApiUrlSelection = true;
            }
            else nextNeededchar = DataModel.ShowEnvironmentUrlsKeyPattern[currentCharIndex + 1];
        }

        /// <summary>
        /// The hint is on only while the password box has focus and Caps Lock is toggled. Focus
        /// changes and key presses call this to keep it current.
        /// </summary>
        private void checkCapsLock()
        {
            DataModel.CapsLockOn = rtbPassword.IsFocused && Keyboard.IsKeyToggled(Key.Capital);
        }

        private void historySelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void btnRemoveHistoryItem_Click(object sender, RoutedEventArgs e)
        {
            // Each history row's DataContext is the login string itself, so that string identifies
            // the entry to remove.
            var login = (e.Source as Control).DataContext as string;
            DataModel.LoginHistory.Remove(login);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The password is copied into the model before validation, so it reaches the model
                // even when the attempt fails.
                DataModel.Password = rtbPassword?.SecurePassword;
                Log.Instance.Info("Username and Password");
                Log.Instance.Info("Login Attempt by : " + DataModel.UserName, true, null);

                // An empty user name or password fails locally without calling Authenticate.
                if (!areCredentialsValid())
                {
                    FailLogin("Invalid username or password. Please try again.");
                    return;
                }

                var response = DataModel.Authenticate();

                switch (response.StatusCode)
                {
                    // Any of these three success codes closes the window. Every other status keeps
                    // it open through FailLogin with a message.
                    case System.Net.HttpStatusCode.OK:
                    case System.Net.HttpStatusCode.Created:
                    case System.Net.HttpStatusCode.Accepted:
                        Log.Instance.Info("Login Successful", true, null);
                        Close();
                        break;

                    case System.Net.HttpStatusCode.Unauthorized:
                        FailLogin("Invalid username or password. Please try again.");
                        break;

                    case System.Net.HttpStatusCode.Forbidden:
                        FailLogin("You do not have permission to access this application.");
                        break;

                    case System.Net.HttpStatusCode.NotFound:
                        FailLogin("The specified user account does not exist.");
                        break;

                    case System.Net.HttpStatusCode.BadRequest:
                        FailLogin("Invalid request. Please check your input and try again.");
                        break;

                    case System.Net.HttpStatusCode.Conflict:
                        FailLogin("A conflict occurred. Please check your credentials and try again.");
                        break;

                    case (System.Net.HttpStatusCode)429:
                        FailLogin("Too many login attempts. Please wait a few minutes and try again.");
                        break;

                    // A status of 0 is grouped with the unavailable and timeout codes under the
                    // connection message.
                    case (System.Net.HttpStatusCode)0:
                    case System.Net.HttpStatusCode.ServiceUnavailable:
                    case System.Net.HttpStatusCode.GatewayTimeout:
                        FailLogin("Unable to connect. Please check your internet.");
                        break;

                    case System.Net.HttpStatusCode.UpgradeRequired:
                        FailLogin("Secure connection failed. Please update your application or contact support.");
                        break;

                    case System.Net.HttpStatusCode.InternalServerError:
                        FailLogin("A server error occurred. Please try again later.");
                        break;

                    case System.Net.HttpStatusCode.BadGateway:
                        FailLogin("Server communication error. Please try again later.");
                        break;

                    case System.Net.HttpStatusCode.NotAcceptable:
                        FailLogin("Login could not be completed due to unacceptable parameters or content.");
                        break;

                    case (System.Net.HttpStatusCode)422:
                        FailLogin("Login request could not be processed. Please try again or contact support.");
                        break;

                    case (System.Net.HttpStatusCode)423:
                        FailLogin("System is busy. Please try again in a moment.");
                        break;

                    // Any status not listed here gets a generic failure message.
                    default:
                        FailLogin("Login failed. Please check your username and password.");
                        break;
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged: the window stays open, and no failure message or
                // LoginFailed flag is set.
                Log.Instance.Error(ex);
            }
        }

        private bool areCredentialsValid()
        {
            return !string.IsNullOrEmpty(DataModel.UserName) && rtbPassword.SecurePassword.Length > 0;
        }

        private void rtbPassword_GotFocus(object sender, RoutedEventArgs e)
        {
            rtbPassword.SelectAll();
            checkCapsLock();
        }

        private void rtbPassword_LostFocus(object sender, RoutedEventArgs e)
        {
            checkCapsLock();
        }

        /// <summary>
        /// Showing the password is blocked while the box holds a stored existing password.
        /// Otherwise the typed text is copied into a visible text field until the mouse button is
        /// released.
        /// </summary>
        private void btnShowPassword_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (DataModel.IsExistingPassword) return;
            NotifyPropertyChanged("rtbPassword");
            DataModel.ShowPassword = true;
            visiblePassword.Text = rtbPassword.Password;
        }

        private void btnShowPassword_MouseUp(object sender, MouseButtonEventArgs e)
        {
            DataModel.ShowPassword = false;
            visiblePassword.Text = string.Empty;
        }

        private void Hyperlink_RequestNavigate(object sender, MouseButtonEventArgs e)
        {
            // Opens the forgot-password address through explorer.exe, and marks the event handled
            // so it goes no further.
            Process.Start(new ProcessStartInfo("explorer.exe", Urls.ForgotPassword.AbsoluteUri));
            e.Handled = true;
        }

        /// <summary>
        /// When the box holds a stored existing password, the first typed input clears it and drops
        /// the flag. This starts a fresh password and re-enables the show-password button.
        /// </summary>
        private void rtbPassword_TextInput(object sender, TextCompositionEventArgs e)
        {
            if (!DataModel.IsExistingPassword) return;
            DataModel.IsExistingPassword = false;
            rtbPassword.Password = string.Empty;
        }

        /// <summary>
        /// Focuses the user name if it is empty, else the password if it is empty, else the login
        /// button. The return value is the result of that Focus call.
        /// </summary>
        private bool SetFocusToFirstEmptyControl()
        {
            if (string.IsNullOrEmpty(DataModel.UserName))
                return TextBox_UserName.Focus();
            if (rtbPassword.SecurePassword.Length == 0)
                return rtbPassword.Focus();
            return btnLogin.Focus();
        }

        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
