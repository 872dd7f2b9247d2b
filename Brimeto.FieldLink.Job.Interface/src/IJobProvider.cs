using Brimeto.FieldLink.Data.Interface;

namespace Brimeto.FieldLink.Job.Interface
{
    /// <summary>
    /// The part that reads and writes job files; JobService gets it from its composition.
    /// </summary>
    public interface IJobProvider
    {
        IJob GetJob(string filePath);

        IMetadata GetMetadata(string filePath);
    }
}
