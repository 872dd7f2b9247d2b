using System.Windows;

namespace ObroLix.HELPERS
{
    /// <summary>
    /// Runs the options bar the tools show their bars in while they wait for picks: one bar at a
    /// time, so showing a bar replaces the one shown before.
    /// </summary>
    internal static class RibbonController
    {
        /// <summary>
        /// The bar shown last, or null once it is removed.
        /// </summary>
        internal static FrameworkElement OptionsBar { get; private set; }

        internal static void ShowOptionsBar(FrameworkElement bar, bool flag = false)
        {
            HideOptionsBar();
            OptionsBar = bar;
            if (OptionsBar != null)
                OptionsBar.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Hides the bar shown last; it can be shown again.
        /// </summary>
        internal static void HideOptionsBar()
        {
            if (OptionsBar != null)
                OptionsBar.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Hides the bar shown last and lets it go.
        /// </summary>
        internal static void RemoveOptionsBar()
        {
            HideOptionsBar();
            OptionsBar = null;
        }
    }
}
