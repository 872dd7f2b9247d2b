/*
 * Code-behind for a custom title bar control that drives its host window. Once the control is
 * loaded it finds the parent Window, then handles dragging, minimizing, maximizing or restoring,
 * closing, and the like and dislike feedback buttons. Every window action goes through
 * ParentWindow, so none of them does anything until Loaded has run. The max/restore button glyph
 * is refreshed after each state change made through this control.
 */
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.Common.Products;
using BradeLia.Logging.Analytics;
using BradeLia.UI.Extensions;
using EvteRex;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace EvteRex.UserControls
{
    /// <summary>
    /// Interaction logic for BIMProTitleBar.xaml
    /// </summary>
    public partial class BIMProTitleBar : UserControl
    {
        private Window ParentWindow { get; set; }

        /// <summary>
        /// Null-conditional access yields null when no embedded resource matches the product's icon
        /// file name.
        /// </summary>
        public ImageSource LogoImage => EmbeddedResource.GetResourceByName(BradeLiaProducts.CommandProduct.IconFileName)?.BitmapImage;

        public BIMProTitleBar()
        {
            InitializeComponent();
            Loaded += BIMProTitleBar_Loaded;
        }

        public bool IsMaximized => ParentWindow?.WindowState == WindowState.Maximized;

        /// <summary>
        /// Runs on Loaded rather than in the constructor, because in WPF a control is attached to
        /// its window only by the time it is loaded.
        /// </summary>
        private void BIMProTitleBar_Loaded(object sender, RoutedEventArgs e)
        {
            ParentWindow = this.FindParent<Window>();
        }

        private void DragMove(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.ChangedButton == MouseButton.Left)
                {
                    if (ParentWindow == null)
                        return;

                    // A maximized window is restored before dragging and moved so that it is
                    // centred horizontally on the pointer: with the mouse at X 1300 and an
                    // ActualWidth of 1000, Left becomes 800 and Top becomes 0.
                    if (ParentWindow.WindowState == WindowState.Maximized)
                    {
                        ParentWindow.WindowState = WindowState.Normal;

                        System.Windows.Point mousePos = e.GetPosition(ParentWindow);
                        ParentWindow.Left = mousePos.X - ParentWindow.ActualWidth / 2;
                        ParentWindow.Top = 0;
                    }

                    // Window.DragMove blocks until the left button is released; the catch below
                    // swallows the InvalidOperationException that WPF throws if the button is no
                    // longer pressed.
                    ParentWindow.DragMove();
                    updateMinMaxIcon();

                    e.Handled = true;
                }
            }
            catch
            {
                // Do nothing...
            }

        }

        private void btn_Like_Click(object sender, RoutedEventArgs e)
        {
            sendFeendBack(true);
        }

        private void btn_Dislike_Click(object sender, RoutedEventArgs e)
        {
            sendFeendBack(false);
        }

        /// <summary>
        /// Shows the feedback dialog modally inside a ResultTracker scope for the dialog's Command;
        /// any exception is swallowed, so a feedback failure never reaches the title bar.
        /// </summary>
        private void sendFeendBack(bool sendPositiveFeedBack)
        {
            try
            {
                var feedbackWindow = new FeedBackDlg(sendPositiveFeedBack);
                feedbackWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                using (new ResultTracker(feedbackWindow.Command, null, false))
                {
                    feedbackWindow.ShowDialog();
                }
            }
            catch { }
        }

        private void btn_X_Click(object sender, RoutedEventArgs e)
        {
            var parent = this.FindParent<Window>();
            if (ParentWindow == null)
                return;

            ParentWindow.Close();
        }

        private void btn_MinMax_Click(object sender, RoutedEventArgs e)
        {
            handleResize();
        }

        private void btn_Minimize_Click(object sender, RoutedEventArgs e)
        {
            // Minimizes only when the host is a BIMProWindow; for any other window the button does
            // nothing.
            if (ParentWindow is BIMProWindow window)
            {
                ParentWindow.WindowState = WindowState.Minimized;
            }
        }

        void handleResize()
        {
            if (ParentWindow == null)
                return;

            // Toggles between maximized and normal; a window in any other state, including
            // minimized, becomes maximized.
            ParentWindow.WindowState = ParentWindow?.WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
            updateMinMaxIcon();
        }

        private void updateMinMaxIcon()
        {
            btn_MinMax.Content = ParentWindow?.WindowState == WindowState.Maximized ? "\uE923" : "\uE922"; //Windows minimize and maximize Icons
        }
    }
}
