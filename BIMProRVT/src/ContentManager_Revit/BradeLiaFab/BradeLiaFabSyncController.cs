/*
 * Builds the cloud-side content list by turning each material type into an item and then folding
 * in joining procedures by name. A joint whose name matches an existing item only sets that item's
 * Joint flag. Otherwise the joint becomes a new joint-only item.
 */
using System.Collections.Generic;
using System.Linq;
using ContentManager.UI.FormData;
using PriraFen.Controllers_2_5;

namespace ContentManager_Revit.BradeLiaFab
{
    internal class BradeLiaFabSyncController : ISyncContentController
    {
        public List<ContentManager.IContentItem> GetCloudContentData()
        {
            List<MaterialTypeItem> materials = MaterialTypeItem.Get();
            List<ContentManager.IContentItem> rtn = materials?.Select<MaterialTypeItem, ContentManager.IContentItem>(x => new BradeLiaFabContentItem(x)).ToList() ?? new List<ContentManager.IContentItem>();
            // A procedure with no Deleted value counts as deleted and is skipped.
            foreach (JoiningProcedureItem joint in JoiningProcedureItem.Get().Where(x => ! x.Deleted.GetValueOrDefault( true )))
            {
                // Only the first item with the same key is found, so only one of several
                // same-named materials gets flagged.
                BradeLiaFabContentItem content = rtn.FirstOrDefault(x => x.ContentKey == joint.Name) as BradeLiaFabContentItem;
                if (content == null)
                {
                    rtn.Add( new BradeLiaFabContentItem( joint ) );
                }
                else
                {
                    content.Joint = true;
                }

            }
            return rtn;
        }
        public List<(string, int)> PushModelDataToCloud(List<ContentManager.IContentItem> modelContent)
        {
            return new List<(string, int)>();
        }
    }
}
