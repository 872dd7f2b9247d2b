/*
 * Presents the Data.Attribute rows of an EF Core context as an enumerable, Guid-keyed collection.
 * Its query set is the bare entity set with no related data loaded. Every member is a thin forward
 * to the generic Repository base, grouped as enumeration, Internal mutators and explicit
 * IDataCollection members.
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
    /// <summary>
    /// The type is written as Data.Attribute throughout because both System and
    /// Brimeto.FieldLink.Data are imported. A bare Attribute would be ambiguous between
    /// System.Attribute and the data entity.
    /// </summary>
    public class AttributePropertiesRepository<TContext> :
        Repository<Data.Attribute, TContext>,
        IEnumerable<Data.Attribute>,
        IDataCollection<Data.Attribute>
        where TContext : DbContext
    {
        public AttributePropertiesRepository(TContext context) : base(context)
        {
            // No Include is chained here, so queries built on querySet return attributes without
            // any navigation properties loaded.
            base.querySet = Context.Set<Data.Attribute>();
        }

        #region Enumerable
        public IEnumerator<Data.Attribute> GetEnumerator()
        {
            return base.All().GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        #region Dataset methods
        public void AddInternal(Data.Attribute attribute)
        {
            base.Add(attribute);
        }

        /// <summary>
        /// Forwards the whole sequence to the base AddRange in one call. How an empty or null
        /// sequence is handled is left to the base.
        /// </summary>
        public void AddRangeInternal(IEnumerable<Data.Attribute> attributes)
        {
            base.AddRange(attributes);
        }

        public void RemoveInternal(Data.Attribute attribute)
        {
            base.Remove(attribute);
        }

        public void RemoveInternal(Guid id)
        {
            base.Remove(id);
        }

        public void RemoveRangeInternal(IEnumerable<Data.Attribute> attributes)
        {
            base.RemoveRange(attributes);
        }

        public void UpdateInternal(Data.Attribute attribute)
        {
            base.Update(attribute);
        }
        #endregion

        #region IDataCollection Objects
        int IDataCollection<Data.Attribute>.Count => base.Count;

        Data.Attribute IDataCollection<Data.Attribute>.this[Guid key] => base[key];

        IEnumerable<Data.Attribute> IDataCollection<Data.Attribute>.All()
        {
            return base.All();
        }

        bool IDataCollection<Data.Attribute>.Contains(Guid id)
        {
            return base.Contains(id);
        }

        IEnumerable<Data.Attribute> IDataCollection<Data.Attribute>.Find(System.Linq.Expressions.Expression<Func<Data.Attribute, bool>> predicate)
        {
            return base.Find(predicate);
        }

        Data.Attribute IDataCollection<Data.Attribute>.FindEntity(System.Linq.Expressions.Expression<Func<Data.Attribute, bool>> predicate)
        {
            return base.FindEntity(predicate);
        }

        IEnumerable<Guid> IDataCollection<Data.Attribute>.GetIds()
        {
            return base.GetIds();
        }

        /// <summary>
        /// Unlike Find, this filter is a Predicate delegate. EF Core cannot translate it into SQL,
        /// so it can only be applied to attributes once they are in memory.
        /// </summary>
        IEnumerable<Guid> IDataCollection<Data.Attribute>.GetIds(Predicate<Data.Attribute> predicate)
        {
            return base.GetIds(predicate);
        }
        #endregion
    }
}
