/*
 * Maps the AprilTag entity for EF Core. TagId is a required TEXT column with a unique index. Each
 * tag owns its measurements, which point back through AprilTagId and are deleted with the tag.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Brimeto.FieldLink.Data;
using Brimeto.Library.DataService;

namespace Brimeto.FieldLink.DataRepository.Configurations
{
    public class AprilTagConfig : DataEntityConfiguration<AprilTag>
    {
        public override void Configure(EntityTypeBuilder<AprilTag> builder)
        {
            builder.Property(a => a.TagId).HasColumnType("TEXT");

            builder.Property(a => a.TagId).IsRequired(true);

            // With this unique index, saving a second tag whose TagId is already stored fails at
            // the database.
            builder.HasIndex(a => a.TagId).IsUnique(true);

            builder.HasMany(x => x.AprilTagMeasurements)
                .WithOne(x => x.AprilTag)
                .HasForeignKey(a => a.AprilTagId)
                .IsRequired(true)
                .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade);
        }
    }
}
