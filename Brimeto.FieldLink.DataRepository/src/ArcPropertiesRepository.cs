/*
 * Presents the Arc rows of an EF Core context as an enumerable, Guid-keyed collection. The
 * constructor builds the query set so that an arc's start, arc and end points each arrive with
 * their Layer. All add, remove, update and lookup members forward one-to-one to the generic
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
    public class ArcPropertiesRepository<TContext> :
        Repository<Arc, TContext>,
        IEnumerable<Arc>,
        IDataCollection<Arc>
        where TContext : DbContext
    {
        public ArcPropertiesRepository(TContext context) : base(context)
        {
            // Each ThenInclude belongs to the Include directly above it. Layer is therefore
            // requested three times, once for each of StartPoint, ArcPoint and EndPoint.
            base.querySet = Context.Set<Arc>()
                .Include(x => x.StartPoint)
                    .ThenInclude(x => x.Layer)
                .Include(x => x.ArcPoint)
                    .ThenInclude(x => x.Layer)
                .Include(x => x.EndPoint)
                    .ThenInclude(x => x.Layer);
        }

        #region Enumerable
        public IEnumerator<Arc> GetEnumerator()
        {
            return base.All().GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        #region Dataset methods
        public void AddInternal(Arc arc)
        {
            base.Add(arc);
        }

        public void AddRangeInternal(IEnumerable<Arc> arcs)
        {
            base.AddRange(arcs);
        }

        public void RemoveInternal(Arc arc)
        {
            base.Remove(arc);
        }

        public void RemoveInternal(Guid id)
        {
            base.Remove(id);
        }

        public void RemoveRangeInternal(IEnumerable<Arc> arcs)
        {
            base.RemoveRange(arcs);
        }

        public void UpdateInternal(Arc arc)
        {
            base.Update(arc);
        }
        #endregion 

        #region IDataCollection Objects
        int IDataCollection<Arc>.Count => base.Count;

        Arc IDataCollection<Arc>.this[Guid key] => base[key];

        IEnumerable<Arc> IDataCollection<Arc>.All()
        {
            return base.All();
        }

        bool IDataCollection<Arc>.Contains(Guid id)
        {
            return base.Contains(id);
        }

        /// <summary>
        /// Find takes an expression tree, not a delegate. That is the form EF Core can turn into a
        /// database query if the base passes it on to one.
        /// </summary>
        IEnumerable<Arc> IDataCollection<Arc>.Find(System.Linq.Expressions.Expression<Func<Arc, bool>> predicate)
        {
            return base.Find(predicate);
        }

        Arc IDataCollection<Arc>.FindEntity(System.Linq.Expressions.Expression<Func<Arc, bool>> predicate)
        {
            return base.FindEntity(predicate);
        }

        IEnumerable<Guid> IDataCollection<Arc>.GetIds()
        {
            return base.GetIds();
        }

        /// <summary>
        /// This overload takes a compiled Predicate rather than an expression tree. EF Core cannot
        /// translate a delegate into SQL, so any filtering done with it runs in memory.
        /// </summary>
        IEnumerable<Guid> IDataCollection<Arc>.GetIds(Predicate<Arc> predicate)
        {
            return base.GetIds(predicate);
        }
        #endregion
    }
}
