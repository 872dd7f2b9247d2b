/*
 * Holds statistics about a model: counts of placed elements and families, file and version
 * details, and nested project, catalog and spool info. It has no logic of its own. Other code
 * fills the settable properties, and MixPanelProperties sends the object as model_info.
 */
namespace BradeLia.Logging.Analytics
{
    public class ModelInfo
    {
        public string ModelName { get; set; }
        public string ModelYear { get; set; }
        public float FileSize_MB { get; set; }
        public int PlacedFabParts { get; set; }

        public int PlacedFamilies { get; set; }
        public int FabConfigButtons { get; set; }
        public int FamilyTypes { get; set; }
        public bool IsWorkshared { get; set; }
        public bool IsCloudModel { get; set; }
        public int Views { get; set; }
        public int CurveElements { get; set; }

        public int FabConfigServices { get; set; }
        public int BradeLiaSupportFamilies { get; set; }
        public int SpaceJunk_01_Mile { get; set; }
        public int SpaceJunk_05_Mile { get; set; }
        public int SpaceJunk_10_Mile { get; set; }

        public int FabHangers { get; set; }
        public string RevitVersionBuild { get; set; }
        public ModelProjectInfo ProjectInfo { get; set; }

        public int GenericFamilies { get;  set; }

        public int HangerWorksHangers { get; set; }

        public int HangerWorksSeismics { get; set; }

        public int Spools { get; set; }

        public int FieldPoints { get; set; }

        public CatalogProductInfo Anchors { get; set; }

        public ManageSpoolsInfo ManageSpoolInfo { get; set; }

        /// <summary>
        /// Leaves every member at its default value (null, 0 or false) until it is set.
        /// </summary>
        public ModelInfo()
        {
        }
    }
}
