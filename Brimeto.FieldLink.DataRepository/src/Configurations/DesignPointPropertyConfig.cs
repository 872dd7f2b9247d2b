/*
 * Maps the design point property entity so that its design point key is a required text column.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Brimeto.FieldLink.Data;
using Brimeto.Library.DataService;

namespace Brimeto.FieldLink.DataRepository.Configurations
{
    public class DesignPointPropertyConfig: DataEntityConfiguration<DesignPointProperty>
    {
        public override void Configure(EntityTypeBuilder<DesignPointProperty> builder)
        {
            // The required one-to-one link that uses this key, with cascade delete, is declared in
            // DesignPointConfig.
            builder.Property(p => p.DesignPointId).HasColumnType("TEXT");

            builder.Property(a => a.DesignPointId).IsRequired(true);

            // Each design point property needs a design point and data.
            builder.Property(a => a.Data).IsRequired(true);
        }

    }

}
