/*
 * Shows a non-modal results pop-up with a message for a given duration, placed by left and top
 * offsets that default to 100 and 75. A null message throws before any window is created.
 */
using BradeLia.UI.Extensions;
using System.Windows;

namespace CydeVio.Utils
{
    public static class DialogUtils
    {
        private const double DefaultLeftOffset = 100;
        private const double DefaultTopOffset = 75;

        public static void DisplayNotificationPopUp(string message, 
            double displayDuration, 
            double leftOffset = DefaultLeftOffset, 
            double topOffset = DefaultTopOffset,
            Window owner = null)
        {
            BradeLia.Net.Extensions.System_Classes.ValidationExtensions.ThrowIfNull(message, nameof(message));

            var popUpWindow = new CydeVio.Dialogs.BradeLiaResultsPopUp(message);
            popUpWindow.DisplayDuration = displayDuration;
            popUpWindow.LeftOffsetFromEdge = leftOffset;
            popUpWindow.TopOffsetFromEdge = topOffset;

            // An explicit owner becomes the pop-up's parent; otherwise the Revit main window is
            // made its owner. Both paths use a manual startup location rather than centring.
            if (owner != null)
            {
                popUpWindow.SetOwner(owner);
                popUpWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            }
            else
            {
                popUpWindow.SetRevitAsWindowOwner(WindowStartupLocation.Manual);
            }

            popUpWindow.Show();
        }
    }
}
