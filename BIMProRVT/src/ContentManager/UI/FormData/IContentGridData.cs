/*
 * Adds editable content overrides and a cloud sync controller to content item data.
 */
using System.Collections.Generic;
using ContentManager.UI.ViewModels;

namespace ContentManager.UI.FormData;

public interface IContentGridData : IContentItemData
{
    List<ContentOverride_VM> ContentOverrides { get; set; }

    ISyncContentController SyncContentController { get; }
}
