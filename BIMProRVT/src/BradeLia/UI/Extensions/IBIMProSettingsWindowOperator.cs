using System.Windows.Controls;

namespace BradeLia.UI.Extensions
{
    /// <summary>
    /// Needs to be kept updated with any changes made in the BIMPro_Customer or the BIMPro_Settings library.
    /// </summary>
    public interface IBIMProSettingsWindowOperator : IBIMProSettingsListBoxOperator
    {
        bool Run { get; set; }
        bool Save { get; set; }

        /// <summary>
        /// These flags turn list features on or off in the window.
        /// </summary>
        bool DragDropEnabled { get; }

        bool AddRemoveEnabled { get; }

        bool SearchEnabled { get; }

        void Close();

        double Height { get; }
        double Width { get; }
        string Title { get; }
        string Header { get; }
        string Description { get; }

        System.Windows.Visibility CancelVisibility { get; }
        System.Windows.Visibility SaveAndCloseVisibility { get; }
        System.Windows.Visibility SaveAndRunVisibility { get; }
        /// <summary>
        /// Label for the button whose visibility SaveAndRunVisibility sets.
        /// </summary>
        string SaveAndRunButtonText { get; }
    }
}
