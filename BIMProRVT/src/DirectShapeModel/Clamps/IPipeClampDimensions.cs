/*
 * Catalog size entry for a pipe clamp, adding a settable figure number and read-only Length
 * dimensions.
 */
using DirectShapeModel.Catalogs;
using BradeLia.Maths.Units;

namespace DirectShapeModel.Clamps
{
	public interface IPipeClampDimensions : ICatalogDimension
	{
		string FigureNumber { get; set; }
		Length MaxDiameter { get; }
		Length ConnectionSize { get; }
		Length MaterialThickness { get; }
	}
}
