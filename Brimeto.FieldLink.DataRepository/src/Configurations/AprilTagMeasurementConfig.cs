/*
 * Maps the tag measurement entity so that its tag and design point keys are required text columns,
 * and adds two composite unique indexes that limit how a tag's measurements may repeat. The
 * relationships that use these keys, both with cascade delete, are declared in AprilTagConfig and
 * DesignPointConfig.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Brimeto.FieldLink.Data;
using Brimeto.Library.DataService;

namespace Brimeto.FieldLink.DataRepository.Configurations
{
    public class AprilTagMeasurementConfig : DataEntityConfiguration<AprilTagMeasurement>
    {
        public override void Configure(EntityTypeBuilder<AprilTagMeasurement> builder)
        {
            builder.Property(a => a.AprilTagId).IsRequired(true);
            builder.Property(a => a.AprilTagId).HasColumnType("TEXT");

            // This is the foreign key of the required one-to-one link that DesignPointConfig sets
            // up.
            builder.Property(a => a.DesignPointId).IsRequired(true);
            builder.Property(a => a.DesignPointId).HasColumnType("TEXT");

            // A tag can have at most one measurement per location type and at most one per design
            // point.
            builder.HasIndex(p => new { p.AprilTagId, p.LocationType }).IsUnique(true);

            builder.HasIndex(p => new { p.AprilTagId, p.DesignPointId }).IsUnique(true);
        }
    }
}
