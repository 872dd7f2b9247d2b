/*
 * Maps Layer with a required Name kept unique by an index, so no two layers can share a name and
 * none can lack one.
 */
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Brimeto.FieldLink.Data;
using Brimeto.Library.DataService;

namespace Brimeto.FieldLink.DataRepository.Configurations
{
    public class LayerConfig : DataEntityConfiguration<Layer>
    {
        public override void Configure(EntityTypeBuilder<Layer> builder)
        {
            builder.HasIndex(l => l.Name).IsUnique();
            builder.Property(l => l.Name).IsRequired(true);
        }
    }
}
