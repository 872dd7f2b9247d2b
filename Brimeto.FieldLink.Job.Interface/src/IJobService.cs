using Brimeto.FieldLink.Data.Interface;

namespace Brimeto.FieldLink.Job.Interface
{
    /// <summary>
    /// Opens field-link job files.
    /// </summary>
    public interface IJobService
    {
        IMetadata GetMetadata(string filePath);

        IJob OpenJob(string filePath);
    }
}
