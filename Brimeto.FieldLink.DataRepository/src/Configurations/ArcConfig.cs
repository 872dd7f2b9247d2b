/*
 * Maps an Arc as three required references to point rows (start, arc point and end), each held by
 * a TEXT foreign key. The points keep no collection of their arcs, which is why every WithMany
 * call is empty.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Brimeto.FieldLink.Data;
using Brimeto.Library.DataService;

namespace Brimeto.FieldLink.DataRepository.Configurations
{
    public class ArcConfig : DataEntityConfiguration<Arc>
    {
        public override void Configure(EntityTypeBuilder<Arc> builder)
        {
            builder.Property(a => a.StartPointId).HasColumnType("TEXT");
            builder.Property(a => a.ArcPointId).HasColumnType("TEXT");
            builder.Property(a => a.EndPointId).HasColumnType("TEXT");

            builder.HasOne(x => x.StartPoint)
                .WithMany()
                .IsRequired(true)
                .HasForeignKey(a => a.StartPointId)
                .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade);

            builder.HasOne(x => x.ArcPoint)
                .WithMany()
                .IsRequired(true)
                .HasForeignKey(a => a.ArcPointId)
                .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade);

            // No OnDelete is set here, so this reference takes EF Core's default delete behavior
            // for a required relationship, while the two references above state Cascade outright.
            builder.HasOne(x => x.EndPoint)
                .WithMany()
                .IsRequired(true)
                .HasForeignKey(a => a.EndPointId);
        }
    }
}
