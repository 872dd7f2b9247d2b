using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Brimeto.FieldLink.Data;
using Brimeto.FieldLink.Data.Interface;
using Brimeto.FieldLink.DataRepository;
using Brimeto.FieldLink.Job.Interface;
using Brimeto.Library.Data.Core;
using Brimeto.Library.DataService;

namespace Brimeto.FieldLink.DataAccess.UnitOfWork;

/// <summary>
/// Provides implementation of the job operations
/// </summary>
/// <seealso cref="Brimeto.Library.DataService.UnitOfWork{Brimeto.FieldLink.Data.JobContext}" />
/// <seealso cref="Brimeto.FieldLink.Job.Interface.IJob" />
internal class Job : UnitOfWork<JobContext>, IJob
{
    /// <summary>
    /// The context options
    /// </summary>
    private DbContextOptions ContextOptions;

    /// <summary>
    /// Initializes a new instance of the <see cref="Job" /> class.
    /// </summary>
    /// <param name="storageProvider">The storage provider.</param>
    public Job(IStorageProvider storageProvider) : base(storageProvider)
    {
        // The job location is the storage provider's path. The export helpers work in the system
        // temp folder, not here.
        this.Location = storageProvider.Path;

        // Every repository shares the single Context from the base class. A change made through
        // any of them is therefore committed by the same save, which also runs the OnSaving and
        // OnSaved hooks.
        this.JobMetadata = new(this.Context);
        this.JobSettings = new(this.Context);
        this.ArcRepo = new(this.Context);
        this.AttributeRepo = new(this.Context);
        this.BoundaryRepo = new(this.Context);
        this.BoundaryPointRepo = new(this.Context);
        this.DesignPointRepo = new(this.Context);
        this.LayerRepo = new(this.Context);
        this.LineRepo = new(this.Context);
        this.MeasuredPointRepo = new(this.Context);
        this.StationRepo = new(this.Context);
        this.SurfaceRepo = new(this.Context);
        this.SurfacePointRepo = new(this.Context);
        this.AprilTagRepo = new(this.Context);
        this.AprilTagMeasurementRepo = new(this.Context);
        this.DesignPointPropertyRepo = new(this.Context);
    }

    /// <summary>
    /// Provides job context
    /// </summary>
    /// <param name="options">Provided db context options.</param>
    /// <returns>Job context instance.</returns>
    protected override JobContext GetContext(DbContextOptions options)
    {
        // The options are kept so that later code can build another JobContext over the same
        // database.
        this.ContextOptions = options;
        return new JobContext(options);
    }

    /// <summary>
    /// Gets the location.
    /// </summary>
    /// <value>
    /// The location.
    /// </value>
    public string Location { get; }

    /// <summary>
    /// The default layer is always looked up by this fixed id. Each access goes through the layer
    /// repository, so the layer must exist in every job. Delete and rename guards compare against
    /// this value.
    /// </summary>
    public Layer DefaultLayer => this.LayerRepo[System.Guid.Parse(DefaultProperties.DefaultLayerID)];

    /// <summary>
    /// The type must match exactly. Subclasses and types with no branch here, such as MeasuredPoint
    /// and Station, fall through to NotSupportedException.
    /// </summary>
    public void Remove<T>(System.Guid id) where T : DataEntity
    {
        if (typeof(T) == typeof(Layer))
        {
            // The default layer is protected here as well, so removal by id cannot bypass the
            // guard in Remove(Layer).
            if (id == this.DefaultLayer.Id)
            {
                throw new System.InvalidOperationException("Cannot delete default layer");
            }

            // The layer is removed only after the default-layer check has passed.
            this.LayerRepo.RemoveInternal(id);
        }
        else if (typeof(T) == typeof(DesignPoint))
        {
            this.DesignPointRepo.RemoveInternal(id);
        }
        else if (typeof(T) == typeof(Data.Attribute))
        {
            this.AttributeRepo.RemoveInternal(id);
        }
        else if (typeof(T) == typeof(Line))
        {
            this.LineRepo.RemoveInternal(id);
        }
        else if (typeof(T) == typeof(Arc))
        {
            this.ArcRepo.RemoveInternal(id);
        }
        else if (typeof(T) == typeof(Boundary))
        {
            this.BoundaryRepo.RemoveInternal(id);
        }
        else if (typeof(T) == typeof(BoundaryPoint))
        {
            this.BoundaryPointRepo.RemoveInternal(id);
        }
        else if (typeof(T) == typeof(Surface))
        {
            this.SurfaceRepo.RemoveInternal(id);
        }
        else if (typeof(T) == typeof(SurfacePoint))
        {
            this.SurfacePointRepo.RemoveInternal(id);
        }
        else if (typeof(T) == typeof(AprilTag))
        {
            this.AprilTagRepo.RemoveInternal(id);
        }
        else if (typeof(T) == typeof(AprilTagMeasurement))
        {
            this.AprilTagMeasurementRepo.RemoveInternal(id);
        }
        else if (typeof(T) == typeof(DesignPointProperty))
        {
            this.DesignPointPropertyRepo.RemoveInternal(id);
        }
        else
        {
            // Reached for any entity type without a branch above. No repository is touched before
            // the exception is thrown.
            throw new System.NotSupportedException();
        }
    }

    /// <summary>
    /// Called when [saving].
    /// </summary>
    protected override void OnSaving()
    {
        // Every save stamps the user and the UTC time on the job metadata before changes are
        // written. This holds even when only unrelated entities changed.
        this.JobMetadata.ProxyEntity.ModifiedBy = Helper.LoggedInUser;
        // UTC is stored so modified times compare correctly across devices in different time
        // zones.
        this.JobMetadata.ProxyEntity.ModifiedDate = System.DateTime.UtcNow;
    }

    /// <summary>
    /// Called when [saved].
    /// </summary>
    protected override void OnSaved()
    {
        // update count
        this.JobMetadata.ProxyEntity.PointsCount = this.DesignPointRepo.Count(point => !point.IsHidden());
        // Stored counts are refreshed after every save. Design points that report IsHidden are
        // left out of PointsCount, while lines and arcs are counted in full.
        this.JobMetadata.ProxyEntity.LinesCount = this.LineRepo.Count;
        this.JobMetadata.ProxyEntity.ArcsCount = this.ArcRepo.Count;

        // save the context.
        this.Context.SaveChanges();
    }

    /// <summary>
    /// Gets the arc repo.
    /// </summary>
    /// <value>
    /// The arc repo.
    /// </value>
    internal ArcPropertiesRepository<JobContext> ArcRepo { get; set; }

    /// <summary>
    /// Gets the arcs.
    /// </summary>
    /// <value>
    /// The arcs.
    /// </value>
    public IDataCollection<Arc> Arcs => this.ArcRepo;

    /// <summary>
    /// Adds the specified arc.
    /// </summary>
    /// <param name="arc">The arc.</param>
    public void Add(Arc arc)
    {
        this.ArcRepo.AddInternal(arc);
    }

    /// <summary>
    /// Adds the range.
    /// </summary>
    /// <param name="arcs">The arcs.</param>
    public void AddRange(IEnumerable<Arc> arcs)
    {
        this.ArcRepo.AddRangeInternal(arcs);
    }

    /// <summary>
    /// Updates the specified arc.
    /// </summary>
    /// <param name="arc">The arc.</param>
    public void Update(Arc arc)
    {
        this.ArcRepo.UpdateInternal(arc);
    }

    /// <summary>
    /// Removes the specified arc.
    /// </summary>
    /// <param name="arc">The arc.</param>
    public void Remove(Arc arc)
    {
        this.ArcRepo.RemoveInternal(arc);
    }

    /// <summary>
    /// Removes the range.
    /// </summary>
    /// <param name="arcs">The arcs.</param>
    public void RemoveRange(IEnumerable<Arc> arcs)
    {
        this.ArcRepo.RemoveRangeInternal(arcs);
    }

    /// <summary>
    /// Gets the attributes.
    /// </summary>
    /// <value>
    /// The attributes.
    /// </value>
    public IDataCollection<Data.Attribute> Attributes => this.AttributeRepo;

    /// <summary>
    /// Gets or sets the attribute repo.
    /// </summary>
    /// <value>
    /// The attribute repo.
    /// </value>
    internal AttributePropertiesRepository<JobContext> AttributeRepo { get; set; }

    /// <summary>
    /// Adds the specified attribute.
    /// </summary>
    /// <param name="attribute">The attribute.</param>
    public void Add(Data.Attribute attribute)
    {
        this.AttributeRepo.AddInternal(attribute);
    }

    /// <summary>
    /// Adds the range.
    /// </summary>
    /// <param name="attributes">The attributes.</param>
    public void AddRange(IEnumerable<Data.Attribute> attributes)
    {
        this.AttributeRepo.AddRangeInternal(attributes);
    }

    /// <summary>
    /// Updates the specified attribute.
    /// </summary>
    /// <param name="attribute">The attribute.</param>
    public void Update(Data.Attribute attribute)
    {
        this.AttributeRepo.UpdateInternal(attribute);
    }

    /// <summary>
    /// Removes the specified attribute.
    /// </summary>
    /// <param name="attribute">The attribute.</param>
    public void Remove(Data.Attribute attribute)
    {
        this.AttributeRepo.RemoveInternal(attribute);
    }

    /// <summary>
    /// Removes the range.
    /// </summary>
    /// <param name="attributes">The attributes.</param>
    public void RemoveRange(IEnumerable<Data.Attribute> attributes)
    {
        this.AttributeRepo.RemoveRangeInternal(attributes);
    }

    /// <summary>
    /// Gets or sets the boundary repo.
    /// </summary>
    /// <value>
    /// The boundary repo.
    /// </value>
    internal BoundaryPropertiesRepository<JobContext> BoundaryRepo { get; set; }

    /// <summary>
    /// Gets the boundaries.
    /// </summary>
    IDataCollection<Data.Boundary> IJob.Boundaries => this.BoundaryRepo;

    /// <summary>
    /// Adds the specified boundary.
    /// </summary>
    /// <param name="boundary">The boundary.</param>
    public void Add(Data.Boundary boundary)
    {
        this.BoundaryRepo.AddInternal(boundary);
    }

    /// <summary>
    /// Adds the range.
    /// </summary>
    /// <param name="boundaries">The boundaries.</param>
    public void AddRange(IEnumerable<Data.Boundary> boundaries)
    {
        this.BoundaryRepo.AddRangeInternal(boundaries);
    }

    /// <summary>
    /// Updates the specified boundary.
    /// </summary>
    /// <param name="boundary">The boundary.</param>
    public void Update(Data.Boundary boundary)
    {
        this.BoundaryRepo.UpdateInternal(boundary);
    }

    /// <summary>
    /// Removes the specified boundary.
    /// </summary>
    /// <param name="boundary">The boundary.</param>
    public void Remove(Data.Boundary boundary)
    {
        this.BoundaryRepo.RemoveInternal(boundary);
    }

    /// <summary>
    /// Removes the range.
    /// </summary>
    /// <param name="boundaries">The boundaries.</param>
    public void RemoveRange(IEnumerable<Data.Boundary> boundaries)
    {
        this.BoundaryRepo.RemoveRangeInternal(boundaries);
    }

    /// <summary>
    /// Gets or sets the boundary point repo.
    /// </summary>
    /// <value>
    /// The boundary point repo.
    /// </value>
    internal BoundaryPointPropertiesRepository<JobContext> BoundaryPointRepo { get; set; }

    /// <summary>
    /// Gets the boundary points.
    /// </summary>
    /// <value>
    /// The boundary points.
    /// </value>
    public IDataCollection<BoundaryPoint> BoundaryPoints => this.BoundaryPointRepo;

    /// <summary>
    /// Adds the specified boundary point.
    /// </summary>
    /// <param name="boundaryPoint">The boundary point.</param>
    public void Add(BoundaryPoint boundaryPoint)
    {
        this.BoundaryPointRepo.AddInternal(boundaryPoint);
    }

    /// <summary>
    /// Adds the range.
    /// </summary>
    /// <param name="boundaryPoints">The boundary points.</param>
    public void AddRange(IEnumerable<BoundaryPoint> boundaryPoints)
    {
        this.BoundaryPointRepo.AddRangeInternal(boundaryPoints);
    }

    /// <summary>
    /// Updates the specified boundary point.
    /// </summary>
    /// <param name="boundaryPoint">The boundary point.</param>
    public void Update(BoundaryPoint boundaryPoint)
    {
        this.BoundaryPointRepo.UpdateInternal(boundaryPoint);
    }

    /// <summary>
    /// Removes the specified boundary point.
    /// </summary>
    /// <param name="boundaryPoint">The boundary point.</param>
    public void Remove(BoundaryPoint boundaryPoint)
    {
        this.BoundaryPointRepo.RemoveInternal(boundaryPoint);
    }

    /// <summary>
    /// Removes the range.
    /// </summary>
    /// <param name="boundaryPoints">The boundary points.</param>
    public void RemoveRange(IEnumerable<BoundaryPoint> boundaryPoints)
    {
        this.BoundaryPointRepo.RemoveRangeInternal(boundaryPoints);
    }

    /// <summary>
    /// Gets the design points.
    /// </summary>
    /// <value>
    /// The design points.
    /// </value>
    public IDataCollection<DesignPoint> DesignPoints => this.DesignPointRepo;

    /// <summary>
    /// Gets or sets the design point repo.
    /// </summary>
    /// <value>
    /// The design point repo.
    /// </value>
    internal DesignPointPropertiesRepository<JobContext> DesignPointRepo { get; set; }

    /// <summary>
    /// Adds the specified design point.
    /// </summary>
    /// <param name="designPoint">The design point.</param>
    public void Add(DesignPoint designPoint)
    {
        this.DesignPointRepo.AddInternal(designPoint);
    }

    /// <summary>
    /// Adds the range.
    /// </summary>
    /// <param name="designPoints">The design points.</param>
    public void AddRange(IEnumerable<DesignPoint> designPoints)
    {
        this.DesignPointRepo.AddRangeInternal(designPoints);
    }

    /// <summary>
    /// Updates the specified design point.
    /// </summary>
    /// <param name="designPoint">The design point.</param>
    public void Update(DesignPoint designPoint)
    {
        this.DesignPointRepo.UpdateInternal(designPoint);
    }

    /// <summary>
    /// Removes the specified design point.
    /// </summary>
    /// <param name="designPoint">The design point.</param>
    public void Remove(DesignPoint designPoint)
    {
        this.DesignPointRepo.RemoveInternal(designPoint);
    }

    /// <summary>
    /// Removes the range.
    /// </summary>
    /// <param name="designPoints">The design points.</param>
    public void RemoveRange(IEnumerable<DesignPoint> designPoints)
    {
        this.DesignPointRepo.RemoveRangeInternal(designPoints);
    }

    /// <summary>
    /// Gets or sets the layer repo.
    /// </summary>
    /// <value>
    /// The layer repo.
    /// </value>
    internal LayerPropertiesRepository<JobContext> LayerRepo { get; set; }

    /// <summary>
    /// Gets the layers.
    /// </summary>
    /// <value>
    /// The layers.
    /// </value>
    public IDataCollection<Layer> Layers => this.LayerRepo;

    /// <summary>
    /// Adds the specified layer.
    /// </summary>
    /// <param name="layer">The layer.</param>
    public void Add(Layer layer)
    {
        this.LayerRepo.AddInternal(layer);
    }

    /// <summary>
    /// Adds the range.
    /// </summary>
    /// <param name="layers">The layers.</param>
    public void AddRange(IEnumerable<Layer> layers)
    {
        this.LayerRepo.AddRangeInternal(layers);
    }

    /// <summary>
    /// Updates the specified layer.
    /// </summary>
    /// <param name="layer">The layer.</param>
    /// <exception cref="System.InvalidOperationException">Cannot update default layer name</exception>
    public void Update(Layer layer)
    {
        // The default layer may still be updated, but only while its name stays "0". Any other
        // name throws before the repository sees the change.
        if (layer.Id == this.DefaultLayer.Id && layer.Name != DefaultProperties.DefaultLayerName)
        {
            throw new System.InvalidOperationException("Cannot update default layer name");
        }

        this.LayerRepo.UpdateInternal(layer);
    }

    /// <summary>
    /// Removes the specified layer.
    /// </summary>
    /// <param name="layer">The layer.</param>
    /// <exception cref="System.InvalidOperationException">Cannot delete default layer</exception>
    public void Remove(Layer layer)
    {
        // The comparison uses Id rather than reference, so a detached copy of the default layer is
        // still refused.
        if (layer.Id == this.DefaultLayer.Id)
        {
            throw new System.InvalidOperationException("Cannot delete default layer");
        }

        this.LayerRepo.RemoveInternal(layer);
    }

    /// <summary>
    /// Removes the range.
    /// </summary>
    /// <param name="layers">The layers.</param>
    /// <exception cref="System.InvalidOperationException">Cannot delete default layer</exception>
    public void RemoveRange(IEnumerable<Layer> layers)
    {
        var layerList = layers.ToList();
        var defaultLayerId = this.DefaultLayer.Id;
        if (layerList.Any(layer => layer.Id == defaultLayerId))
        {
            throw new System.InvalidOperationException("Cannot delete default layer");
        }

        this.LayerRepo.RemoveRangeInternal(layerList);
    }

    /// <summary>
    /// Gets or sets the line repo.
    /// </summary>
    /// <value>
    /// The line repo.
    /// </value>
    internal LinePropertiesRepository<JobContext> LineRepo { get; set; }

    /// <summary>
    /// Gets the lines.
    /// </summary>
    /// <value>
    /// The lines.
    /// </value>
    public IDataCollection<Line> Lines => this.LineRepo;

    /// <summary>
    /// Adds the specified line.
    /// </summary>
    /// <param name="line">The line.</param>
    public void Add(Line line)
    {
        this.LineRepo.AddInternal(line);
    }

    /// <summary>
    /// Adds the range.
    /// </summary>
    /// <param name="lines">The lines.</param>
    public void AddRange(IEnumerable<Line> lines)
    {
        this.LineRepo.AddRangeInternal(lines);
    }

    /// <summary>
    /// Updates the specified line.
    /// </summary>
    /// <param name="line">The line.</param>
    public void Update(Line line)
    {
        this.LineRepo.UpdateInternal(line);
    }

    /// <summary>
    /// Removes the specified line.
    /// </summary>
    /// <param name="line">The line.</param>
    public void Remove(Line line)
    {
        this.LineRepo.RemoveInternal(line);
    }

    /// <summary>
    /// Removes the range.
    /// </summary>
    /// <param name="lines">The lines.</param>
    public void RemoveRange(IEnumerable<Line> lines)
    {
        this.LineRepo.RemoveRangeInternal(lines);
    }

    /// <summary>
    /// Gets or sets the measured point repo.
    /// </summary>
    /// <value>
    /// The measured point repo.
    /// </value>
    internal MeasuredPointPropertiesRepository<JobContext> MeasuredPointRepo { get; set; }

    /// <summary>
    /// Gets the measured points.
    /// </summary>
    /// <value>
    /// The measured points.
    /// </value>
    public IDataCollection<MeasuredPoint> MeasuredPoints => this.MeasuredPointRepo;

    /// <summary>
    /// Gets the metadata repo.
    /// </summary>
    /// <value>
    /// The metadata repo.
    /// </value>
    internal MetadataRepository<JobContext> JobMetadata { get; }

    /// <summary>
    /// Gets the metadata.
    /// </summary>
    /// <value>
    /// The metadata.
    /// </value>
    IMetadata IJobCore.Metadata => this.JobMetadata.Metadata;

    /// <summary>
    /// Gets the job setting repo
    /// </summary>
    internal SettingRepository<JobContext> JobSettings { get; }

    /// <summary>
    /// Gets the settings.
    /// </summary>
    /// <value>
    /// The settings.
    /// </value>
    ISetting IJobCore.Settings => this.JobSettings.JobSettings;

    /// <summary>
    /// Gets or sets the station repo.
    /// </summary>
    /// <value>
    /// The station repo.
    /// </value>
    internal StationPropertiesRepository<JobContext> StationRepo { get; set; }

    /// <summary>
    /// Gets the stations.
    /// </summary>
    /// <value>
    /// The stations.
    /// </value>
    public IDataCollection<Data.Station> Stations => this.StationRepo;

    /// <summary>
    /// Gets or sets the surface repo.
    /// </summary>
    /// <value>
    /// The surface repo.
    /// </value>
    internal SurfacePropertiesRepository<JobContext> SurfaceRepo { get; set; }

    /// <summary>
    /// Gets the surfaces.
    /// </summary>
    /// <value>
    /// The surfaces.
    /// </value>
    public IDataCollection<Surface> Surfaces => this.SurfaceRepo;

    /// <summary>
    /// Adds the specified surface.
    /// </summary>
    /// <param name="surface">The surface.</param>
    public void Add(Surface surface)
    {
        this.SurfaceRepo.AddInternal(surface);
    }

    /// <summary>
    /// Adds the range.
    /// </summary>
    /// <param name="surfaces">The surfaces.</param>
    public void AddRange(IEnumerable<Surface> surfaces)
    {
        this.SurfaceRepo.AddRangeInternal(surfaces);
    }

    /// <summary>
    /// Updates the specified surface.
    /// </summary>
    /// <param name="surface">The surface.</param>
    public void Update(Surface surface)
    {
        this.SurfaceRepo.UpdateInternal(surface);
    }

    /// <summary>
    /// Removes the specified surface.
    /// </summary>
    /// <param name="surface">The surface.</param>
    public void Remove(Surface surface)
    {
        this.SurfaceRepo.RemoveInternal(surface);
    }

    /// <summary>
    /// Removes the range.
    /// </summary>
    /// <param name="surfaces">The surfaces.</param>
    public void RemoveRange(IEnumerable<Surface> surfaces)
    {
        this.SurfaceRepo.RemoveRangeInternal(surfaces);
    }

    /// <summary>
    /// Gets or sets the surface point repo.
    /// </summary>
    /// <value>
    /// The surface point repo.
    /// </value>
    internal SurfacePointPropertiesRepository<JobContext> SurfacePointRepo { get; set; }

    /// <summary>
    /// Gets the surface points.
    /// </summary>
    /// <value>
    /// The surface points.
    /// </value>
    public IDataCollection<SurfacePoint> SurfacePoints => this.SurfacePointRepo;

    /// <summary>
    /// Adds the specified surface point.
    /// </summary>
    /// <param name="surfacePoint">The surface point.</param>
    public void Add(SurfacePoint surfacePoint)
    {
        this.SurfacePointRepo.AddInternal(surfacePoint);
    }

    /// <summary>
    /// Adds the range.
    /// </summary>
    /// <param name="surfacePoints">The surface points.</param>
    public void AddRange(IEnumerable<SurfacePoint> surfacePoints)
    {
        this.SurfacePointRepo.AddRangeInternal(surfacePoints);
    }

    /// <summary>
    /// Updates the specified surface point.
    /// </summary>
    /// <param name="surfacePoint">The surface point.</param>
    public void Update(SurfacePoint surfacePoint)
    {
        this.SurfacePointRepo.UpdateInternal(surfacePoint);
    }

    /// <summary>
    /// Removes the specified surface point.
    /// </summary>
    /// <param name="surfacePoint">The surface point.</param>
    public void Remove(SurfacePoint surfacePoint)
    {
        this.SurfacePointRepo.RemoveInternal(surfacePoint);
    }

    /// <summary>
    /// Removes the range.
    /// </summary>
    /// <param name="surfacePoints">The surface points.</param>
    public void RemoveRange(IEnumerable<SurfacePoint> surfacePoints)
    {
        this.SurfacePointRepo.RemoveRangeInternal(surfacePoints);
    }

    /// <summary>
    /// Gets or sets the AprilTag repo.
    /// </summary>
    /// <value>
    /// The AprilTag repo.
    /// </value>
    internal AprilTagPropertiesRepository<JobContext> AprilTagRepo { get; set; }

    /// <summary>
    /// Gets the AprilTags.
    /// </summary>
    /// <value>
    /// The AprilTags.
    /// </value>
    public IDataCollection<AprilTag> AprilTags => this.AprilTagRepo;

    /// <summary>
    /// Adds the specified aprilTag.
    /// </summary>
    /// <param name="aprilTag">The aprilTag.</param>
    public void Add(AprilTag aprilTag)
    {
        this.AprilTagRepo.AddInternal(aprilTag);
    }

    /// <summary>
    /// Adds the range of aprilTags.
    /// </summary>
    /// <param name="aprilTags">The aprilTags.</param>
    public void AddRange(IEnumerable<AprilTag> aprilTags)
    {
        this.AprilTagRepo.AddRangeInternal(aprilTags);
    }

    /// <summary>
    /// Updates the specified aprilTag.
    /// </summary>
    /// <param name="aprilTag">The aprilTag.</param>
    public void Update(AprilTag aprilTag)
    {
        this.AprilTagRepo.UpdateInternal(aprilTag);
    }

    /// <summary>
    /// Removes the specified aprilTag.
    /// </summary>
    /// <param name="aprilTag">The aprilTag.</param>
    public void Remove(AprilTag aprilTag)
    {
        this.AprilTagRepo.RemoveInternal(aprilTag);
    }

    /// <summary>
    /// Removes the range of aprilTags.
    /// </summary>
    /// <param name="aprilTags">The aprilTags.</param>
    public void RemoveRange(IEnumerable<AprilTag> aprilTags)
    {
        this.AprilTagRepo.RemoveRangeInternal(aprilTags);
    }

    /// <summary>
    /// Gets or sets the AprilTagMeasurement repo.
    /// </summary>
    /// <value>
    /// The AprilTagMeasurement repo.
    /// </value>
    internal AprilTagMeasurementPropertiesRepository<JobContext> AprilTagMeasurementRepo { get; set; }

    /// <summary>
    /// Gets the AprilTagMeasurements.
    /// </summary>
    /// <value>
    /// The AprilTagMeasurements.
    /// </value>
    public IDataCollection<AprilTagMeasurement> AprilTagMeasurements => this.AprilTagMeasurementRepo;

    /// <summary>
    /// Adds the specified aprilTagMeasurement.
    /// </summary>
    /// <param name="aprilTagMeasurement">The aprilTagMeasurement.</param>
    public void Add(AprilTagMeasurement aprilTagMeasurement)
    {
        this.AprilTagMeasurementRepo.AddInternal(aprilTagMeasurement);
    }

    /// <summary>
    /// Adds the range of aprilTagMeasurements.
    /// </summary>
    /// <param name="aprilTagMeasurements">The aprilTagMeasurements.</param>
    public void AddRange(IEnumerable<AprilTagMeasurement> aprilTagMeasurements)
    {
        this.AprilTagMeasurementRepo.AddRangeInternal(aprilTagMeasurements);
    }

    /// <summary>
    /// Updates the specified aprilTagMeasurement.
    /// </summary>
    /// <param name="aprilTagMeasurement">The aprilTagMeasurement.</param>
    public void Update(AprilTagMeasurement aprilTagMeasurement)
    {
        this.AprilTagMeasurementRepo.UpdateInternal(aprilTagMeasurement);
    }

    /// <summary>
    /// Removes the specified aprilTagMeasurement.
    /// </summary>
    /// <param name="aprilTagMeasurement">The aprilTagMeasurement.</param>
    public void Remove(AprilTagMeasurement aprilTagMeasurement)
    {
        this.AprilTagMeasurementRepo.RemoveInternal(aprilTagMeasurement);
    }

    /// <summary>
    /// Removes the range of aprilTagMeasurements.
    /// </summary>
    /// <param name="aprilTagMeasurements">The aprilTagMeasurements.</param>
    public void RemoveRange(IEnumerable<AprilTagMeasurement> aprilTagMeasurements)
    {
        this.AprilTagMeasurementRepo.RemoveRangeInternal(aprilTagMeasurements);
    }

    /// <summary>
    /// Gets or sets the DesignPointProperty repo.
    /// </summary>
    /// <value>
    /// The DesignPointProperty repo.
    /// </value>
    internal DesignPointPropertyPropertiesRepository<JobContext> DesignPointPropertyRepo { get; set; }

    /// <summary>
    /// Gets the DesignPointProperties.
    /// </summary>
    /// <value>
    /// The DesignPointProperties.
    /// </value>
    public IDataCollection<DesignPointProperty> DesignPointProperties => this.DesignPointPropertyRepo;

    /// <summary>
    /// Adds the specified designPointProperty.
    /// </summary>
    /// <param name="designPointProperty">The designPointProperty.</param>
    public void Add(DesignPointProperty designPointProperty)
    {
        this.DesignPointPropertyRepo.AddInternal(designPointProperty);
    }

    /// <summary>
    /// Adds the range of designPointProperties.
    /// </summary>
    /// <param name="designPointProperties">The designPointProperties.</param>
    public void AddRange(IEnumerable<DesignPointProperty> designPointProperties)
    {
        this.DesignPointPropertyRepo.AddRangeInternal(designPointProperties);
    }

    /// <summary>
    /// Updates the specified designPointProperty.
    /// </summary>
    /// <param name="designPointProperty">The designPointProperty.</param>
    public void Update(DesignPointProperty designPointProperty)
    {
        this.DesignPointPropertyRepo.UpdateInternal(designPointProperty);
    }

    /// <summary>
    /// Removes the specified designPointProperty.
    /// </summary>
    /// <param name="designPointProperty">The designPointProperty.</param>
    public void Remove(DesignPointProperty designPointProperty)
    {
        this.DesignPointPropertyRepo.RemoveInternal(designPointProperty);
    }

    /// <summary>
    /// Removes the range of designPointProperties.
    /// </summary>
    /// <param name="designPointProperties">The designPointProperties.</param>
    public void RemoveRange(IEnumerable<DesignPointProperty> designPointProperties)
    {
        this.DesignPointPropertyRepo.RemoveRangeInternal(designPointProperties);
    }

    /// <summary>
    /// Gets the compressed file path
    /// </summary>
    /// <param name="filePath">The file path</param>
    /// <returns>Return the path of compressed file.</returns>
    private string GetCompressedFilePath(string filePath)
    {
        FileInfo fileToCompress = new (filePath);
        var tempFolder = Path.GetTempPath();
        var randomTempFolderPath = Path.Combine(tempFolder, Path.GetRandomFileName());
        // The output name keeps the full source name and adds ".gz". For example, "job.db" becomes
        // "job.db.gz". It sits in a fresh random folder under the temp path, so parallel calls
        // never share an output file.
        var compressedFilePath = Path.Combine(randomTempFolderPath, Path.GetFileName(fileToCompress.Name) + ".gz");
        using FileStream originalFileStream = fileToCompress.OpenRead();
        // Compression runs only for a visible file that is not already ".gz". A hidden or ".gz"
        // file writes nothing, yet the method still returns the computed path, and no file exists
        // there. Callers must check for existence before using the result.
        if (((File.GetAttributes(fileToCompress.FullName) & FileAttributes.Hidden) != FileAttributes.Hidden) & (fileToCompress.Extension != ".gz"))
        {
            // The random folder is created only when compression will happen, so a skipped file
            // leaves no empty folder behind.
            Directory.CreateDirectory(randomTempFolderPath);
            using FileStream compressedFileStream = File.Create(compressedFilePath);
            using var compressionStream = new GZipStream(
                compressedFileStream,
                CompressionMode.Compress);
            // The using declarations dispose the GZip stream before the file stream. That order
            // flushes the gzip trailer before the file is closed.
            originalFileStream.CopyTo(compressionStream);
        }

        return compressedFilePath;
    }

    /// <summary>
    /// Gets the compressed file zip path
    /// </summary>
    /// <param name="name">The zip file name</param>
    /// <param name="files">The files to be included in zip</param>
    /// <returns>Retuns the zip file path</returns>
    private string GetCompressedZipFilePath(string name, IEnumerable<string> files)
    {
        var tempFolder = Path.GetTempPath();
        var inputTempFolderPath = Path.Combine(tempFolder, Path.GetRandomFileName());

        // The folder name comes from GetRandomFileName and is new on each call, so this check
        // almost always creates the folder.
        if (!Directory.Exists(inputTempFolderPath))
        {
            Directory.CreateDirectory(inputTempFolderPath);
        }

        foreach (var filePath in files)
        {
            // Each file is copied flat into one folder by file name only, so the zip holds exactly
            // these files and no subfolders. Two inputs with the same file name from different
            // folders make File.Copy throw, because overwrite is off.
            File.Copy(filePath, Path.Combine(inputTempFolderPath, Path.GetFileName(filePath)));
        }

        // The zip is written to a second random folder. If it were created inside the folder being
        // zipped, CreateFromDirectory would read its own output.
        var outputTempFolderPath = Path.Combine(tempFolder, Path.GetRandomFileName());
        if (!Directory.Exists(outputTempFolderPath))
        {
            Directory.CreateDirectory(outputTempFolderPath);
        }

        // The archive is named from the name argument plus ".zip". For example, name "Site12"
        // gives "Site12.zip". An existing file at that path would make CreateFromDirectory throw,
        // but the random folder makes that unlikely.
        var zipFilePath = Path.Combine(outputTempFolderPath, name + ".zip");
        ZipFile.CreateFromDirectory(inputTempFolderPath, zipFilePath);
        return zipFilePath;
    }

    /// <summary>
    /// Vacuum of the database with existing context.
    /// </summary>
    public async Task VacuumDatabase()
    {
        // VACUUM rebuilds the database file to reclaim space from deleted rows. It runs on the
        // job's own connection through the existing context.
        await this.Context.Database.ExecuteSqlRawAsync("VACUUM");
    }
}
