/*
 * Serves MeasuredPoint entities through IDataCollection<MeasuredPoint>. The constructor swaps
 * querySet for a query that also loads the linked design point and its data. The *Internal methods
 * and the explicit interface members pass straight through to the inherited
 * Repository<MeasuredPoint, TContext>. This class wraps only single-entity add, remove and update.
 */
using System;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;
using Brimeto.Library.Data.Core;
using Brimeto.Library.DataService;
using Brimeto.FieldLink.Data;

namespace Brimeto.FieldLink.DataRepository
{
    public class MeasuredPointPropertiesRepository<TContext> : Repository<MeasuredPoint, TContext>,
        IDataCollection<MeasuredPoint>
        where TContext : DbContext
    {
        #region Constructors

        public MeasuredPointPropertiesRepository(TContext context) : base(context) 
        { 
            // The query loads DesignPoint together with its Layer and AprilTagMeasurement. Each
            // Include on a DesignPoint path also brings DesignPoint itself. Reads that use
            // querySet therefore return points whose design point data is already filled in.
            querySet = Context.Set<MeasuredPoint>()
                .Include(x => x.DesignPoint)
                .Include(x => x.DesignPoint.Layer)
                .Include(x => x.DesignPoint.AprilTagMeasurement);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Enumeration uses All(), and the non-generic enumerator below returns this same
        /// enumerator.
        /// </summary>
        public IEnumerator<MeasuredPoint> GetEnumerator()
        {
            return All().GetEnumerator();
        }

        #endregion

        #region Private Methods

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region Repository Methods

        /// <summary>
        /// No checks happen here; each call hands its argument unchanged to the inherited method of
        /// the same base name.
        /// </summary>
        public void AddInternal(MeasuredPoint measuredPoint)
        {
            Add(measuredPoint);
        }

        public void RemoveInternal(MeasuredPoint measuredPoint)
        {
            Remove(measuredPoint);
        }

        /// <summary>
        /// Removes by Guid key rather than by entity instance.
        /// </summary>
        public void RemoveInternal(Guid id)
        {
            Remove(id);
        }

        public void UpdateInternal(MeasuredPoint measuredPoint)
        {
            Update(measuredPoint);
        }

        #region IDataCollection Implementations

        /// <summary>
        /// Inside the class, Count and this[key] bind to the inherited members, because explicit
        /// implementations are not found by unqualified lookup; the forwards therefore do not call
        /// themselves.
        /// </summary>
        int IDataCollection<MeasuredPoint>.Count => Count;

        MeasuredPoint IDataCollection<MeasuredPoint>.this[Guid key] => this[key];

        IEnumerable<MeasuredPoint> IDataCollection<MeasuredPoint>.All()
        {
            return All();
        }

        bool IDataCollection<MeasuredPoint>.Contains(Guid id)
        {
            return Contains(id);
        }

        IEnumerable<MeasuredPoint> IDataCollection<MeasuredPoint>.Find(System.Linq.Expressions.Expression<Func<MeasuredPoint, bool>> predicate)
        {
            return Find(predicate);
        }

        MeasuredPoint IDataCollection<MeasuredPoint>.FindEntity(System.Linq.Expressions.Expression<Func<MeasuredPoint, bool>> predicate)
        {
            return FindEntity(predicate);
        }

        IEnumerable<Guid> IDataCollection<MeasuredPoint>.GetIds()
        {
            return GetIds();
        }

        IEnumerable<Guid> IDataCollection<MeasuredPoint>.GetIds(Predicate<MeasuredPoint> predicate)
        {
            return GetIds(predicate);
        }
        #endregion

        #endregion
    }
}
