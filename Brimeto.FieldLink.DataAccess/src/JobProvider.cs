/*
 * Exports an IJobProvider through System.Composition that opens job files by path: the injected
 * storage service turns a path into a storage provider, which either backs a full Job unit of work
 * or supplies the options for a metadata-only context.
 */
using System.Composition;
using Brimeto.FieldLink.DataAccess.Context;
using Brimeto.FieldLink.DataAccess.UnitOfWork;
using Brimeto.FieldLink.DataRepository;
using Brimeto.FieldLink.Job.Interface;
using Brimeto.Library.DataService;
using Brimeto.FieldLink.Data.Interface;

namespace Brimeto.FieldLink.DataAccess;

/// <summary>
/// Provider used for files dedicated to one job
/// </summary>
#pragma warning disable CA2244
[Export(typeof(IJobProvider))]
#pragma warning restore CA2244
internal class JobProvider : IJobProvider
{
    private readonly IStorageService storageProvider;

    /// <summary>
    /// The composition host calls this constructor and supplies the IStorageService export.
    /// </summary>
    [ImportingConstructor]
    public JobProvider(IStorageService storageProvider)
    {
        this.storageProvider = storageProvider;
    }


    #region IJobProvider implementation

    /// <inheritdoc />
    public IJob GetJob(string filePath)
    {
        return new DataAccess.UnitOfWork.Job(storageProvider.GetStorageProvider(filePath));
    }
    /// <inheritdoc />
    public IMetadata GetMetadata(string filePath)
    {
        // Reads only the metadata, through its own context, without opening the whole job.
        var context = new MetadataContext(storageProvider.GetStorageProvider(filePath).GetContextOptions());
        return new MetadataRepository<MetadataContext>(context).Metadata;
    }


    #endregion
}
