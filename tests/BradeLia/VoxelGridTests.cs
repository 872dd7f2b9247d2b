using System.Numerics;
using BradeLia.Geometry.Grid;
using Xunit;

namespace BIMPro.Tests.BradeLia
{
    // A grid's voxel pool hands out one voxel per cell, keyed by the cell's address.
    public class VoxelGridTests
    {
        [Fact]
        public void PointsInNeighbouringCellsGetTheirOwnVoxels()
        {
            var grid = new Grid3D(1.0);

            var inside = grid.VoxelPool[new Vector3(2.5f, 0.5f, 0.5f)];
            var nextCell = grid.VoxelPool[new Vector3(3f, 0.5f, 0.5f)];

            Assert.Equal(2, inside.X);
            Assert.Equal(3, nextCell.X);
            Assert.Equal(Voxel3D.GetAddress(new Vector3(2.5f, 0.5f, 0.5f), 1f), inside.Address);
        }
    }
}
