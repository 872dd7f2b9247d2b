/*
 * Disposable contract for committing changes, synchronously or asynchronously, each returning an
 * int.
 */
using System;
using System.Threading.Tasks;

namespace Brimeto.Library.Data.Core {
    public interface IUnitOfWork : IDisposable {

        int Save();

        Task<int> SaveAsync();
    }
}
