/*
 * Loads four listed assemblies into a System.Composition container and resolves an IJobProvider
 * from it to read a job file's metadata or open the job. The constructor builds the container
 * once, and both public methods share it, asking it for a provider on each call.
 */
using Brimeto.FieldLink.Data.Interface;
using Brimeto.FieldLink.Job.Interface;

using System.Composition;
using System.Composition.Hosting;
using System.IO;
using System.Reflection;

namespace Brimeto.FieldLink.Job {
  public class JobService : IJobService {
    private static readonly string[] Assemblies = {
      "Brimeto.Library.DataStorage.Sqlite.dll",
      "Brimeto.FieldLink.DataAccess.dll",
      "Brimeto.FieldLink.Job.Interface.dll",
      "Brimeto.FieldLink.Job.dll"
    };

    private readonly CompositionHost compositionHost;

    public JobService() {
      ContainerConfiguration container = new();

      foreach (string assembly in Assemblies) {
        // Resolved against the assembly that called the constructor, so the listed DLLs must sit
        // beside it; LoadFrom throws if any is missing.
        string path = Path.GetDirectoryName(Assembly.GetCallingAssembly().Location)!;
        Assembly loadedAssembly = Assembly.LoadFrom(Path.Combine(path, assembly));
        container.WithAssembly(loadedAssembly);
      }

      compositionHost = container.CreateContainer();
    }

    public IMetadata GetMetadata(string filePath) {
      // Only GetMetadata checks the file first; OpenJob hands the path straight to the provider.
      if (!File.Exists(filePath)) {
        throw new FileNotFoundException("provide valid job", filePath);
      }

      return GetInstance<IJobProvider>().GetMetadata(filePath);
    }

    public IJob OpenJob(string filePath) {
      return GetInstance<IJobProvider>().GetJob(filePath);
    }

    private T GetInstance<T>() {
      // GetExport throws when the container holds no matching export.
      return compositionHost.GetExport<T>();
    }
  }
}
