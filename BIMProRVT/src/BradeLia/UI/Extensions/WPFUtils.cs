using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using BradeLia.Logging;
using BradeLia.Net.Extensions.System_Classes;


namespace BradeLia.UI.Extensions
{
    /// <summary>
    /// A class that provides extension methods for WPF.
    /// </summary>
    internal static class WPFUtils
    {
        #region Kernel32.dll
        /// <summary>
        /// Retrieves the thread identifier of the calling thread.
        /// </summary>
        /// <returns>
        /// The thread identifier of the calling thread.
        /// </returns>
        [DllImport("kernel32.dll")]
        public static extern uint GetCurrentThreadId();
        #endregion Kernel32.dll

        #region User32.dll

        /// <summary>
        /// Retrieves the handle to the monitor that has the largest area of intersection with a specified window.
        /// </summary>
        /// <param name="hwnd">A handle to the window of interest.</param>
        /// <param name="dwFlags">Determines the function's return value if the window does not intersect any display monitor.</param>
        /// <returns>
        /// If the window intersects one or more display monitor rectangles, the return value is an HMONITOR handle to the display monitor that has the largest area of intersection 
        /// with the window.
        /// If the window does not intersect a display monitor, the return value depends on the value of dwFlags.
        /// </returns>
        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromWindow(IntPtr hwnd, uint dwFlags);


        /// <summary>
        /// Gets the DPI for a given monitor. This function is only available on Windows 8.1 and newer.
        /// </summary>
        /// <param name="hmonitor"></param>
        /// <param name="dpiType"></param>
        /// <param name="dpiX"></param>
        /// <param name="dpiY"></param>
        /// <returns>HResult to check; zero on success.</returns>
        [DllImport("shcore.dll")]
        private static extern int GetDpiForMonitor(IntPtr hmonitor, int dpiType, out uint dpiX, out uint dpiY);

        /// <summary>
        /// Makes MonitorFromWindow return the nearest display monitor when the window does not intersect any.
        /// </summary>
        const int MONITOR_DEFAULTTONEAREST = 2;


        /// <summary>
        /// Used to retrieve DPI from monitor
        /// </summary>
        const int MDT_EFFECTIVE_DPI = 0;
        #endregion User.dll



        #region Definitions
        /// <summary>
        /// Represents the classic DPI setting on Windows. 
        /// This amount of scale is reduced in high DPI systems.
        /// </summary>
        private const double DefaultDPI = 96.0;
        #endregion Definitions


        /// <summary>
        /// Used to compute the window zoom scale based off the screen dpi.
        /// </summary>
        /// <param name="window"></param>
        /// <returns>The scale factor for the window and its content.</returns>
        public static double GetScaleFactor(this Window window)
        {
            // When the monitor or DPI call fails, or an exception is thrown, the scale factor is
            // 1.0.
            window.ThrowIfNull(nameof(window));

            try
            {
                IntPtr monHandle = IntPtr.Zero;
                WindowInteropHelper windowInteropHlpr = new WindowInteropHelper(window);


                // NEAREST makes sure a window placed off screen still maps to a monitor.
                monHandle = MonitorFromWindow(windowInteropHlpr.Handle, MONITOR_DEFAULTTONEAREST);

                if (monHandle != IntPtr.Zero && GetDpiForMonitor(monHandle, MDT_EFFECTIVE_DPI, out uint dpiX, out uint _)== 0)
                {
                    // The effective DPI is divided by 96, so 144 DPI gives 1.5 and 120 DPI gives
                    // 1.25.
                    return dpiX / DefaultDPI;
                }


            }
            catch (Exception exception)
            {
                Log.Instance.Error(exception);
            }

            return 1.0; // Normal configuration
        }

        /// <summary>
        /// Use this method to set the windows owner.
        /// </summary>
        /// <param name="window">The window to assign the owner for.</param>
        /// <param name="ownerWindow">The owner of the window.</param>
        public static void SetOwner(this Window window, Window ownerWindow)
        {
            SetOwner(window, new WindowInteropHelper(ownerWindow).Handle);
        }

        /// <summary>
        /// Use this method to set the windows owner.
        /// </summary>
        /// <param name="window">The window to assign the owner for.</param>
        /// <param name="ownerHandle">The handle of the owner of the window.</param>
        public static void SetOwner(this Window window, IntPtr ownerHandle)
        {
            window.ThrowIfNull(nameof(window));
            // A zero handle is rejected, since an unowned window would not stay in front of its
            // owner.
            if (ownerHandle == IntPtr.Zero)
            {
                throw new ArgumentException($"Unable to set the owner for a window {window.Title}. Invalid owner handle is provided.", nameof(ownerHandle));
            }
            try
            {
                // Owner is set through the interop helper so that a native handle, not only a WPF
                // Window, can own the dialog.
                WindowInteropHelper helper = new WindowInteropHelper(window)
                {
                    Owner = ownerHandle
                };
            }
            catch (Exception exception)
            {
                Log.Instance.Error(exception, $"Unable to set the owner for a window {window.Title}");
            }
        }

        public static void SetRevitAsWindowOwner(this Window dlg, WindowStartupLocation startupLocation = WindowStartupLocation.CenterOwner)
        {
            if (dlg == null)
            {
                Log.Instance.Error($"invalid parameter {dlg} in SetRevitAsWindowOwner", new StackTrace());
                return;
            }
            // The startup location is set before the owner is assigned, and it is kept even when
            // no owner handle is available.
            dlg.WindowStartupLocation = startupLocation;

            WindowInteropHelper helper = new WindowInteropHelper(dlg);
            var ownerHandle = BradeLia.Net.Utilities.PluginRunTime.Instance.OwnerApplicationHandle;
            if (ownerHandle != IntPtr.Zero)
            {
                helper.Owner = ownerHandle;
                return;
            }

            // With no owner handle the dialog still opens, but without an owner.
            Log.Instance.Error("could not find RevitWindowHandle in SetRevitAsWindowOwner", new StackTrace());
        }
    }
}
