using System.Collections.Generic;
using ContentManager.UI.ViewModels;

namespace ContentManager.UI.FormData;

public interface IPropertyItemData
{
    /// <summary>
    /// Property available to the crow's feet key property constructor.
    /// Only stock fab part properties for the current cloud job
    /// </summary>
    List<Property_VM> AvailableProperties { get; }

    /// <summary>
    /// Maps true and false to display labels for choosing between text entry and another input
    /// mode.
    /// </summary>
    Dictionary<bool, string> IsTextEntryDict { get; }
}
