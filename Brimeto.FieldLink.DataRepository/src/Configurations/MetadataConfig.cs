/*
 * Maps Metadata so that Name is required and unique, matching the NOT NULL Name column and
 * IX_Metadata_Name that Job_1 creates.
 */
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Brimeto.FieldLink.Data;
using Brimeto.Library.DataService;

namespace Brimeto.FieldLink.DataRepository.Configurations
{
    public class MetadataConfig : DataEntityConfiguration<Metadata>
    {
        public override void Configure(EntityTypeBuilder<Metadata> builder)
        {
            // One row per name.
            builder.HasIndex(m => m.Name).IsUnique();
            // A required Name becomes a NOT NULL column, so saving a row with a null name is
            // refused by the database.
            builder.Property(m => m.Name).IsRequired(true);
        }
    }
}
