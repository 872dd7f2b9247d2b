/*
 * Serves Line entities through IDataCollection<Line> and sets up a query that loads each line's
 * endpoints with their related data. The constructor runs the base constructor and then replaces
 * querySet. Every interface member and *Internal method forwards to the inherited Repository<Line,
 * TContext> member of the same base name. Enumeration walks All().
 */
using System;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;
using Brimeto.Library.Data.Core;
using Brimeto.Library.DataService;
using Brimeto.FieldLink.Data;

namespace Brimeto.FieldLink.DataRepository
{
    public class LinePropertiesRepository<TContext> : Repository<Line, TContext>, IDataCollection<Line> where TContext : DbContext
    {
        #region Constructors

        public LinePropertiesRepository(TContext context) : base(context) 
        {
             // Include and ThenInclude load StartPoint and EndPoint together with each point's
             // Layer and DesignPointProperty in the same query. Any read that goes through
             // querySet then has these navigations filled in without separate loads. A new
             // navigation that callers need must be added to this chain.
             querySet = Context.Set<Line>()
                .Include(x => x.StartPoint)
                .ThenInclude(x => x.Layer)
                .Include(x => x.EndPoint)
                .ThenInclude(x => x.Layer)
                .Include(x => x.StartPoint.DesignPointProperty)
                .Include(x => x.EndPoint.DesignPointProperty);            
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Both enumerator forms end in All(), so the generic and non-generic foreach yield the
        /// same lines.
        /// </summary>
        public IEnumerator<Line> GetEnumerator()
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
        /// These are thin public forwards with no validation; how null or repeated lines are
        /// treated depends on the inherited Add, Remove and Update.
        /// </summary>
        public void AddInternal(Line line)
        {
            Add(line);
        }

        public void AddRangeInternal(IEnumerable<Line> lines)
        {
            AddRange(lines);
        }

        public void RemoveInternal(Line line)
        {
            Remove(line);
        }

        /// <summary>
        /// Overload that removes a line by its Guid key instead of by instance.
        /// </summary>
        public void RemoveInternal(Guid id)
        {
            Remove(id);
        }

        public void RemoveRangeInternal(IEnumerable<Line> lines)
        {
            RemoveRange(lines);
        }

        public void UpdateInternal(Line line)
        {
            Update(line);
        }

        #region IDataCollection Implementations

        /// <summary>
        /// Because explicit interface members are not found by plain name lookup, Count and
        /// this[key] resolve to the inherited members, so no recursion occurs.
        /// </summary>
        int IDataCollection<Line>.Count => Count;

        Line IDataCollection<Line>.this[Guid key] => this[key];

        IEnumerable<Line> IDataCollection<Line>.All()
        {
            return All();
        }

        bool IDataCollection<Line>.Contains(Guid id)
        {
            return Contains(id);
        }

        IEnumerable<Line> IDataCollection<Line>.Find(System.Linq.Expressions.Expression<Func<Line, bool>> predicate)
        {
            return Find(predicate);
        }

        Line IDataCollection<Line>.FindEntity(System.Linq.Expressions.Expression<Func<Line, bool>> predicate)
        {
            return FindEntity(predicate);
        }

        IEnumerable<Guid> IDataCollection<Line>.GetIds()
        {
            return GetIds();
        }

        IEnumerable<Guid> IDataCollection<Line>.GetIds(Predicate<Line> predicate)
        {
            return GetIds(predicate);
        }
        #endregion

        #endregion
    }
}
