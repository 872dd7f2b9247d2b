/*
 * Shows a result string in a small window that places itself near the upper-right corner of the
 * screen holding its owner, or else the application's main window, and closes itself after
 * DisplayDuration seconds. The Loaded handler places the window and then starts a one-shot timer
 * whose tick calls Close. While FadeOut is true, the Closing handler detaches itself, cancels that
 * close and runs a two-second fade to zero opacity, whose completion calls Close again and now
 * goes through. CloseWindow clears FadeOut first, so its close skips the fade.
 */
using BradeLia.Common.Products;
using BradeLia.Net.Utilities;
using BradeLia.UI.Extensions;
using CydeVio.Dialogs.ViewModels;
using CydeVio.Dialogs.ViewModels.Message;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace CydeVio.Dialogs
{
    /// <summary>
    /// Interaction logic for BradeLiaResultsPopUp.xaml
    /// </summary>
    public partial class BradeLiaResultsPopUp : Window
    {
        /// <summary>
        /// Number of seconds the window stays up before the timer starts closing it.
        /// </summary>
        public static readonly DependencyProperty DisplayDurationProperty =
          DependencyProperty.Register(nameof(DisplayDuration), typeof(double), typeof(BradeLiaResultsPopUp), new PropertyMetadata(2.0));

        /// <summary>
        /// Gap in WPF units between the working area's right edge and the window's right edge,
        /// subtracted after scaling.
        /// </summary>
        public static readonly DependencyProperty LeftOffsetFromEdgeProperty =
           DependencyProperty.Register(nameof(LeftOffsetFromEdge), typeof(double), typeof(BradeLiaResultsPopUp), new PropertyMetadata(100.0));

        /// <summary>
        /// Added to the working area's top before dividing by the scale factor, so unlike the left
        /// offset it counts in screen pixels.
        /// </summary>
        public static readonly DependencyProperty TopOffsetFromEdgeProperty =
           DependencyProperty.Register(nameof(TopOffsetFromEdge), typeof(double), typeof(BradeLiaResultsPopUp), new PropertyMetadata(70.0));

        public double DisplayDuration
        {
            get => (double)GetValue(DisplayDurationProperty);
            set => SetValue(DisplayDurationProperty, value);
        }

        public double LeftOffsetFromEdge
        {
            get => (double)GetValue(LeftOffsetFromEdgeProperty);
            set => SetValue(LeftOffsetFromEdgeProperty, value);
        }

        public double TopOffsetFromEdge
        {
            get => (double)GetValue(TopOffsetFromEdgeProperty);
            set => SetValue(TopOffsetFromEdgeProperty, value);
        }

        /// <summary>
        /// While true, the next Close is cancelled and turned into a fade-out.
        /// </summary>
        private bool FadeOut { get; set; } = true;

        /// <summary>
        /// Handlers are attached before the window is shown, so placement and the close timer run
        /// on the first load.
        /// </summary>
        public BradeLiaResultsPopUp(string resultString)
        {
            InitializeComponent();
            Loaded += BradeLiaResultsPopUp_Loaded;
            Closing += BradeLiaResultsPopUp_Closing;

            txtBlock_Result.Text = resultString;
        }

        private void BradeLiaResultsPopUp_Loaded(object sender, RoutedEventArgs e)
        {
            setStartupLocationFromUpperRightCornerOfCurrentScreen();

            // The countdown starts only after placement, once the window has loaded.
            startCloseTimer();
        }

        private void setStartupLocationFromUpperRightCornerOfCurrentScreen()
        {
            var helper = new System.Windows.Interop.WindowInteropHelper(this);
            // Owner is zero when no Win32 owner handle was set, which sends the lookup to the main
            // window's bounds.
            var ownerHandle = helper?.Owner;

            Screen screen = null;

            if (ownerHandle is not null && ownerHandle != System.IntPtr.Zero)
            {
                screen = Screen.FromHandle(ownerHandle.Value);
            }
            else
            {
                var mainWindow = System.Windows.Application.Current?.MainWindow;
                if (mainWindow is not null)
                {
                    // The main window's position and size are truncated to whole numbers to form
                    // the rectangle that picks the screen.
                    screen = Screen.FromRectangle(new System.Drawing.Rectangle((int)mainWindow.Left, (int)mainWindow.Top, (int)mainWindow.Width, (int)mainWindow.Height));
                }
            }

            // With no owner and no main window the screen stays null and the window keeps its
            // current position.
            if (screen is not null)
            {
                var scaleFactor = WPFUtils.GetScaleFactor(this);

                // Example: a working area right of 1920, Width 350 and an offset of 100 at scale
                // 1.25 give Left = 1920 / 1.25 - 350 - 100 = 1086.
                Left = screen.WorkingArea.Right / scaleFactor - Width - LeftOffsetFromEdge;
                // Example: a working-area top of 0, an offset of 70 and scale 1.25 give Top = (0 +
                // 70) / 1.25 = 56.
                Top = ((screen.WorkingArea.Top + TopOffsetFromEdge) / scaleFactor);
            }
        }

        private void startCloseTimer()
        {
            // A new timer is made on each call; a DispatcherTimer ticks on the UI thread, so the
            // tick can call Close directly.
            DispatcherTimer dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler(timerTick);
            dispatcherTimer.Interval = TimeSpan.FromSeconds(DisplayDuration);
            dispatcherTimer.Start();
        }

        private void timerTick(object sender, EventArgs e)
        {
            var dispatcherTimer = (System.Windows.Threading.DispatcherTimer)sender;
            // Stopping on the first tick makes the timer one-shot; otherwise it would call Close
            // again every interval.
            dispatcherTimer.Stop();
            // A new delegate for the same method and target compares equal, so this removes the
            // handler added in startCloseTimer.
            dispatcherTimer.Tick -= new EventHandler(timerTick);
            this.Close();
        }

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            // Clearing the flag first lets the Closing handler allow this close at once, without
            // the fade.
            FadeOut =false;
            Close();
        }

        private void BradeLiaResultsPopUp_Closing(object sender, CancelEventArgs e)
        {
            if (FadeOut)
            {
                // Detached before cancelling so the Close from the animation's completion is not
                // cancelled again, which would restart the fade endlessly.
                Closing -= BradeLiaResultsPopUp_Closing;

                e.Cancel = true;
                // Animates from the current opacity to 0 over two seconds.
                var closeAnimation = new DoubleAnimation(0, TimeSpan.FromSeconds(2));
                closeAnimation.Completed += (s, _) => Close();
                this.BeginAnimation(UIElement.OpacityProperty, closeAnimation);
            }

            // Also runs on the pass that cancels to start the fade; the later close from the
            // animation does not reach it, because the handler is already detached.
            WindowInteropHelper helper = new WindowInteropHelper(this);
            if (helper.Owner == PluginRunTime.Instance.OwnerApplicationHandle)
            {
                SetForegroundWindow(PluginRunTime.Instance.OwnerApplicationHandle);
            }
        }

        private void DragMove(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                if (e.ChangedButton == MouseButton.Left)
                {
                    // A maximized window is restored first and set at the top of the screen,
                    // centred horizontally on the cursor's position within the window.
                    if (WindowState == WindowState.Maximized)
                    {
                        WindowState = WindowState.Normal;

                        // Move window to current mouse position
                        Point mousePos = e.GetPosition(this);
                        Left = mousePos.X - ActualWidth / 2;
                        Top = 0;
                    }

                    // Window.DragMove throws when the left button is no longer down; the empty
                    // catch swallows that.
                    DragMove();
                    e.Handled = true;
                }
            }
            catch
            {
                // suppress
            }
        }
    }
}
