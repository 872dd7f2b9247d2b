/*
 * Keeps the sizes of one catalog file as a read-only list of T. The same list is also exposed
 * through the non-generic interface as ICatalogDimension.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DirectShapeModel.Catalogs
{
	/// <summary>
	/// The sizes of one catalog file, typed as T.
	/// </summary>
	internal class PartCatalog<T> : IPartCatalog<T> where T : ICatalogDimension
	{
		public string CatalogFileName { get; }
		public ReadOnlyCollection<T> TypeSizes { get; }
		/// <summary>
		/// Cast is lazy, so each enumeration of the interface view re-casts the stored list. No
		/// second copy is kept.
		/// </summary>
		IEnumerable<ICatalogDimension> IPartCatalog.TypeSizes => TypeSizes.Cast<ICatalogDimension>();

		public PartCatalog(string catalogFileName, IEnumerable<ICatalogDimension> typeSizes)
		{
			CatalogFileName = catalogFileName;
			// Cast<T> throws InvalidCastException when an entry is not a T, so a wrong catalog
			// type fails here in the constructor. ToList copies the entries, so later changes to
			// the source do not reach TypeSizes.
			TypeSizes = typeSizes.Cast<T>().ToList().AsReadOnly();
		}
	}
}
