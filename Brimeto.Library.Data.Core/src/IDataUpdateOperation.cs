/*
 * Declares an operation that updates a single DataEntity-derived entity.
 */
namespace Brimeto.Library.Data.Core {

    public interface IDataUpdateOperation<T> : IDataOperation where T : DataEntity {

        void Update(T entity);
    }
}
