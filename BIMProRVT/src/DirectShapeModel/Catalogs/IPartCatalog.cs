/*
 * A part catalog names its file and lists its size entries.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DirectShapeModel.Catalogs
{
	internal interface IPartCatalog
	{
		string CatalogFileName { get; }
		IEnumerable<ICatalogDimension> TypeSizes { get; }
	}

	internal interface IPartCatalog<T> : IPartCatalog where T : ICatalogDimension
	{
		/// <summary>
		/// Hides the base TypeSizes with new; callers going through the base interface still see
		/// the IEnumerable version.
		/// </summary>
		new ReadOnlyCollection<T> TypeSizes { get; }
	}
}
