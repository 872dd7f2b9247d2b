/*
 * Exposes design points stored through an Entity Framework Core context as an IDataCollection, on
 * top of the generic Repository base. The constructor sets querySet to a query that eagerly loads
 * each point's related data. Every collection member below forwards to the inherited repository
 * member of the matching name, so reads, writes and counts follow the base class's behaviour.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;
using Brimeto.Library.DataService;
using Brimeto.FieldLink.Data;
using System.Linq;
using Brimeto.Library.Data.Core;

namespace Brimeto.FieldLink.DataRepository
{
    public class DesignPointPropertiesRepository<TContext> : Repository<DesignPoint, TContext>, IDataCollection<DesignPoint> where TContext : DbContext
    {
        public DesignPointPropertiesRepository(TContext context)
            : base(context)
        {
            // Include makes EF Core load these navigations in the same query, so points read
            // through querySet arrive with layer, property, attributes and measurement filled. The
            // last Include reaches one level further, to the tag of each measurement.
            querySet = Context.Set<DesignPoint>()
                              .Include(x => x.Layer)
                              .Include(x => x.DesignPointProperty)
                              .Include(x => x.Attributes)
                              .Include(x => x.AprilTagMeasurement)
                              .Include(x => x.AprilTagMeasurement.AprilTag);
        }

        #region DataCollection

        public IEnumerator<DesignPoint> GetEnumerator()
        {
            // Each enumeration calls All() afresh, so two foreach loops over the repository make
            // two separate All() calls.
            return this.All().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public void AddInternal(DesignPoint designPoint)
        {
            this.Add(designPoint);
        }

        public void AddRangeInternal(IEnumerable<DesignPoint> designPoints)
        {
            this.AddRange(designPoints);
        }

        public void RemoveInternal(DesignPoint designPoint)
        {
            this.Remove(designPoint);
        }

        /// <summary>
        /// This overload removes by key when the caller has only the Guid and not the loaded
        /// entity.
        /// </summary>
        public void RemoveInternal(Guid id)
        {
            this.Remove(id);
        }

        public void RemoveRangeInternal(IEnumerable<DesignPoint> designPoints)
        {
            this.RemoveRange(designPoints);
        }

        public void UpdateInternal(DesignPoint designPoint)
        {
            this.Update(designPoint);
        }

        /// <summary>
        /// Explicit interface members are not found by name lookup inside the class. So Count,
        /// this[key] and the calls in the methods below bind to the inherited members and do not
        /// recurse into themselves.
        /// </summary>
        int IDataCollection<DesignPoint>.Count => Count;

        DesignPoint IDataCollection<DesignPoint>.this[Guid key] => this[key];

        IEnumerable<DesignPoint> IDataCollection<DesignPoint>.All()
        {
            return All();
        }

        bool IDataCollection<DesignPoint>.Contains(Guid id)
        {
            return Contains(id);
        }

        IEnumerable<DesignPoint> IDataCollection<DesignPoint>.Find(System.Linq.Expressions.Expression<Func<DesignPoint, bool>> predicate)
        {
            return Find(predicate);
        }

        DesignPoint IDataCollection<DesignPoint>.FindEntity(System.Linq.Expressions.Expression<Func<DesignPoint, bool>> predicate)
        {
            return FindEntity(predicate);
        }

        IEnumerable<Guid> IDataCollection<DesignPoint>.GetIds()
        {
            return GetIds();
        }

        IEnumerable<Guid> IDataCollection<DesignPoint>.GetIds(Predicate<DesignPoint> predicate)
        {
            return GetIds(predicate);
        }
        
        #endregion
    }
}
