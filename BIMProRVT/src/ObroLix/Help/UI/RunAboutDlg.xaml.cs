/*
 * Shows the about window: descriptive text and contact details with links, a logo, and a text
 * panel that scrolls by itself on a timer. Typing certain words toggles the log's debug and trace
 * modes and shows or hides the matching indicator. The constructor wires up the timer, the
 * hyperlinks and the Closing handler. OnWindowClosing unwinds them and ends by calling Dispose to
 * release the timer.
 */
using System;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.UI.Extensions;
using Timer = System.Timers.Timer;
using BradeLia.Common;
using BradeLia.Common.Constants;
using System.Diagnostics;
using Control = System.Windows.Forms.Control;
using System.ComponentModel;
using BradeLia.Revit.Ribbon;
using BradeLia.Logging;
using BradeLia.Fab.Authentication;
using CydeVio.Dialogs;

namespace ObroLix.Help.UI
{
    public partial class RunAboutDlg : BIMProWindow
    {
        #region Fields
        /// <summary>
        /// Plain text placed in front of the first link in tbAbout.
        /// </summary>
        private string _message;
        /// <summary>
        /// Version line and contact text placed in front of the second link in tbCompanyInfo.
        /// </summary>
        private string _address;

        /// <summary>
        /// Current vertical scroll position, advanced by one on each timer tick and passed to
        /// ScrollToVerticalOffset.
        /// </summary>
        private double _offset;
        /// <summary>
        /// A System.Timers.Timer, so its Elapsed event runs on a pool thread, not on the UI thread.
        /// </summary>
        private Timer _timer;

        /// <summary>
        /// Kept as a field so its navigation handler can be removed when the window closes.
        /// </summary>
        private Hyperlink _link;

        /// <summary>
        /// Letters typed so far toward "debug"; the field below tracks progress toward "trace".
        /// </summary>
        private string _debug;
        private string _trace;

        private string _versionYear;

        private const string _betaSuffix = " (Beta)";
        #endregion

        /// <summary>
        /// Passes through to the static flag on RibbonBuilder, so a binding on this property reads
        /// and changes ribbon-wide state, not state held by this window.
        /// </summary>
        public bool IsBetaEnabled
        {
            get => RibbonBuilder.IsBetaEnabled;
            set => RibbonBuilder.IsBetaEnabled = value;
        }

        internal RunAboutDlg(string versionYear)
        {
            _versionYear = versionYear;

            _debug = string.Empty;
            _trace = string.Empty;

            InitializeComponent();

            this.DataContext = this;

            // The indicators start in step with the current log modes; toggleDebug and toggleTrace
            // keep them in step afterwards.
            if (Log.DebugModeEnabled)
            {
                debug.Visibility = Visibility.Visible;
            }
            else
                debug.Visibility = Visibility.Collapsed;

            if (Log.TraceModeEnabled)
            {
                trace.Visibility = Visibility.Visible;
            }
            else
                trace.Visibility = Visibility.Collapsed;
         

            // Events
            this.Closing += OnWindowClosing;
            _link = hyperLink("our website", Urls.BRADELIA);

            _message = "FabPro is the Fabrication Professional's Software Solution, which offers custom, " +
                       "cloud-based, fabrication through installation software to better measure and manage " +
                       "the construction process.\n" +
                       "Track productivity and status; Manage processes and projects; Share information and documents.\n" +
                       "FabPro1 is the industry's first cloud-based software created by mechanical contractors and " +
                       "proven to meet the needs of the fast-paced, ever-changing construction environment.\n" +
                       "To learn more about FabPro1,\n" +
                       "Visit ";

            tbAbout.Inlines.Clear();
            tbAbout.Inlines.Add(_message);
            tbAbout.Inlines.Add(_link);

            // If no login instance exists, the null-conditional yields null and the version
            // appears blank in the interpolated string.
            string installerVersion =
                LoginData.Instance(LoginApplication.Revit)?.ApplicationVersion;

            _address = $"Version: " +
                      $"{installerVersion}" +
                      "\n\nBRADELIA CORP\n(555) 010-0199\n";

            Hyperlink hLink = hyperLink("BRADELIA.EXAMPLE", Urls.BRADELIA);
            tbCompanyInfo.Inlines.Clear();
            tbCompanyInfo.Inlines.Add(_address);
            tbCompanyInfo.Inlines.Add(hLink);

            _offset = 0;
            // A 150 ms interval with one unit per tick moves the text about seven units per
            // second.
            _timer = new Timer(150);
            _timer.Elapsed += OnTimerElapsed;
            _timer.Enabled = true;
        }
#pragma warning disable CS0108
        /// <inheritdoc/>
        public override void Dispose()
#pragma warning restore CS0108
        {
            // Releases the base resources and then the timer. OnWindowClosing calls this as its
            // last step.
            base.Dispose();
            _timer.Dispose();
        }

        private void launchCredits(object sender, RoutedEventArgs e)
        {
            Credits credits = new Credits();
            credits.ShowDialog();
        }

        private Hyperlink hyperLink(string displayText, Uri uri)
        {
            Hyperlink hLink = new Hyperlink(new Run(displayText))
            {
                NavigateUri = uri
            };
            // A WPF hyperlink outside a navigation host does not open its target by itself, so
            // this handler launches it.
            hLink.RequestNavigate += Link_RequestNavigate;

            return hLink;
        }

        private void Link_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The URI is passed to explorer.exe, which opens it with the system's default handler.
            Process.Start("explorer.exe", e.Uri.ToString());
        }

        private void Logo_Loaded(object sender, RoutedEventArgs e)
        {
            // Passes the logo's native bitmap handle to Image_Loaded.
            Image_Loaded(sender, EmbeddedResource.BIMPRO_Logo.IntPtr);
        }

        private void Image_Loaded(object sender, IntPtr pIcon)
        {
            // Converts the native bitmap handle into a WPF BitmapSource with no cropping, then
            // assigns it to the Image that raised Loaded.
            BitmapSource bsource = Imaging.CreateBitmapSourceFromHBitmap(pIcon,
                IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

            (sender as Image).Source = bsource;
        }

        /// <summary>
        /// Each key goes to both word trackers, and each tracker is checked for a finished word
        /// right after its update. E belongs to both words: it advances whichever prefix it fits
        /// and resets the other.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            getDebugKeyEntry(e);
            toggleDebug();
            getTraceKeyEntry(e);
            toggleTrace();
        }

        /// <summary>
        /// Builds _debug one letter at a time, and each letter must follow the exact prefix before
        /// it or the buffer clears. Keys not listed leave the buffer unchanged, so typing d, e, x,
        /// b, u, g still reaches "debug". Enter and Escape close the window.
        /// </summary>
        private void getDebugKeyEntry(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                case Key.Escape:
                    this.Close();
                    break;
                case Key.D:
                    // Any partial progress is dropped, so pressing D twice leaves "d" rather than
                    // "dd".
                    if (!string.Equals(_debug, string.Empty, StringComparison.InvariantCultureIgnoreCase))
                    {
                        _debug = string.Empty;
                    }

                    _debug += "d";
                    break;
                case Key.E:
                    if (!string.Equals(_debug,"d",StringComparison.InvariantCultureIgnoreCase))
                    {
                        _debug = string.Empty;
                        return;
                    }

                    _debug += "e";
                    break;
                case Key.B:
                    if (!string.Equals(_debug, "de", StringComparison.InvariantCultureIgnoreCase))
                    {
                        _debug = string.Empty;
                        return;
                    }

                    _debug += "b";
                    break;
                case Key.U:
                    if (!string.Equals(_debug, "deb", StringComparison.InvariantCultureIgnoreCase))
                    {
                        _debug = string.Empty;
                        return;
                    }

                    _debug += "u";
                    break;
                case Key.G:
                    if (!string.Equals(_debug, "debu", StringComparison.InvariantCultureIgnoreCase))
                    {
                        _debug = string.Empty;
                        return;
                    }

                    _debug += "g";
                    break;
            }
        }

        /// <summary>
        /// Same scheme as the debug tracker, spelling "trace" and restarting at "t" whenever T is
        /// pressed.
        /// </summary>
        private void getTraceKeyEntry(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                case Key.Escape:
                    this.Close();
                    break;
                case Key.T:
                    if (!string.Equals(_trace, string.Empty, StringComparison.InvariantCultureIgnoreCase))
                    {
                        _trace = string.Empty;
                    }

                    _trace += "t";
                    break;
                case Key.R:
                    if (!string.Equals(_trace, "t", StringComparison.InvariantCultureIgnoreCase))
                    {
                        _trace = string.Empty;
                        return;
                    }

                    _trace += "r";
                    break;
                case Key.A:
                    if (!string.Equals(_trace, "tr", StringComparison.InvariantCultureIgnoreCase))
                    {
                        _trace = string.Empty;
                        return;
                    }

                    _trace += "a";
                    break;
                case Key.C:
                    if (!string.Equals(_trace, "tra", StringComparison.InvariantCultureIgnoreCase))
                    {
                        _trace = string.Empty;
                        return;
                    }

                    _trace += "c";
                    break;
                case Key.E:
                    if (!string.Equals(_trace, "trac", StringComparison.InvariantCultureIgnoreCase))
                    {
                        _trace = string.Empty;
                        return;
                    }

                    _trace += "e";
                    break;
            }

        }

        private void toggleDebug()
        {
            // Once the word is complete, the mode flips and the indicator follows the new state.
            // The buffer then clears, so typing the word again flips the mode back.
            if (_debug == "debug")
            {
                Log.ToggleDebugMode();
                if (Log.DebugModeEnabled)
                {
                    debug.Visibility = Visibility.Visible;
                }
                else
                    debug.Visibility = Visibility.Collapsed;

                _debug = string.Empty;
            }
        }

        private void toggleTrace()
        {
            if (_trace == "trace")
            {
                // Trace works like debug: flip the mode, match the indicator to the result, then
                // clear the buffer.
                Log.ToggleTraceMode();
                if (Log.TraceModeEnabled)
                {
                    trace.Visibility = Visibility.Visible;
                }
                else
                    trace.Visibility = Visibility.Collapsed;

                _trace = string.Empty;
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Stops the timer first so no further ticks run. It then detaches both link handlers and
        /// this handler, and finally disposes.
        /// </summary>
        private void OnWindowClosing(object sender, CancelEventArgs e)
        {
            _timer.Enabled = false;
            _timer.Stop();

            _link.RequestNavigate -= Link_RequestNavigate;
            _timer.Elapsed -= OnTimerElapsed;
            this.Closing -= OnWindowClosing;

            // The company link was a local in the constructor, so it is found again among
            // tbCompanyInfo's inlines to detach its handler.
            foreach (Hyperlink lnk in tbCompanyInfo.Inlines.OfType<Hyperlink>())
            {
                lnk.RequestNavigate -= Link_RequestNavigate;
            }

            Dispose();
        }

        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Dispatcher.Invoke runs the scrolling on the UI thread, which owns pScrollViewer.
            pScrollViewer.Dispatcher.Invoke(() =>
            {
                _offset++;
                // Wraps back to the top once the offset passes the viewer's height plus 30. With a
                // height of 200, it scrolls down to 230, and the next tick (231) resets it to 0.
                if (_offset > (pScrollViewer.Height + 30))
                {
                    _offset = 0;
                }
                pScrollViewer.ScrollToVerticalOffset(_offset);
            });
        }
    }
}
