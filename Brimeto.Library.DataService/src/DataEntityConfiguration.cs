using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Brimeto.Library.Data.Core;

namespace Brimeto.Library.DataService
{
    /// <summary>
    /// Maps what every entity shares: the Id key, stored as its 36-character text. Foreign keys
    /// take the same text form from the key they point at.
    /// </summary>
    public abstract class DataEntityConfiguration<T> : IEntityTypeConfiguration<T> where T : DataEntity
    {
        void IEntityTypeConfiguration<T>.Configure(EntityTypeBuilder<T> builder)
        {
            builder.Property(e => e.Id).HasColumnType("TEXT").HasConversion<string>();
            Configure(builder);
        }

        public abstract void Configure(EntityTypeBuilder<T> builder);
    }
}
