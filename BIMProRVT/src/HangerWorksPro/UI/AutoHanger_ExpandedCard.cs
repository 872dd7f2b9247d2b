using System.Windows.Controls;

namespace HangerWorksPro.UI
{
    /// <summary>
    /// Expanded card of an auto hanger rule in the rules list. The list sets the rule's view model as its DataContext.
    /// </summary>
    public class AutoHanger_ExpandedCard : UserControl
    {
    }
}
