/*
 * Maps BoundaryPoint only by storing BoundaryId as TEXT. The relationship itself, with its cascade
 * delete, is set up from the Boundary side in BoundaryConfig.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Brimeto.FieldLink.Data;
using Brimeto.Library.DataService;

namespace Brimeto.FieldLink.DataRepository.Configurations
{
    public class BoundaryPointConfig : DataEntityConfiguration<BoundaryPoint>
    {
        public override void Configure(EntityTypeBuilder<BoundaryPoint> builder)
        {
            builder.Property(bp => bp.BoundaryId).HasColumnType("TEXT");
        }

    }

}
