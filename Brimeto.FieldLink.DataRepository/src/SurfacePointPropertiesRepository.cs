/*
 * Stores and reads SurfacePoint entities through the generic Repository base and exposes them as
 * IDataCollection<SurfacePoint>. Unlike the station and surface repositories, querySet here is the
 * plain set with no Include, so related entities are not eager-loaded. Besides single add, remove
 * and update, it forwards range add and remove, so a batch of points goes to AddRange or
 * RemoveRange in one call. Every member is a one-line forward to a base member.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Brimeto.FieldLink.Data;
using Brimeto.Library.Data.Core;
using Brimeto.Library.DataService;

namespace Brimeto.FieldLink.DataRepository
{
    public class SurfacePointPropertiesRepository<TContext> : Repository<SurfacePoint, TContext>, IDataCollection<SurfacePoint> where TContext : DbContext
    {
        public SurfacePointPropertiesRepository(TContext context) : base(context)
        {
            // Because there is no Include, this query does not fetch any of the points' navigation
            // properties.
            querySet = Context.Set<SurfacePoint>();
        }

        public IEnumerator<SurfacePoint> GetEnumerator()
        {
            return All().GetEnumerator(); ;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void AddInternal(SurfacePoint surfacePoint)
        {
            Add(surfacePoint);
        }

        public void AddRangeInternal(IEnumerable<SurfacePoint> surfacePoints)
        {
            AddRange(surfacePoints);
        }

        public void RemoveInternal(SurfacePoint surfacePoint)
        {
            Remove(surfacePoint);
        }

        public void RemoveInternal(Guid id)
        {
            Remove(id);
        }

        public void RemoveRangeInternal(IEnumerable<SurfacePoint> surfacePoints)
        {
            RemoveRange(surfacePoints);
        }

        public void UpdateInternal(SurfacePoint surfacePoint)
        {
            Update(surfacePoint);
        }

        /// <summary>
        /// These explicit interface members are reached only through an
        /// IDataCollection&lt;SurfacePoint&gt; reference, and each forwards to the base member of
        /// the same name.
        /// </summary>
        int IDataCollection<SurfacePoint>.Count => Count;
        SurfacePoint IDataCollection<SurfacePoint>.this[Guid key] => this[key];
        IEnumerable<SurfacePoint> IDataCollection<SurfacePoint>.All() => All();
        bool IDataCollection<SurfacePoint>.Contains(Guid id) => Contains(id);
        IEnumerable<SurfacePoint> IDataCollection<SurfacePoint>.Find(Expression<Func<SurfacePoint, bool>> predicate) => Find(predicate);
        SurfacePoint IDataCollection<SurfacePoint>.FindEntity(Expression<Func<SurfacePoint, bool>> predicate) => FindEntity(predicate);
        IEnumerable<Guid> IDataCollection<SurfacePoint>.GetIds() => GetIds();
        IEnumerable<Guid> IDataCollection<SurfacePoint>.GetIds(Predicate<SurfacePoint> predicate) => GetIds(predicate);
    }
}
