/*
 * Maps each end of a Line to a design point. Each end is a required relationship with its own TEXT
 * foreign key column and cascade delete, which is the same shape Job_1 gives the Line table.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Brimeto.FieldLink.Data;
using Brimeto.Library.DataService;

namespace Brimeto.FieldLink.DataRepository.Configurations
{
    public class LineConfig : DataEntityConfiguration<Line>
    {
        public override void Configure(EntityTypeBuilder<Line> builder)
        {
            builder.Property(l => l.StartPointId).HasColumnType("TEXT");
            builder.Property(l => l.EndPointId).HasColumnType("TEXT");

            // Deleting either end point deletes the line.
            builder.HasOne(x => x.StartPoint)
                .WithMany()
                .IsRequired(true)
                .HasForeignKey(l => l.StartPointId)
                .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade);

            // WithMany() with no argument gives DesignPoint no collection of lines. Naming the
            // foreign key for each end keeps EF from mixing up the two links to the same entity
            // type.
            builder.HasOne(x => x.EndPoint)
                .WithMany()
                .IsRequired(true)
                .HasForeignKey(l => l.EndPointId)
                .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade);
        }
    }
}
