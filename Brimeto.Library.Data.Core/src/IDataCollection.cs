/*
 * Describes a read-only, enumerable collection of entities keyed by Guid, with lookup, existence
 * checks and predicate queries.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Brimeto.Library.Data.Core
{
    public interface IDataCollection<T> : IEnumerable<T> where T : class
    {
        int Count { get; }

        T this[Guid key] { get; }

        IEnumerable<T> All();

        bool Contains(Guid id);

        /// <summary>
        /// Takes an expression tree rather than a delegate, so implementations may inspect or
        /// translate the predicate; GetIds takes a plain Predicate.
        /// </summary>
        IEnumerable<T> Find(Expression<Func<T, bool>> predicate);

        T FindEntity(Expression<Func<T, bool>> predicate);

        IEnumerable<Guid> GetIds();

        IEnumerable<Guid> GetIds(Predicate<T> predicate);
    }
}
