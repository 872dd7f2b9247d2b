using BradeLia.Common.Interfaces;
using BradeLia.UI.Extensions;
using System.Windows.Controls;

namespace BradeLia.UI.Extensions
{
    /// <summary>
    /// Base for every settings rule. Clone returns a copy of the rule.
    /// </summary>
    public interface IBIMProSettingsRuleBase : ISelectable, ICloneable<IBIMProSettingsRuleBase>
    {
        /// <summary>
        /// The name of the rule.
        /// </summary>
        string RuleName { get; set; }
    }

    public interface IBIMProSettingsRule : IBIMProSettingsRuleBase
    {
        UserControl GetCollapsedCard();
    }

    /// <summary>
    /// For rules that can expand and collapse.
    /// </summary>
    public interface IBIMProSettingsRuleExpandable : IBIMProSettingsRuleBase, IEditable
    {
        UserControl GetCollapsedCard();
        UserControl GetExpandedCard();
    }
}
