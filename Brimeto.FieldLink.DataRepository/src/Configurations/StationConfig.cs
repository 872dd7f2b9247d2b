/*
 * Maps the Station entity on top of the shared Id mapping: its link to a layer is a required text
 * key, and its measured points belong to it.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Brimeto.FieldLink.Data;
using Brimeto.Library.DataService;

namespace Brimeto.FieldLink.DataRepository.Configurations
{
    public class StationConfig : DataEntityConfiguration<Station>
    {
        public override void Configure(EntityTypeBuilder<Station> builder)
        {
            // Stored as text to match the Layer key, which the base configuration keeps as
            // 36-character text.
            builder.Property(s => s.LayerId).HasColumnType("TEXT");

            // Restrict: a layer cannot be deleted while any station still points at it.
            builder.HasOne(x => x.Layer)
                .WithMany()
                .HasForeignKey(s => s.LayerId)
                .IsRequired(true)
                .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict);

            // Measured points are deleted together with their station.
            builder.HasMany(x => x.MeasuredPoints)
                .WithOne()
                .HasForeignKey(m => m.StationId)
                .IsRequired(true)
                .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade);
        }
    }
}
