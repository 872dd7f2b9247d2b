namespace BradeLia.UI.Extensions
{
    using BradeLia.Revit.Application;
    using BradeLia.Revit.Utilities;

    using ObroLix.BRADELIA.WPF.Controls;


    /// <summary>
    ///     Extensions in Helpers folder mainly house extension methods which are used to solve a particular problem
    ///     for example - method for validating string etc.
    /// </summary>
    public static class BIMProWindowExtensions
    {
        /// <summary>
        /// Minimize only works for modal windows (i.e. those that are shown by ShowDialog). These windows cannot be
        /// full screened, so minimizing them has really no effect on the UI at all. (see <see href="https://stackoverflow.com/a/2584699/20103942"/>)
        ///
        /// The only way to reveal the revit window while a modal window is open is to active another window (e.g. the
        /// revit window). This effectively hides the modal window. If you are opening the window computationally, then
        /// it's important to explicitly activate a new revit window before calling ShowDialog.
        ///
        /// If the window is not opened modally, then Hide/Show work as expected
        /// </summary>
        /// <param name="window"></param>
        public static void Minimize(this BIMProWindow window)
        {
          // The window is hidden first so the Revit view can be reached while the user picks
          // elements.
          window.Hide();
          // We hide the window via window.Hide.
          var uiapp = RevitRunTime.UiApp;
          // The picked elements are not returned from here; the dialog only reopens after this
          // call returns.
          ElementSelections.PickObjects_Safe(uiapp.ActiveUIDocument.Selection, Autodesk.Revit.UI.Selection.ObjectType.Element);
          // ShowDialog blocks again, so Minimize returns only when the reopened window closes.
          window.ShowDialog();
        }
    }
}
