/*
 * Maps DesignPoint with a required unique Name and a required Layer. Its dependents (attributes,
 * one April tag measurement and one property record) all carry DesignPointId and are deleted with
 * the point.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Brimeto.FieldLink.Data;
using Brimeto.Library.DataService;

namespace Brimeto.FieldLink.DataRepository.Configurations
{
    public class DesignPointConfig : DataEntityConfiguration<DesignPoint>
    {
        public override void Configure(EntityTypeBuilder<DesignPoint> builder)
        {
            builder.HasIndex(d => d.Name).IsUnique();
            builder.Property(d => d.Name).IsRequired(true);
            builder.Property(d => d.LayerId).HasColumnType("TEXT");

            // Restrict means a layer still referenced by design points cannot be deleted; those
            // points must be removed or moved to another layer first.
            builder.HasOne(x => x.Layer)
                .WithMany()
                .HasForeignKey(d => d.LayerId)
                .IsRequired(true)
                .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict);

            builder.HasMany(x => x.Attributes)
                .WithOne()
                .HasForeignKey(a => a.DesignPointId)
                .IsRequired(true)
                .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade);

            // This is one-to-one with the key on AprilTagMeasurement.DesignPointId. The
            // measurement is also a cascading child of an AprilTag in AprilTagConfig, so it is
            // deleted when either parent is deleted.
            builder.HasOne(x => x.AprilTagMeasurement)
                .WithOne(a => a.DesignPoint)
                .HasForeignKey<AprilTagMeasurement>(s => s.DesignPointId)
                .IsRequired(true)
                .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade);

            builder.HasOne(x => x.DesignPointProperty)
                .WithOne(a => a.DesignPoint)
                .HasForeignKey<DesignPointProperty>(s => s.DesignPointId)
                .IsRequired(true)
                .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade);
        }

    }

}
