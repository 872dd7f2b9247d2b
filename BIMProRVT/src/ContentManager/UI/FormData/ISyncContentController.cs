/*
 * Reads content from the cloud and pushes model content, returning pairs of content name and
 * export index.
 */
using System.Collections.Generic;

namespace ContentManager.UI.FormData;

public interface ISyncContentController
{
    List<IContentItem> GetCloudContentData();
    List<(string ContentName, int ExportIndex)> PushModelDataToCloud(List<IContentItem> modelContent);
}
