using System.Windows.Controls;

namespace HangerWorksPro.UI
{
    /// <summary>
    /// Hanger choice of the single quick hanger dialog. The dialog's view model is its DataContext.
    /// </summary>
    public class QuickHanger_SelectHanger : UserControl
    {
    }
}
