using System.Linq;
using DirectShapeControl.Model.Hangers.Dimensions;
using DirectShapeModel.Catalogs;

namespace DirectShapeModel.Hangers.Dimensions
{
	/// <summary>
	/// Picks catalog hanger sizes for a pipe size in decimal feet: the smallest catalog size at or
	/// above it, or null when the catalog has none.
	/// </summary>
	public static class CatalogHangerDimensionsExtensions
	{
		internal static TearDropHangerDimensions GetTearDropDimensions(this CatalogRegister register, double mepSize)
		{
			return register.GetCatalog<TearDropHangerDimensions>()?.TypeSizes
				.OrderBy(d => d.MepSize.Value)
				.FirstOrDefault(d => mepSize <= d.MepSize.Value);
		}

		internal static SplitRingStrapHangerDimensions GetSplitRingStrapDimensions(this CatalogRegister register, double mepSize)
		{
			return register.GetCatalog<SplitRingStrapHangerDimensions>()?.TypeSizes
				.OrderBy(d => d.MepSize.Value)
				.FirstOrDefault(d => mepSize <= d.MepSize.Value);
		}
	}
}
