using System.Windows.Controls;

namespace HangerWorksPro.UI
{
    /// <summary>
    /// Card of an anchor rule in the anchors setup list. The list sets the rule's view model as its DataContext.
    /// </summary>
    public class AnchorRule_Expanded : UserControl
    {
    }
}
