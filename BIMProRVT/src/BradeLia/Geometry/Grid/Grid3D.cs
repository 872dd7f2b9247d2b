/*
 * Represents a voxel grid defined by a float voxel size and a random Guid. It owns a voxel pool
 * that is created with a reference back to the grid before the size is set.
 */
using System;

using Creation;
using BradeLia.Geometry.Grid;

namespace BradeLia.Geometry.Grid
{
	class Grid3D
	{
		public Guid Id { get; private set; } = Guid.NewGuid();
		public float VoxelSize { get; set; }
		internal Voxel3DPool VoxelPool { get; set; }

		public Grid3D(double voxelSize) : this((float)voxelSize) { }
		public Grid3D(float voxelSize) : this()
		{
			VoxelSize = voxelSize;
		}

		Grid3D()
		{
			VoxelPool = new Voxel3DPool(this);
		}
	}
}
