/*
 * A dialog that collects positive or negative feedback text and posts it as an analytics
 * "Feedback" event. Submit is enabled only while the text is non-empty and no longer than
 * CharacterLimit, and both warnings are refreshed on every edit. On submit, the feedback is
 * attributed to the second-to-last tracked command, falling back to the last command and then to
 * application defaults. Any failure while posting is swallowed, and the window closes either way.
 * The logo is chosen from the prefix of the assembly name.
 */
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.Common.Products;
using BradeLia.Logging;
using BradeLia.Logging.Analytics;
using BradeLia.Logging.Commands;
using BradeLia.Net.Utilities;
using BradeLia.UI.Extensions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace ObroLix.BRADELIA.WPF.Dialogs
{
    /// <summary>
    /// Interaction logic for FeedBackDlg.xaml
    /// </summary>
    public partial class FeedBackDlg : Window
    {
        /// <summary>
        /// Defaults to 1000; each change rewrites the limit warning text and re-evaluates Submit.
        /// </summary>
        public static readonly DependencyProperty CharacterLimitProperty = DependencyProperty.Register("CharacterLimit", typeof(int), typeof(FeedBackDlg), new PropertyMetadata(1000, updateCharacterLimitCallBack));

        public IMSuiteCommand Command { get; }

        /// <summary>
        /// Two assembly-name prefixes map to embedded logos; any other name gives no image.
        /// </summary>
        public ImageSource LogoImage
        {
            get
            {
                switch (AssemblyFacade.Instance.AssemblyName_NonDev)
                {
                    case var k when k.StartsWith("HangerWorksPro"):
                        //Show braterio branded window
                        return EmbeddedResource.BraterioHangerWorks.BitmapImage;
                    case var k when k.StartsWith("BIMPro"):
                        //Show bimpro branded window
                        return EmbeddedResource.BIMPRO_Logo.BitmapImage;
                    default:
                        return null;
                }
            }
        }

        public int CharacterLimit
        {
            get => (int)GetValue(CharacterLimitProperty);
            set => SetValue(CharacterLimitProperty, value);
        }

        public bool SendPostiveFeedback { get; }

        public FeedBackDlg(bool sendPostiveFeedback)
        {
            this.MergeBradeLiaResourceDictionary();
            // Named elements such as txtBlock_Description exist only after InitializeComponent.
            InitializeComponent();
            txtBlock_Description.Text = sendPostiveFeedback ? "What did you like?" : "Is there something we can do better?";
            // Sets the warning and Submit state before any typing happens.
            updateSubmitAndWarnings();
            // Must be assigned before Command is built, because the command's Name reads it,
            // giving for example "Feedback - Positive Clicked".
            SendPostiveFeedback = sendPostiveFeedback;

            Command = new BradeLiaCommand(BradeLiaProducts.CommandProduct)
            {
                SubGroup = "Internal Analytics",
                ModelName = string.Empty,
                ModelYear = Log.ApplicationYear,
                Name = $"Feedback - {(SendPostiveFeedback ? "Positive" : "Negative")} Clicked"
            };
        }

        //------------------Dragmove of window----------------
        private void DragMove(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                if (e.ChangedButton == MouseButton.Left)
                {
                    // The parameterless call resolves to Window.DragMove, which throws
                    // InvalidOperationException when the left button is not pressed; the empty
                    // catch swallows that.
                    DragMove();
                    e.Handled = true;
                }
            }
            catch
            {
                // ignored
            }
        }

        private void txtBox_FeedBack_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            var text = txtBox_FeedBack.Text;
            updateSubmitAndWarnings();
        }

        private void txtBox_FeedBack_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only while the box is empty, Space or Return as the first key is swallowed, so
            // feedback cannot be started with them from the keyboard.
            if (txtBox_FeedBack.Text.Length == 0)
            {
                if (e.Key == Key.Space || e.Key == Key.Return || e.Key == Key.Return)
                {
                    e.Handled = true;
                }
            }
        }

        private void updateSubmitAndWarnings()
        {
            var text = txtBox_FeedBack.Text;
            bool hasText = text.Length > 0;
            // For example, with the default limit of 1000, a 1001-character entry shows the limit
            // warning and disables Submit, while an empty entry shows the empty-text warning.
            bool withinCharacterLimit = text.Length <= CharacterLimit;

            txtBlock_FeedBackWarning.Visibility = hasText ? Visibility.Collapsed : Visibility.Visible;
            txtBlock_CharacterLimitReached.Visibility = withinCharacterLimit ? Visibility.Collapsed : Visibility.Visible;

            btn_Submit.IsEnabled = hasText && withinCharacterLimit;
            // A disabled Submit is also dimmed to half opacity.
            btn_Submit.Opacity = btn_Submit.IsEnabled ? 1 : 0.5;
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private static void updateCharacterLimitCallBack(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var thisWindow = dependencyObject as FeedBackDlg;
            if (thisWindow == null) { return; }
            thisWindow.txtBlock_CharacterLimitReached.Text = $"*Character limit exceeded. No more than {thisWindow.CharacterLimit} characters allowed.";
            thisWindow.updateSubmitAndWarnings();
        }

        private void Submit(object sender, RoutedEventArgs e)
        {
            try
            {
                // The command tracked second to last is preferred, and the last command is used
                // when none is tracked.
                var lastCommandBackTwo = CommandStack.SecondToLastTracker?.Command;
                var commandToSubmit = lastCommandBackTwo ?? CommandStack.LastCommand;

                // Prefix and product always come from the last command, not from commandToSubmit,
                // falling back to the application product.
                string blockProductPrefix = CommandStack.LastCommand?.ProductPrefix ?? BradeLiaProducts.ApplicationProduct.Prefix;
                string eventName = "Feedback";
                var quantity = 1;
                string feedBackType = SendPostiveFeedback ? "Positive" : "Negative";
                string message = txtBox_FeedBack.Text;
                string visitValue = "0";
                string value = feedBackType;
                // Name, subgroup and model fall back first to the last command and then to empty
                // text; the model year falls back to the application year.
                string blockName = commandToSubmit?.Name ?? CommandStack.LastCommand?.Name ?? "";
                string blockSubGroup = commandToSubmit?.SubGroup ?? CommandStack.LastCommand?.SubGroup ?? "";
                string blockProduct = CommandStack.LastCommand?.Product ?? BradeLiaProducts.ApplicationProduct.Name;
                string modelName = commandToSubmit?.ModelName ?? CommandStack.LastCommand?.ModelName ?? "";
                string modelYear = commandToSubmit?.ModelYear ?? CommandStack.LastCommand?.ModelYear ?? Log.ApplicationYear;

                ChurnZeroClient.PostEvent(blockProductPrefix, eventName, quantity, message, visitValue, value, blockName, blockProduct, blockSubGroup, modelName, modelYear);
            }
            catch (System.Exception)
            {
                // ignored
            }
            // Reached even after a failed post, so the dialog always closes on Submit.
            Close();
        }
    }
}
