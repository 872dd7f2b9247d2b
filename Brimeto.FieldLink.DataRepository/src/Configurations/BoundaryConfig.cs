/*
 * Maps Boundary with a required unique Name, a required Layer, a set of BoundaryPoints and a
 * single Surface. The points and the surface both hold the boundary's key and are removed with it.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Brimeto.FieldLink.Data;
using Brimeto.Library.DataService;

namespace Brimeto.FieldLink.DataRepository.Configurations
{
    public class BoundaryConfig : DataEntityConfiguration<Boundary>
    {
        public override void Configure(EntityTypeBuilder<Boundary> builder)
        {
            // Together with IsRequired, this index means a boundary must have a name and no two
            // boundaries may share one.
            builder.HasIndex(b => b.Name).IsUnique();
            builder.Property(b => b.Name).IsRequired(true);
            builder.Property(b => b.LayerId).HasColumnType("TEXT");

            builder.HasOne(x => x.Layer)
                .WithMany()
                .HasForeignKey(b => b.LayerId)
                .IsRequired(true);

            builder.HasMany(x => x.BoundaryPoints)
                .WithOne()
                .HasForeignKey(b => b.BoundaryId)
                .IsRequired(true)
                .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade);

            // This is one-to-one with the foreign key on Surface.BoundaryId, so Surface is the
            // dependent side and deleting a Boundary cascades to its Surface.
            builder.HasOne(x => x.Surface)
                .WithOne()
                .HasForeignKey<Surface>(x => x.BoundaryId)
                .IsRequired(true)
                .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade);
        }

    }

}
