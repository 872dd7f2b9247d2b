using System.Windows;
using UIFramework;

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

        /// <summary>
        /// Puts the bar in the host's options bar. With hideHostBar, the bar takes the place of the host's own bar (the
        /// tools that pick one element at a time and end the pick with their bar's own buttons); without it, the
        /// host's bar stays beside it (its Finish and Cancel end a pick of several elements).
        /// </summary>
        internal static void ShowOptionsBar(FrameworkElement bar, bool hideHostBar = false)
        {
            HideOptionsBar();
            OptionsBar = bar;
            if (OptionsBar != null)
            {
                OptionsBar.Visibility = Visibility.Visible;
                if (OptionsBarPlace.AddInBar != null)
                    OptionsBarPlace.AddInBar.Content = OptionsBar;
                if (hideHostBar && OptionsBarPlace.HostBar != null)
                    OptionsBarPlace.HostBar.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Hides the bar shown last and gives the host its own bar back; the bar can be shown again.
        /// </summary>
        internal static void HideOptionsBar()
        {
            if (OptionsBar != null)
                OptionsBar.Visibility = Visibility.Collapsed;
            if (OptionsBarPlace.HostBar != null)
                OptionsBarPlace.HostBar.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Hides the bar shown last, takes it out of the options bar and lets it go.
        /// </summary>
        internal static void RemoveOptionsBar()
        {
            HideOptionsBar();
            if (OptionsBarPlace.AddInBar != null)
                OptionsBarPlace.AddInBar.Content = null;
            OptionsBar = null;
        }
    }
}
