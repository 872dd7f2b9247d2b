/*
 * Entity Framework Core context for one job's data: the caller supplies the options, so the
 * database it points at is chosen outside this class, and the model is built by applying a
 * separate configuration class for each entity type rather than by attributes on the entities.
 */
using Microsoft.EntityFrameworkCore;
using Brimeto.FieldLink.Data;
using Brimeto.FieldLink.DataRepository.Configurations;
using Attribute = Brimeto.FieldLink.Data.Attribute;

namespace Brimeto.FieldLink.DataAccess;

/// <summary>
/// Job context
/// </summary>
internal class JobContext : DbContext
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="options"></param>
    internal JobContext(DbContextOptions options) : base(options)
    {
    }

    /// <summary>
    /// Runs when EF Core builds the model; the base call comes first so each ApplyConfiguration
    /// below adds its mappings on top of the default conventions.
    /// </summary>
    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        base.OnModelCreating(modelBuilder);
        modelBuilder.ApplyConfiguration<Arc>(new ArcConfig());
        // Attribute here is the job data entity through the using alias, not System.Attribute.
        modelBuilder.ApplyConfiguration<Attribute>(new AttributeConfig());
        modelBuilder.ApplyConfiguration<Boundary>(new BoundaryConfig());
        modelBuilder.ApplyConfiguration<BoundaryPoint>(new BoundaryPointConfig());
        modelBuilder.ApplyConfiguration<DesignPoint>(new DesignPointConfig());
        modelBuilder.ApplyConfiguration<Layer>(new LayerConfig());
        modelBuilder.ApplyConfiguration<Line>(new LineConfig());
        modelBuilder.ApplyConfiguration<Metadata>(new MetadataConfig());
        modelBuilder.ApplyConfiguration<MeasuredPoint>(new MeasuredPointConfig());
        modelBuilder.ApplyConfiguration<Station>(new StationConfig());
        modelBuilder.ApplyConfiguration<Surface>(new SurfaceConfig());
        modelBuilder.ApplyConfiguration<SurfacePoint>(new SurfacePointConfig());
        modelBuilder.ApplyConfiguration<Setting>(new SettingConfig());
        modelBuilder.ApplyConfiguration<AprilTag>(new AprilTagConfig());
        modelBuilder.ApplyConfiguration<AprilTagMeasurement>(new AprilTagMeasurementConfig());
        modelBuilder.ApplyConfiguration<DesignPointProperty>(new DesignPointPropertyConfig());
    }
}
