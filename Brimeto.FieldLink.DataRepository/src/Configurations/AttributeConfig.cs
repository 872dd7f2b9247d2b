/*
 * Maps Attribute with a required Name and a TEXT DesignPointId foreign key, so every attribute
 * needs an existing design point and is deleted along with it.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Brimeto.FieldLink.Data;
using Brimeto.Library.DataService;

namespace Brimeto.FieldLink.DataRepository.Configurations
{
    public class AttributeConfig : DataEntityConfiguration<Brimeto.FieldLink.Data.Attribute>
    {
        public override void Configure(EntityTypeBuilder<Brimeto.FieldLink.Data.Attribute> builder)
        {
            builder.Property(a => a.Name).IsRequired(true);
            builder.Property(a => a.DesignPointId).HasColumnType("TEXT");

            // No navigation is named on either side here, so the link runs through the key
            // property alone.
            builder.HasOne<DesignPoint>()
                .WithMany()
                .HasForeignKey(a => a.DesignPointId)
                .IsRequired(true)
                .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade);

        }

    }

}
