/*
 * Exposes Layer entities through IDataCollection<Layer> by forwarding every member to the
 * inherited Repository<Layer, TContext>. Enumeration walks All(), the *Internal methods are public
 * pass-throughs to the base add, remove and update calls, and the interface members are explicit
 * forwards. Unlike the line and measured-point repositories, the constructor leaves the base query
 * as it is.
 */
using System;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;
using Brimeto.Library.Data.Core;
using Brimeto.Library.DataService;
using Brimeto.FieldLink.Data;

namespace Brimeto.FieldLink.DataRepository
{
    public class LayerPropertiesRepository<TContext> : Repository<Layer, TContext>, IDataCollection<Layer> where TContext : DbContext
    {
        public LayerPropertiesRepository(TContext context) : base(context) { }

        #region Public Methods

        /// <summary>
        /// Enumeration goes through All(), so a foreach over the repository yields the same
        /// sequence as calling All().
        /// </summary>
        public IEnumerator<Layer> GetEnumerator()
        {
            return All().GetEnumerator();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The non-generic form delegates to the generic one, so code holding a plain IEnumerable
        /// gets the same items.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region Repository Methods

        /// <summary>
        /// These wrappers add no checks of their own; null, duplicate or unknown input is handled
        /// by whichever inherited method each one calls.
        /// </summary>
        public void AddInternal(Layer layer)
        {
            Add(layer);
        }

        public void AddRangeInternal(IEnumerable<Layer> layers)
        {
            AddRange(layers);
        }

        public void RemoveInternal(Layer layer)
        {
            Remove(layer);
        }

        /// <summary>
        /// Removes by key rather than by instance.
        /// </summary>
        public void RemoveInternal(Guid id)
        {
            Remove(id);
        }

        public void RemoveRangeInternal(IEnumerable<Layer> layers)
        {
            RemoveRange(layers);
        }

        public void UpdateInternal(Layer layer)
        {
            Update(layer);
        }

        #region IDataCollection Implementations

        /// <summary>
        /// Unqualified name lookup does not find explicit interface implementations, so Count,
        /// this[key] and the calls below bind to the inherited members instead of recursing. These
        /// members are reachable only through an IDataCollection&lt;Layer&gt; reference.
        /// </summary>
        int IDataCollection<Layer>.Count => Count;

        Layer IDataCollection<Layer>.this[Guid key] => this[key];

        IEnumerable<Layer> IDataCollection<Layer>.All()
        {
            return All();
        }

        bool IDataCollection<Layer>.Contains(Guid id)
        {
            return Contains(id);
        }

        IEnumerable<Layer> IDataCollection<Layer>.Find(System.Linq.Expressions.Expression<Func<Layer, bool>> predicate)
        {
            return Find(predicate);
        }

        Layer IDataCollection<Layer>.FindEntity(System.Linq.Expressions.Expression<Func<Layer, bool>> predicate)
        {
            return FindEntity(predicate);
        }

        IEnumerable<Guid> IDataCollection<Layer>.GetIds()
        {
            return GetIds();
        }

        IEnumerable<Guid> IDataCollection<Layer>.GetIds(Predicate<Layer> predicate)
        {
            return GetIds(predicate);
        }
        #endregion

        #endregion

    }
}
