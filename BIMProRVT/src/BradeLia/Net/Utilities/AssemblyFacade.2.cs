/*
 * Lazily creates one shared instance that reads and caches facts about the assembly holding this
 * code: its file location, its simple name, and that name with every _dev removed. Each cache is
 * refilled whenever it is null, empty or whitespace, so a missing value is looked up again on
 * every access.
 */
using System.Reflection;

namespace BradeLia.Net.Utilities
{
  internal class AssemblyFacade
  {
    private static AssemblyFacade _instance;
    private string _assemblyLocation;
    private string _assemblyName;
    private string _assemblyName_NonDev;

    public static AssemblyFacade Instance
    {
      get
      {
        if (_instance == null)
        {
          _instance = new AssemblyFacade();
        }
        return _instance;
      }
    }

    private AssemblyFacade()
    {
    }

    internal string AssemblyLocation
    {
      get
      {
        if (string.IsNullOrWhiteSpace(_assemblyLocation))
        {
          _assemblyLocation = Assembly.GetExecutingAssembly()?.Location;
        }
        return _assemblyLocation;
      }
    }

    internal string AssemblyName
    {
      get
      {
        if (string.IsNullOrWhiteSpace(_assemblyName))
        {
          _assemblyName = Assembly.GetExecutingAssembly()?.GetName()?.Name;
        }
        return _assemblyName;
      }
    }

    internal string AssemblyName_NonDev
    {
      get
      {
        if (string.IsNullOrWhiteSpace(_assemblyName_NonDev))
        {
          // Replace is ordinal and removes each occurrence; for example, BIMPro_dev becomes
          // BIMPro.
          _assemblyName_NonDev = AssemblyName.Replace("_dev", string.Empty);
        }
        return _assemblyName_NonDev;
      }
    }
  }
}
