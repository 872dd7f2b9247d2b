/*
 * Pipe clamp catalogs look up the type size that accommodates a pipe, given either a Revit element
 * or a raw diameter, in both untyped and generic forms.
 */
using Autodesk.Revit.DB;
using DirectShapeModel.Catalogs;

namespace DirectShapeModel.Clamps
{
	internal interface IPipeClampCatalog : IPartCatalog
	{
		bool TryGetForPipeDiameter(Element mep, out IPipeClampDimensions accommodatingTypeSize);
		bool TryGetForPipeDiameter(double diameter, out IPipeClampDimensions accommodatingTypeSize);
	}

	internal interface IPipeClampCatalog<T> : IPartCatalog<T> where T : IPipeClampDimensions
	{
		bool TryGetForPipeDiameter(Element mep, out T accommodatingTypeSize);
		bool TryGetForPipeDiameter(double diameter, out T accommodatingTypeSize);
	}
}
