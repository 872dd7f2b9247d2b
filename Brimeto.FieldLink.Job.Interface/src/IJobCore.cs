/*
 * A job's metadata and settings, kept apart from the entity operations IJob adds.
 */
using Brimeto.FieldLink.Data.Interface;

namespace Brimeto.FieldLink.Job.Interface
{
    public interface IJobCore
    {
        IMetadata Metadata { get; }

        ISetting Settings { get; }
    }
}
