using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Brimeto.FieldLink.Data;
using Brimeto.Library.DataService;

namespace Brimeto.FieldLink.DataRepository.Configurations
{
    public class SurfacePointConfig : DataEntityConfiguration<SurfacePoint>
    {
        public override void Configure(EntityTypeBuilder<SurfacePoint> builder)
        {
            // Surface id stored as text to match the surface key column.
            builder.Property(p => p.SurfaceId).HasColumnType("TEXT");
        }
    }
}
