/*
 * Maps MeasuredPoint to its table; the base configuration maps the Id key first, then this
 * Configure adds the rules for measured points.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Brimeto.FieldLink.Data;
using Brimeto.Library.DataService;

namespace Brimeto.FieldLink.DataRepository.Configurations
{
    public class MeasuredPointConfig : DataEntityConfiguration<MeasuredPoint>
    {
        public override void Configure(EntityTypeBuilder<MeasuredPoint> builder)
        {
            // The Name column is made non-nullable, so saving a measured point whose Name is null
            // fails.
            builder.Property(m => m.Name).IsRequired(true);
            // Both foreign keys use TEXT because DataEntityConfiguration stores the Id keys they
            // point at as text, and the column types must match.
            builder.Property(m => m.DesignPointId).HasColumnType("TEXT");
            builder.Property(m => m.StationId).HasColumnType("TEXT");

            // A measured point is deleted with the design point it measures; StationConfig
            // declares the same for its station.
            builder.HasOne(x => x.DesignPoint)
                .WithMany()
                .HasForeignKey(m => m.DesignPointId)
                .IsRequired(true)
                .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade);
        }
    }
}
