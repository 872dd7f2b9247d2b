/*
 * Declares remove operations for DataEntity types, for one entity or a sequence, mirroring the add
 * operations.
 */
using System.Collections.Generic;

namespace Brimeto.Library.Data.Core {

    public interface IDataRemoveManyOperation<T> : IDataOperation where T : DataEntity {

        void RemoveRange(IEnumerable<T> entities);
    }

    public interface IDataRemoveOperation<T> : IDataOperation where T : DataEntity {

        void Remove(T entity);
    }
}
