/*
 * Presents the BoundaryPoint rows of an EF Core context as an enumerable, Guid-keyed collection.
 * Unlike the sibling repositories, its constructor does not touch querySet. Add, remove and update
 * calls, together with the IDataCollection lookups, all forward unchanged to the generic
 * Repository base.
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
    public class BoundaryPointPropertiesRepository<TContext> :
        Repository<BoundaryPoint, TContext>,
        IEnumerable<BoundaryPoint>,
        IDataCollection<BoundaryPoint>
        where TContext : DbContext
    {
        /// <summary>
        /// querySet is left exactly as the base constructor set it. This class asks for no Include,
        /// so no related entity is requested on its behalf.
        /// </summary>
        public BoundaryPointPropertiesRepository(TContext context) : base(context)
        {
        }

        #region Enumerable
        public IEnumerator<BoundaryPoint> GetEnumerator()
        {
            return base.All().GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        #region Dataset methods
        public void AddInternal(BoundaryPoint boundaryPoint)
        {
            base.Add(boundaryPoint);
        }

        public void AddRangeInternal(IEnumerable<BoundaryPoint> boundaryPoints)
        {
            base.AddRange(boundaryPoints);
        }

        /// <summary>
        /// There are two Remove overloads: this one takes the entity itself and the next one takes
        /// only its Guid key. Both go to the matching base Remove.
        /// </summary>
        public void RemoveInternal(BoundaryPoint boundaryPoint)
        {
            base.Remove(boundaryPoint);
        }

        public void RemoveInternal(Guid id)
        {
            base.Remove(id);
        }

        public void RemoveRangeInternal(IEnumerable<BoundaryPoint> boundaryPoints)
        {
            base.RemoveRange(boundaryPoints);
        }

        public void UpdateInternal(BoundaryPoint boundaryPoint)
        {
            base.Update(boundaryPoint);
        }
        #endregion

        #region IDataCollection Objects
        /// <summary>
        /// Count is reachable only through IDataCollection&lt;BoundaryPoint&gt;. On a variable of
        /// the concrete type, the base Count is what gets used.
        /// </summary>
        int IDataCollection<BoundaryPoint>.Count => base.Count;

        BoundaryPoint IDataCollection<BoundaryPoint>.this[Guid key] => base[key];

        IEnumerable<BoundaryPoint> IDataCollection<BoundaryPoint>.All()
        {
            return base.All();
        }

        bool IDataCollection<BoundaryPoint>.Contains(Guid id)
        {
            return base.Contains(id);
        }

        IEnumerable<BoundaryPoint> IDataCollection<BoundaryPoint>.Find(System.Linq.Expressions.Expression<Func<BoundaryPoint, bool>> predicate)
        {
            return base.Find(predicate);
        }

        BoundaryPoint IDataCollection<BoundaryPoint>.FindEntity(System.Linq.Expressions.Expression<Func<BoundaryPoint, bool>> predicate)
        {
            return base.FindEntity(predicate);
        }

        IEnumerable<Guid> IDataCollection<BoundaryPoint>.GetIds()
        {
            // Returns the keys only, taken from the base GetIds, without the caller having to
            // enumerate the entities.
            return base.GetIds();
        }

        IEnumerable<Guid> IDataCollection<BoundaryPoint>.GetIds(Predicate<BoundaryPoint> predicate)
        {
            return base.GetIds(predicate);
        }
        #endregion
    }
}
