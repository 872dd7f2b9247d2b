/*
 * Mutable descriptor of an installable product: a prefix, a display name, a resource assembly, and
 * file and path settings. Either constructor leaves unset strings null and VersionCheck false;
 * SettingsPath can only be assigned inside this assembly.
 */
namespace BradeLia.Common.Products
{
  public class BradeLiaProduct
  {
    public BradeLiaProduct()
    {
    }

    public BradeLiaProduct(string prefix, string name, string resourcesAssemblyName)
    {
      Prefix = prefix;
      Name = name;
      ResourcesAssemblyName = resourcesAssemblyName;
    }

    public bool VersionCheck { get; set; }

    public string Prefix { get; set; }

    public string Name { get; set; }

    public string ResourcesAssemblyName { get; set; }

    public string AddinName { get; set; }

    public string IconFileName { get; set; }

    public string InstallSubPath { get; set; }

    public string SettingsPath { get; internal set; }
  }
}
