using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Brimeto.Library.Data.Core;

namespace Brimeto.Library.DataService
{
    /// <summary>
    /// One context over one storage file. Opening it brings the file's schema up to date, so a
    /// new file gets every table of the context's migrations.
    /// </summary>
    public abstract class UnitOfWork<TContext> : IUnitOfWork where TContext : DbContext
    {
        protected UnitOfWork(IStorageProvider storageProvider)
        {
            Context = GetContext(storageProvider.GetContextOptions());
            Context.Database.Migrate();
        }

        protected TContext Context { get; }

        protected abstract TContext GetContext(DbContextOptions options);

        /// <summary>
        /// Runs before the changes are written.
        /// </summary>
        protected virtual void OnSaving()
        {
        }

        /// <summary>
        /// Runs after the changes are written.
        /// </summary>
        protected virtual void OnSaved()
        {
        }

        public int Save()
        {
            OnSaving();
            var count = Context.SaveChanges();
            OnSaved();
            return count;
        }

        public async Task<int> SaveAsync()
        {
            OnSaving();
            var count = await Context.SaveChangesAsync();
            OnSaved();
            return count;
        }

        public void Dispose()
        {
            Context.Dispose();
        }
    }
}
