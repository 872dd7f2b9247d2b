/*
 * Describes each add-in edition as a BradeLiaProduct record and keeps the known editions as static
 * instances in BradeLiaProducts. An entry point marks its own edition with
 * SetAsCurrentApplicationProduct. CommandProduct then picks the product for the running command:
 * the last command's product if one exists, else the application product, else Unknown. The
 * records only carry names, prefixes, resource assembly names and install and settings sub-paths.
 */
using DirectShapeConstants;
using BradeLia.Logging.Analytics;

namespace BradeLia.Common.Products
{
    /// <summary>
    /// One add-in edition. All properties are settable, so the shared instances in BradeLiaProducts
    /// can be changed by any caller, and every user sees the change.
    /// </summary>
    public class BradeLiaProduct
    {
        /// <summary>
        /// Lets the static entries below use object initializers. Any property they do not set
        /// stays null, or false for VersionCheck.
        /// </summary>
        public BradeLiaProduct()
        {
        }

        /// <summary>
        /// Sets only Prefix, Name and ResourcesAssemblyName, so a record built this way, such as
        /// Unknown, has null paths and a false VersionCheck.
        /// </summary>
        public BradeLiaProduct(string prefix, string name, string resourcesAssemblyName)
        {
            Prefix = prefix;
            Name = name;
            ResourcesAssemblyName = resourcesAssemblyName;
        }

        /// <summary>
        /// Of the listed editions, only BIMPro and HangerWorks_Legacy set this to true.
        /// </summary>
        public bool VersionCheck { get; set; }
        public string Prefix { get; set; }
        public string Name { get; set; }
        public string ResourcesAssemblyName { get; set; }

        public string AddinName { get; set; }
        public string IconFileName { get; set; }
        public string InstallSubPath { get; set; }
        //Added this to use the same settings path for different Apps(like BIMPro and BIMProMEP)
        public string SettingsPath { get; internal set; }
    }

    public static class BradeLiaProducts
    {
        /// <summary>
        /// What product should the current command be applied to.
        /// Typically this value will be the same as the ApplicationProduct, however for some report type commands this 
        /// could be different
        /// </summary>
        public static BradeLiaProduct CommandProduct => CommandStack.LastCommand?.BradeLiaProduct ?? ApplicationProduct ?? Unknown;

        /// <summary>
        /// The private setter on ApplicationProduct makes this the only writer outside its
        /// initializer. Passing null is accepted, and CommandProduct still falls back to Unknown
        /// through its last ??.
        /// </summary>
        public static void SetAsCurrentApplicationProduct(this BradeLiaProduct product) => ApplicationProduct = product;

        /// <summary>
        /// Must stay above ApplicationProduct, because static initializers run in text order.
        /// ApplicationProduct's initializer reads Unknown, which would still be null if Unknown
        /// were declared later.
        /// </summary>
        public static BradeLiaProduct Unknown { get; } = new BradeLiaProduct("BIM", "Unknown", "BIM_Resources");

        /// <summary>
        /// Filled in by the main entry points for each of the addins
        /// </summary>
        public static BradeLiaProduct ApplicationProduct { get; private set; } = Unknown;

        /// <summary>
        /// Sets no AddinName, IconFileName, InstallSubPath or SettingsPath, so all four are null
        /// for this edition.
        /// </summary>
        public static BradeLiaProduct FabCadMEP { get; } =
            new BradeLiaProduct
            {
                Prefix = "CAD",
                Name = "FabCAD MEP",
                ResourcesAssemblyName = "BIM_Resources"
            };

        public static BradeLiaProduct BIMPro { get; } =
            new BradeLiaProduct
            {
                Prefix = "BP",
                Name = "BIMPro",
                AddinName = "BIMPro.addin",
                IconFileName = "BIMPro_Icon.png",
                ResourcesAssemblyName = "BIM_Resources_5_2",
                InstallSubPath = @"\FabPro\BIMProRVT\",
                SettingsPath = @"\FabPro\BIMProRVT\",
                VersionCheck = true,
            };

        /// <summary>
        /// Installs under its own sub-path but gives the same SettingsPath as BIMPro.
        /// </summary>
        public static BradeLiaProduct BradeLiaDesktop { get; } =
            new BradeLiaProduct
            {
                Prefix = "MS_D",
                Name = "BradeLia Desktop",
                IconFileName = "BIMPro_Icon.png",
                ResourcesAssemblyName = "BIM_Resources_5_2",
                InstallSubPath = @"\FabPro\BradeLia_DesktopApp\",
                SettingsPath = @"\FabPro\BIMProRVT\"
            };

        public static BradeLiaProduct HangerWorks_Legacy { get; } =
            new BradeLiaProduct
            {
                Prefix = "HW",
                Name = "HangerWorks Legacy",
                AddinName = "HangerWorks_Legacy.addin",
                IconFileName = "BrateRio_Icon.png",
                ResourcesAssemblyName = "BIM_Resources_HW",
                InstallSubPath = @"\FabPro\HangerWorks_Legacy\",
                SettingsPath = @"\FabPro\HangerWorks_Legacy\",
                VersionCheck = true
            };

        public static BradeLiaProduct HangerWorksPro { get; } =
            new BradeLiaProduct
            {
                Prefix = "HWP",
                Name = "HangerWorks Pro",
                AddinName = "HangerWorksPro.addin",
                IconFileName = "BrateRio_Icon.png",
                ResourcesAssemblyName = "BIM_Resources_HW",
                InstallSubPath = @"\FabPro\HangerWorksPro\",
                SettingsPath = @"\FabPro\HangerWorksPro\"
            };

        /// <summary>
        /// Leaves SettingsPath null and uses the same InstallSubPath string as BIMPro.
        /// </summary>
        public static BradeLiaProduct FabProUploader_Brimeto { get; } =
            new BradeLiaProduct
            {
                Prefix = "UP_T",
                Name = "FabPro Uploader - Brimeto",
                AddinName = "FabProUploader_Brimeto.addin",
                IconFileName = "BIMPro_Icon.png",
                ResourcesAssemblyName = "BIM_Resources_5_2",
                InstallSubPath = @"\FabPro\BIMProRVT\"
            };

        /// <summary>
        /// Like the uploader above, this entry sets no SettingsPath.
        /// </summary>
        public static BradeLiaProduct BradeLia_InternalTools { get; } =
            new BradeLiaProduct
            {
                Prefix = "MS",
                Name = "Internal Tools - BRADELIA",
                AddinName = "BradeLia_InternalTools.addin",
                IconFileName = "BIMPro_Icon.png",
                ResourcesAssemblyName = "BIM_Resources_5_2",
                InstallSubPath = @"\FabPro\BradeLia_InternalTools\"
            };
        /// <summary>
        /// Has no AddinName or IconFileName, but sets both sub-paths to its own folder.
        /// </summary>
        public static BradeLiaProduct BIM_QA { get; } =
            new BradeLiaProduct
            {
                Prefix = "BIM_QA",
                Name = "BIM QA Testing",
                ResourcesAssemblyName = "BIM_Resources_5_2",
                InstallSubPath = @"\FabPro\BIM_QA\",
                SettingsPath = @"\FabPro\BIM_QA\"
            };
    }
}
