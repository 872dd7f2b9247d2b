/*
 * Maps Surface to its table for Entity Framework Core. BoundaryId gets a TEXT column. The four
 * frame vectors travel through Vector.ToString and come back through the Vector(string)
 * constructor. SurfacePoints are tied to their surface through the SurfaceId key.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Brimeto.FieldLink.Data;
using Brimeto.Library.Data.Geometry;
using Brimeto.Library.DataService;

namespace Brimeto.FieldLink.DataRepository.Configurations
{
    public class SurfaceConfig : DataEntityConfiguration<Surface>
    {
        public override void Configure(EntityTypeBuilder<Surface> builder)
        {
            builder.Property(s => s.BoundaryId).HasColumnType("TEXT");

            // The frame's vectors are stored as their text.
            builder.Property(s => s.Origin).HasConversion(v => v.ToString(), v => new Vector(v));
            builder.Property(s => s.XVector).HasConversion(v => v.ToString(), v => new Vector(v));
            builder.Property(s => s.YVector).HasConversion(v => v.ToString(), v => new Vector(v));
            builder.Property(s => s.ZVector).HasConversion(v => v.ToString(), v => new Vector(v));

            // Surface points are deleted together with their surface.
            builder.HasMany(x => x.SurfacePoints)
                .WithOne()
                .HasForeignKey(p => p.SurfaceId)
                .IsRequired(true)
                .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade);
        }
    }
}
