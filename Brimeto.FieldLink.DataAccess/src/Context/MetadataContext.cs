using Microsoft.EntityFrameworkCore;
using Brimeto.FieldLink.Data;
using Brimeto.FieldLink.DataRepository.Configurations;

namespace Brimeto.FieldLink.DataAccess.Context;

/// <summary>
/// A context over the Metadata table alone, so a job's metadata can be read without the full
/// JobContext.
/// </summary>
internal class MetadataContext : DbContext
{
    internal MetadataContext(DbContextOptions options) : base(options)
    {
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        base.OnModelCreating(modelBuilder);
        modelBuilder.ApplyConfiguration<Metadata>(new MetadataConfig());
    }
}
