/*
 * Declares add operations for DataEntity types, one for a single entity and one for a sequence.
 */
using System.Collections.Generic;

namespace Brimeto.Library.Data.Core {

    public interface IDataAddManyOperation<T> : IDataOperation where T : DataEntity {

        void AddRange(IEnumerable<T> entities);
    }

    public interface IDataAddOperation<T> : IDataOperation where T : DataEntity {

        void Add(T entity);
    }
}
