/*
 * Presents the Boundary rows of an EF Core context as an enumerable, Guid-keyed collection. Its
 * query set loads each boundary's points, its layer, and its surface together with that surface's
 * points. As in the other repositories, the Internal mutators and explicit IDataCollection members
 * only forward to the generic Repository base.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.EntityFrameworkCore;

using Brimeto.FieldLink.Data;

using Brimeto.Library.Data.Core;
using Brimeto.Library.DataService;

namespace Brimeto.FieldLink.DataRepository
{
    public class BoundaryPropertiesRepository<TContext> :
        Repository<Boundary, TContext>,
        IEnumerable<Boundary>,
        IDataCollection<Boundary>
        where TContext : DbContext
    {
        public BoundaryPropertiesRepository(TContext context) : base(context)
        {
            // BoundaryPoints, Layer and Surface are three separate Include calls from the root.
            // The final ThenInclude attaches to Surface alone, adding SurfacePoints under it.
            base.querySet = Context.Set<Boundary>()
                .Include(x => x.BoundaryPoints)
                .Include(x => x.Layer)
                .Include( x => x.Surface)
                    .ThenInclude(x => x.SurfacePoints);
        }

        #region Enumerable
        public IEnumerator<Boundary> GetEnumerator()
        {
            return base.All().GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        #region Dataset methods
        public void AddInternal(Boundary boundary)
        {
            base.Add(boundary);
        }

        public void AddRangeInternal(IEnumerable<Boundary> boundaries)
        {
            base.AddRange(boundaries);
        }

        /// <summary>
        /// Removes by entity reference. The overload below removes by Guid for callers that hold
        /// only the key.
        /// </summary>
        public void RemoveInternal(Boundary boundary)
        {
            base.Remove(boundary);
        }

        public void RemoveInternal(Guid id)
        {
            base.Remove(id);
        }

        public void RemoveRangeInternal(IEnumerable<Boundary> boundaries)
        {
            base.RemoveRange(boundaries);
        }

        public void UpdateInternal(Boundary boundary)
        {
            base.Update(boundary);
        }
        #endregion

        #region IDataCollection Objects
        int IDataCollection<Boundary>.Count => base.Count;

        /// <summary>
        /// Lookup is by the entity's Guid key, and the base indexer decides the result for a key
        /// that is absent.
        /// </summary>
        Boundary IDataCollection<Boundary>.this[Guid key] => base[key];

        IEnumerable<Boundary> IDataCollection<Boundary>.All()
        {
            return base.All();
        }

        bool IDataCollection<Boundary>.Contains(Guid id)
        {
            return base.Contains(id);
        }

        IEnumerable<Boundary> IDataCollection<Boundary>.Find(System.Linq.Expressions.Expression<Func<Boundary, bool>> predicate)
        {
            return base.Find(predicate);
        }

        Boundary IDataCollection<Boundary>.FindEntity(System.Linq.Expressions.Expression<Func<Boundary, bool>> predicate)
        {
            return base.FindEntity(predicate);
        }

        IEnumerable<Guid> IDataCollection<Boundary>.GetIds()
        {
            return base.GetIds();
        }

        /// <summary>
        /// The predicate is a delegate, not an expression, so EF Core cannot turn it into SQL. Only
        /// the ids of boundaries that pass it are returned.
        /// </summary>
        IEnumerable<Guid> IDataCollection<Boundary>.GetIds(Predicate<Boundary> predicate)
        {
            return base.GetIds(predicate);
        }
        #endregion
    }
}
