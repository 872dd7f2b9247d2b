/*
 * Exposes design point properties stored through an Entity Framework Core context as an
 * IDataCollection, built on the generic Repository base. The constructor sets querySet to a query
 * that also loads each property's owning design point. The collection members forward to the
 * inherited repository members, and the *Internal methods give public names for add, remove and
 * update.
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
    public class DesignPointPropertyPropertiesRepository<TContext> : Repository<DesignPointProperty, TContext>, IDataCollection<DesignPointProperty> where TContext : DbContext
    {
        public DesignPointPropertyPropertiesRepository(TContext context)
            : base(context)
        {
            // Only the DesignPoint navigation is included here. The point's own layer, attributes
            // and measurements are not loaded through this query.
            querySet = Context.Set<DesignPointProperty>()
                              .Include(x => x.DesignPoint);
        }

        #region DataCollection

        public IEnumerator<DesignPointProperty> GetEnumerator()
        {
            return this.All().GetEnumerator();
        }

        /// <summary>
        /// The non-generic enumerator goes through the generic one, so both kinds of foreach see
        /// the same sequence from All().
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public void AddInternal(DesignPointProperty designPointProperty)
        {
            this.Add(designPointProperty);
        }

        public void AddRangeInternal(IEnumerable<DesignPointProperty> designPointProperties)
        {
            this.AddRange(designPointProperties);
        }

        public void RemoveInternal(DesignPointProperty designPointProperty)
        {
            this.Remove(designPointProperty);
        }

        /// <summary>
        /// This overload removes by key when only the Guid is at hand. The overload taking the
        /// entity is picked when a DesignPointProperty is passed.
        /// </summary>
        public void RemoveInternal(Guid id)
        {
            this.Remove(id);
        }

        public void RemoveRangeInternal(IEnumerable<DesignPointProperty> designPointProperties)
        {
            this.RemoveRange(designPointProperties);
        }

        public void UpdateInternal(DesignPointProperty designPointProperty)
        {
            this.Update(designPointProperty);
        }

        int IDataCollection<DesignPointProperty>.Count => Count;

        DesignPointProperty IDataCollection<DesignPointProperty>.this[Guid key] => this[key];

        IEnumerable<DesignPointProperty> IDataCollection<DesignPointProperty>.All()
        {
            return All();
        }

        bool IDataCollection<DesignPointProperty>.Contains(Guid id)
        {
            return Contains(id);
        }

        IEnumerable<DesignPointProperty> IDataCollection<DesignPointProperty>.Find(System.Linq.Expressions.Expression<Func<DesignPointProperty, bool>> predicate)
        {
            return Find(predicate);
        }

        DesignPointProperty IDataCollection<DesignPointProperty>.FindEntity(System.Linq.Expressions.Expression<Func<DesignPointProperty, bool>> predicate)
        {
            return FindEntity(predicate);
        }

        IEnumerable<Guid> IDataCollection<DesignPointProperty>.GetIds()
        {
            return GetIds();
        }

        /// <summary>
        /// This overload takes a compiled Predicate delegate, while Find and FindEntity take
        /// expression trees. Callers pick the overload by the argument type they pass.
        /// </summary>
        IEnumerable<Guid> IDataCollection<DesignPointProperty>.GetIds(Predicate<DesignPointProperty> predicate)
        {
            return GetIds(predicate);
        }

        #endregion

    }
}
