/*
 * Defines an open job by composition. It takes metadata and settings from IJobCore and adds
 * IUnitOfWork. For each of twelve entity types it lists the add, add-many, update, remove and
 * remove-many operation interfaces. It exposes fourteen read collections, one per type, including
 * MeasuredPoint and Station, which have operations only through the generic Remove. Adding an
 * entity type means adding both its five operation interfaces and its collection.
 */
using System;
using System.Threading.Tasks;
using Brimeto.FieldLink.Data;
using Brimeto.Library.Data.Core;
using Attribute = Brimeto.FieldLink.Data.Attribute;

namespace Brimeto.FieldLink.Job.Interface
{
    /// <summary>
    /// One open job file. Adds, updates and removes are kept until Save writes them.
    /// </summary>
    public interface IJob : IJobCore, IUnitOfWork,
        IDataAddOperation<Arc>, IDataAddManyOperation<Arc>, IDataUpdateOperation<Arc>, IDataRemoveOperation<Arc>, IDataRemoveManyOperation<Arc>,
        IDataAddOperation<Attribute>, IDataAddManyOperation<Attribute>, IDataUpdateOperation<Attribute>, IDataRemoveOperation<Attribute>, IDataRemoveManyOperation<Attribute>,
        IDataAddOperation<Boundary>, IDataAddManyOperation<Boundary>, IDataUpdateOperation<Boundary>, IDataRemoveOperation<Boundary>, IDataRemoveManyOperation<Boundary>,
        IDataAddOperation<BoundaryPoint>, IDataAddManyOperation<BoundaryPoint>, IDataUpdateOperation<BoundaryPoint>, IDataRemoveOperation<BoundaryPoint>, IDataRemoveManyOperation<BoundaryPoint>,
        IDataAddOperation<DesignPoint>, IDataAddManyOperation<DesignPoint>, IDataUpdateOperation<DesignPoint>, IDataRemoveOperation<DesignPoint>, IDataRemoveManyOperation<DesignPoint>,
        IDataAddOperation<Layer>, IDataAddManyOperation<Layer>, IDataUpdateOperation<Layer>, IDataRemoveOperation<Layer>, IDataRemoveManyOperation<Layer>,
        IDataAddOperation<Line>, IDataAddManyOperation<Line>, IDataUpdateOperation<Line>, IDataRemoveOperation<Line>, IDataRemoveManyOperation<Line>,
        IDataAddOperation<Surface>, IDataAddManyOperation<Surface>, IDataUpdateOperation<Surface>, IDataRemoveOperation<Surface>, IDataRemoveManyOperation<Surface>,
        IDataAddOperation<SurfacePoint>, IDataAddManyOperation<SurfacePoint>, IDataUpdateOperation<SurfacePoint>, IDataRemoveOperation<SurfacePoint>, IDataRemoveManyOperation<SurfacePoint>,
        IDataAddOperation<AprilTag>, IDataAddManyOperation<AprilTag>, IDataUpdateOperation<AprilTag>, IDataRemoveOperation<AprilTag>, IDataRemoveManyOperation<AprilTag>,
        IDataAddOperation<AprilTagMeasurement>, IDataAddManyOperation<AprilTagMeasurement>, IDataUpdateOperation<AprilTagMeasurement>, IDataRemoveOperation<AprilTagMeasurement>, IDataRemoveManyOperation<AprilTagMeasurement>,
        IDataAddOperation<DesignPointProperty>, IDataAddManyOperation<DesignPointProperty>, IDataUpdateOperation<DesignPointProperty>, IDataRemoveOperation<DesignPointProperty>, IDataRemoveManyOperation<DesignPointProperty>
    {
        string Location { get; }

        /// <summary>
        /// The layer every job holds; it can be neither removed nor renamed.
        /// </summary>
        Layer DefaultLayer { get; }

        // One collection per entity type: the twelve types of the operation interfaces above, plus
        // MeasuredPoints and Stations.
        IDataCollection<Arc> Arcs { get; }

        IDataCollection<Attribute> Attributes { get; }

        IDataCollection<Boundary> Boundaries { get; }

        IDataCollection<BoundaryPoint> BoundaryPoints { get; }

        IDataCollection<DesignPoint> DesignPoints { get; }

        IDataCollection<Layer> Layers { get; }

        IDataCollection<Line> Lines { get; }

        // MeasuredPoint and Station appear here only as collections; the interface lists no add,
        // update or remove operation interfaces for either type.
        IDataCollection<MeasuredPoint> MeasuredPoints { get; }

        IDataCollection<Station> Stations { get; }

        IDataCollection<Surface> Surfaces { get; }

        IDataCollection<SurfacePoint> SurfacePoints { get; }

        IDataCollection<AprilTag> AprilTags { get; }

        IDataCollection<AprilTagMeasurement> AprilTagMeasurements { get; }

        IDataCollection<DesignPointProperty> DesignPointProperties { get; }

        // Removes by key alone. T is limited only by the DataEntity constraint, so this is the one
        // removal path open to types that have no remove interface above.
        void Remove<T>(Guid id) where T : DataEntity;

        // The only asynchronous member of the interface, so callers must await it.
        Task VacuumDatabase();
    }
}
