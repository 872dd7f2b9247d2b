using System.Windows;

namespace DirectShapeControl.Ribbon
{
    /// <summary>
    /// The hanger pickers show their bars in the host's options bar through this class. The options
    /// bar itself is run by ObroLix.HELPERS.RibbonController, which the other tools use, so the
    /// hanger bars and theirs replace each other in the same place.
    /// </summary>
    public static class RibbonController
    {
        /// <summary>
        /// Puts the bar in the options bar. hideHostBar is passed on to ObroLix as it is; the hanger
        /// pickers leave it out.
        /// </summary>
        public static void ShowOptionsBar(FrameworkElement bar, bool hideHostBar = false)
        {
            ObroLix.HELPERS.RibbonController.ShowOptionsBar(bar, hideHostBar);
        }

        /// <summary>
        /// Hides the bar shown last and gives the options bar back to the host.
        /// </summary>
        public static void HideOptionsBar()
        {
            ObroLix.HELPERS.RibbonController.HideOptionsBar();
        }

        /// <summary>
        /// Takes the bar shown last out of the options bar for good.
        /// </summary>
        public static void RemoveOptionsBar()
        {
            ObroLix.HELPERS.RibbonController.RemoveOptionsBar();
        }
    }
}
