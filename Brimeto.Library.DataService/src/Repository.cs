/*
 * Splits a repository into read and write halves. Every read (Count, the indexer, All, Find,
 * GetIds) runs through querySet and materializes at once. Every write goes straight to Context.Set
 * and only stages a change. So writes ignore any includes a subclass puts on querySet. Because
 * queries go to the database, reads do not see staged additions until they are saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Brimeto.Library.Data.Core;

namespace Brimeto.Library.DataService
{
    /// <summary>
    /// Reads one entity type through querySet, which a repository may replace with a query that
    /// includes related entities, and stages its changes in the shared context. Nothing is written
    /// until the unit of work saves.
    /// </summary>
    public abstract class Repository<TEntity, TContext> where TEntity : DataEntity where TContext : DbContext
    {
        /// <summary>
        /// Starts as the bare set. A derived constructor can replace it after base(context) has
        /// run, and every read method then uses the replacement.
        /// </summary>
        protected IQueryable<TEntity> querySet;

        protected Repository(TContext context)
        {
            Context = context;
            querySet = context.Set<TEntity>();
        }

        protected TContext Context { get; }

        /// <summary>
        /// Runs a new count query on each access; nothing is cached.
        /// </summary>
        public int Count => querySet.Count();

        /// <summary>
        /// Null when no entity has the key.
        /// </summary>
        public TEntity this[Guid key] => querySet.FirstOrDefault(e => e.Id == key);

        public IEnumerable<TEntity> All()
        {
            // ToList runs the query now, so the caller gets a snapshot rather than a live query.
            return querySet.ToList();
        }

        public bool Contains(Guid id)
        {
            return querySet.Any(e => e.Id == id);
        }

        public IEnumerable<TEntity> Find(Expression<Func<TEntity, bool>> predicate)
        {
            return querySet.Where(predicate).ToList();
        }

        public TEntity FindEntity(Expression<Func<TEntity, bool>> predicate)
        {
            return querySet.FirstOrDefault(predicate);
        }

        public IEnumerable<Guid> GetIds()
        {
            return querySet.Select(e => e.Id).ToList();
        }

        public IEnumerable<Guid> GetIds(Predicate<TEntity> predicate)
        {
            // A Predicate is a compiled delegate, not an expression, so it cannot be translated
            // into the query. AsEnumerable therefore loads every entity of querySet into memory
            // and filters there.
            return querySet.AsEnumerable().Where(e => predicate(e)).Select(e => e.Id).ToList();
        }

        protected void Add(TEntity entity)
        {
            Context.Set<TEntity>().Add(entity);
        }

        protected void AddRange(IEnumerable<TEntity> entities)
        {
            Context.Set<TEntity>().AddRange(entities);
        }

        protected void Update(TEntity entity)
        {
            // Update attaches the entity in the Modified state, so all of its properties are
            // written when the unit of work saves.
            Context.Set<TEntity>().Update(entity);
        }

        protected void Remove(TEntity entity)
        {
            Context.Set<TEntity>().Remove(entity);
        }

        protected void Remove(Guid id)
        {
            // DbSet.Find looks among tracked entities first and queries only when none has the
            // key; unlike the reads above, it bypasses querySet.
            Remove(Context.Set<TEntity>().Find(id));
        }

        protected void RemoveRange(IEnumerable<TEntity> entities)
        {
            Context.Set<TEntity>().RemoveRange(entities);
        }
    }
}
