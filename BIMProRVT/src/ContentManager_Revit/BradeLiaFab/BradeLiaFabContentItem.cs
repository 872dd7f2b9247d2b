/*
 * Wraps a fabrication material type or a joining procedure as a content item that the content
 * manager can list and match by key. Each constructor stores the record's id as text and uses its
 * name as both the display name and the key. As a result, a material and a joint with the same
 * name share one key.
 */
using System.Windows.Media;
using ContentManager;
using PriraFen.Controllers_2_5;
using ContentManager_Revit.BradeLiaFab.PropertyDefinitions;

namespace ContentManager_Revit.BradeLiaFab
{
    internal class BradeLiaFabContentItem : IContentItem, IContentKey
    {
        public BradeLiaFabContentItem(MaterialTypeItem materialType)
        {
            FabProId = $"{materialType.Id}";
            ContentName = materialType.Name;
            ContentKey = materialType.Name;
            // Null flags on the material record read as false, so an unflagged material is neither
            // billed nor cut.
            BOM = materialType.IsBomable.GetValueOrDefault();
            Cut = materialType.IsCut.GetValueOrDefault();
        }
        public BradeLiaFabContentItem(JoiningProcedureItem joiningProcedure)
        {
            FabProId = $"{joiningProcedure.Id}";
            ContentName = joiningProcedure.Name;
            ContentKey = joiningProcedure.Name;
            Joint = true;
        }
        public ImageSource Image { get; }
        public string Category { get; }
        public string ID { get; }
        public string Manufacturer { get; }
        public string FabProId { get; }
        public bool Ignore { get; }
        public bool Cut { get; }
        public bool BOM { get; }
        public bool Joint { get; set; }
        public string ContentKey { get; }
        public string ContentName { get; }
    }
}
