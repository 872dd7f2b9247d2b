/*
 * Stores and reads Surface entities through the generic Repository base and exposes them as
 * IDataCollection<Surface>. The constructor sets querySet to include each surface's SurfacePoints,
 * so surfaces read through it come with their points. The public *Internal methods, including the
 * range forms, forward to the base Add, AddRange, Remove, RemoveRange and Update. The explicit
 * interface members forward to base members of the same name.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Brimeto.FieldLink.Data;
using Brimeto.Library.Data.Core;
using Brimeto.Library.Data.Geometry;
using Brimeto.Library.DataService;

namespace Brimeto.FieldLink.DataRepository
{
    public class SurfacePropertiesRepository<TContext> : Repository<Surface, TContext>, IDataCollection<Surface> where TContext : DbContext
    {
        public SurfacePropertiesRepository(TContext context) : base(context)
        {
            // Each Surface is tied one-to-one to a Boundary through BoundaryId (see
            // BoundaryConfig); this query loads the surface's points but not its boundary.
            querySet = Context.Set<Surface>()
                .Include(x => x.SurfacePoints);
        }

        public IEnumerator<Surface> GetEnumerator()
        {
            return All().GetEnumerator(); ;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void AddInternal(Surface surface)
        {
            Add(surface);
        }

        public void AddRangeInternal(IEnumerable<Surface> surfaces)
        {
            AddRange(surfaces);
        }

        public void RemoveInternal(Surface surface)
        {
            Remove(surface);
        }

        /// <summary>
        /// Removes a surface by key alone, for callers that hold only the Guid and not a loaded
        /// Surface.
        /// </summary>
        public void RemoveInternal(Guid id)
        {
            Remove(id);
        }

        public void RemoveRangeInternal(IEnumerable<Surface> surfaces)
        {
            RemoveRange(surfaces);
        }

        public void UpdateInternal(Surface surface)
        {
            Update(surface);
        }

        int IDataCollection<Surface>.Count => Count;
        Surface IDataCollection<Surface>.this[Guid key] => this[key];
        IEnumerable<Surface> IDataCollection<Surface>.All() => All();
        bool IDataCollection<Surface>.Contains(Guid id) => Contains(id);
        IEnumerable<Surface> IDataCollection<Surface>.Find(Expression<Func<Surface, bool>> predicate) => Find(predicate);
        Surface IDataCollection<Surface>.FindEntity(Expression<Func<Surface, bool>> predicate) => FindEntity(predicate);
        IEnumerable<Guid> IDataCollection<Surface>.GetIds() => GetIds();
        IEnumerable<Guid> IDataCollection<Surface>.GetIds(Predicate<Surface> predicate) => GetIds(predicate);
    }
}
