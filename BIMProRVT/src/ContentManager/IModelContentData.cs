using ContentManager.Settings;
using System.Collections.Generic;
using ContentManager.UI.ViewModels;

namespace ContentManager;

/// <summary>
/// Content read from the current model, together with the property overrides applied to it.
/// </summary>
public interface IModelContentData
{
    List<IContentItem> ContentData { get; }

    List<ConstructedProperty> DefaultPropertyOverrides { get; }

    /// <summary>
    /// Reports whether a constructed property applies to a given content item.
    /// </summary>
    bool IsValidForContent(ConstructedProperty property, IContentItem contentItem);

    /// <summary>
    /// Property available to the crow's feet key property constructor.
    /// Only stock fab part properties for the current cloud job
    /// </summary>
    List<Property_VM> AvailableProperties { get; }
}
