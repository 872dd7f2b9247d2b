/*
 * Defines the known add-in product descriptors as shared static instances and tracks which one is
 * active. ApplicationProduct starts as Unknown and is replaced by SetAsCurrentApplicationProduct.
 * CommandProduct prefers the product attached to the last command on CommandStack, then
 * ApplicationProduct, then Unknown. Each descriptor is a single shared object with public setters,
 * so changing a property on one changes it for every caller holding it.
 */
using BradeLia.Logging.Analytics;

namespace BradeLia.Common.Products
{
  public static class BradeLiaProducts
  {
    /// <summary>
    /// Gets the product of the last command, or else the current application product.
    /// </summary>
    public static BradeLiaProduct CommandProduct
    {
      get
      {
        // The null-conditional access covers two cases: no last command at all, and a command that
        // carries no product. For example, with no command run yet and BIMPro set as the
        // application product, the getter returns BIMPro.
        var product = CommandStack.LastCommand?.BradeLiaProduct;
        if (product == null)
          product = ApplicationProduct ?? Unknown;
        return product;
      }
    }
    /// <summary>
    /// Sets the current application product.
    /// </summary>
    /// <param name="product"></param>
    public static void SetAsCurrentApplicationProduct(this BradeLiaProduct product)
    {
      // There is no null check here; a null product is stored as given.
      ApplicationProduct = product;
    }
    /// <summary>
    /// Unknown is declared after this property, and static initializers run in text order, so
    /// the static constructor sets ApplicationProduct to Unknown once all initializers have run.
    /// </summary>
    public static BradeLiaProduct ApplicationProduct { get; private set; }

    static BradeLiaProducts()
    {
      ApplicationProduct = Unknown;
    }

    /// <summary>
    /// Only Unknown uses the three-argument constructor. The others use object initializers, so any
    /// property not listed stays null, or false for VersionCheck.
    /// </summary>
    public static BradeLiaProduct FabCadMEP { get; } = new BradeLiaProduct
    {
      Prefix = "CAD",
      Name = "FabCAD MEP",
      ResourcesAssemblyName = "BIM_Resources",
    };

    /// <summary>
    /// VersionCheck is true only here and on HangerWorks_Legacy.
    /// </summary>
    public static BradeLiaProduct BIMPro { get; } = new BradeLiaProduct
    {
      Prefix = "BP",
      Name = "BIMPro",
      AddinName = "BIMPro.addin",
      IconFileName = "BIMPro_Icon.png",
      ResourcesAssemblyName = "BIM_Resources_5_2",
      InstallSubPath = @"\FabPro\BIMProRVT\",
      SettingsPath = @"\FabPro\BIMProRVT\",
      VersionCheck = true
    };

    /// <summary>
    /// Installs under its own sub-path but shares its settings path with BIMPro.
    /// </summary>
    public static BradeLiaProduct BradeLiaDesktop { get; } = new BradeLiaProduct
    {
      Prefix = "MS_D",
      Name = "BradeLia Desktop",
      IconFileName = "BIMPro_Icon.png",
      ResourcesAssemblyName = "BIM_Resources_5_2",
      InstallSubPath = @"\FabPro\MitaVel\",
      SettingsPath = @"\FabPro\BIMProRVT\",
    };

    public static BradeLiaProduct HangerWorks_Legacy { get; } = new BradeLiaProduct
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

    public static BradeLiaProduct HangerWorksPro { get; } = new BradeLiaProduct
    {
      Prefix = "HWP",
      Name = "HangerWorks Pro",
      AddinName = "HangerWorksPro.addin",
      IconFileName = "BrateRio_Icon.png",
      ResourcesAssemblyName = "BIM_Resources_HW",
      InstallSubPath = @"\FabPro\HangerWorksPro\",
      SettingsPath = @"\FabPro\HangerWorksPro\",
    };

    /// <summary>
    /// Shares its InstallSubPath with BIMPro and sets no SettingsPath, which leaves it null.
    /// </summary>
    public static BradeLiaProduct FabProUploader_Brimeto { get; } = new BradeLiaProduct
    {
      Prefix = "UP_T",
      Name = "FabPro Uploader - Brimeto",
      AddinName = "FabProUploader_Brimeto.addin",
      IconFileName = "BIMPro_Icon.png",
      ResourcesAssemblyName = "BIM_Resources_5_2",
      InstallSubPath = @"\FabPro\BIMProRVT\",
    };

    public static BradeLiaProduct BradeLia_InternalTools { get; } = new BradeLiaProduct
    {
      Prefix = "MS",
      Name = "Internal Tools - BRADELIA",
      AddinName = "BradeLia_InternalTools.addin",
      IconFileName = "BIMPro_Icon.png",
      ResourcesAssemblyName = "BIM_Resources_5_2",
      InstallSubPath = @"\FabPro\BradeLia_InternalTools\",
    };

    public static BradeLiaProduct BIM_QA { get; } = new BradeLiaProduct
    {
      Prefix = "BIM_QA",
      Name = "BIM QA Testing",
      ResourcesAssemblyName = "BIM_Resources_5_2",
      InstallSubPath = @"\FabPro\BIM_QA\",
      SettingsPath = @"\FabPro\BIM_QA\",
    };

    /// <summary>
    /// Sets only Prefix, Name and ResourcesAssemblyName; every other property is null or false.
    /// </summary>
    public static BradeLiaProduct Unknown { get; } = new BradeLiaProduct("BIM", "Unknown", "BIM_Resources");
  }
}
