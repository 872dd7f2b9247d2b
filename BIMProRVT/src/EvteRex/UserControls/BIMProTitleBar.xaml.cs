/*
 * Custom title bar that finds its host Window once loaded and then drives it: dragging moves the
 * window, buttons close, minimize or toggle maximize, and two feedback buttons open a modal
 * feedback dialog. The handlers work through ParentWindow, which stays null until the Loaded event
 * runs, so the handlers that check it do nothing before then. After each drag or resize the
 * max/restore button glyph is refreshed from the window state.
 */
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.Logging.Analytics;
using BradeLia.UI.Extensions;
using CydeVio;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace EvteRex.UserControls
{
    /// <summary>
    ///Custom titlebar, exposing properties for the window title, window icon, minimize, maximize/restore and exit buttons
    /// </summary>
    public partial class BIMProTitleBar : UserControl
    {
        private Window ParentWindow { get; set; }
        /// <summary>
        /// Null when no embedded resource matches the product icon name, because of the
        /// null-conditional access.
        /// </summary>
        public ImageSource LogoImage => BradeLia.UI.Extensions.EmbeddedResource.GetResourceByName(BradeLia.Common.Products.BradeLiaProducts.CommandProduct.IconFileName)?.BitmapImage;

        public BIMProTitleBar()
        {
            InitializeComponent();
            Loaded += BIMProTitleBar_Loaded;
        }

        //Determines whether or not the title bar is being displayed in a Maximized window
        public bool IsMaximized => ParentWindow?.WindowState == WindowState.Maximized;

        #region Event Handlers

        void BIMProTitleBar_Loaded(object sender, RoutedEventArgs e)
        {
            ParentWindow = this.FindParent<Window>();
        }

        //Allows the window to be moved by clicking and dragging the title bar
        void DragMove(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.ChangedButton == MouseButton.Left)
                {
                    if (ParentWindow == null) { return; }
                    // Dragging a maximized window first restores it and places it so the cursor
                    // sits at its horizontal middle, with Top set to 0; for example, cursor X 800
                    // and width 600 give Left 200.
                    if (ParentWindow.WindowState == WindowState.Maximized)
                    {
                        ParentWindow.WindowState = WindowState.Normal;
                        var p = e.GetPosition(ParentWindow);
                        ParentWindow.Left = p.X - (ParentWindow.ActualWidth / 2);
                        ParentWindow.Top = 0;
                    }
                    // Window.DragMove runs until the mouse is released and throws if the left
                    // button is not pressed; the empty catch swallows that and any other error.
                    ParentWindow.DragMove();
                    updateMinMaxIcon();
                    e.Handled = true;
                }
            }
            catch { }
        }

        void btn_Like_Click(object sender, RoutedEventArgs e)
        {
            sendFeendBack(true);
        }

        void btn_Dislike_Click(object sender, RoutedEventArgs e)
        {
            sendFeendBack(false);
        }

        private void sendFeendBack(bool sendPositiveFeeB)
        {
            try
            {
                var dialog = new ObroLix.BRADELIA.WPF.Controls.FeedBackDlg(sendPositiveFeeB)
                {
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                };

                // The ResultTracker built from the dialog's Command is disposed only after the
                // modal ShowDialog call returns.
                using (var result = new ResultTracker(dialog.Command))
                {
                    dialog.ShowDialog();
                }
            }
            catch { }
        }

        //Closes the window
        void btn_X_Click(object sender, RoutedEventArgs e)
        {
            this.FindParent<Window>();
            if (ParentWindow == null) { return; }
            ParentWindow.Close();
        }

        //Maximizes/minimizes the window
        void btn_MinMax_Click(object sender, RoutedEventArgs e)
        {
            handleResize();
        }

        //Minimizes the window, hiding it in the Taskbar
        void btn_Minimize_Click(object sender, RoutedEventArgs e)
        {
            // Only windows deriving from BIMProWindow are minimized here; for any other host the
            // click does nothing.
            if (ParentWindow is BIMProWindow win)
                win.Minimize();
        }

        void handleResize()
        {
            if (ParentWindow == null) { return; }
            ParentWindow.WindowState = ParentWindow?.WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
            updateMinMaxIcon();
        }

        void updateMinMaxIcon()
        {
            // Shows one glyph while maximized and the other in every other state.
            btn_MinMax.Content = ParentWindow?.WindowState == WindowState.Maximized ? "\uE923" : "\uE922";
        }
        #endregion
    }
}
