using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BradeLia.Maths.Units;
using DirectShapeModel.Clamps.Dimensions.PrimaryAnchors;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rules.Enums;

namespace DirectShapeModel.Catalogs
{
	/// <summary>
	/// Holds one catalog for every kind of catalog dimension (each non-abstract ICatalogDimension
	/// type). A catalog is read from "Catalogs\&lt;type name&gt;.json" beside the plug-in: a JSON
	/// array whose entries are passed one by one to the dimension's Initialize. A kind without a
	/// file gets an empty catalog.
	/// </summary>
	public class CatalogRegister
	{
		internal const string CATALOGS_FOLDER = "Catalogs";

		private static CatalogRegister _instance;

		public static CatalogRegister Instance => _instance ??= new CatalogRegister(
			Path.Combine(Path.GetDirectoryName(typeof(CatalogRegister).Assembly.Location) ?? string.Empty, CATALOGS_FOLDER));

		internal IReadOnlyDictionary<Type, IPartCatalog> CatalogsMap { get; }

		internal CatalogRegister(string catalogsFolder)
		{
			CatalogsMap = typeof(CatalogRegister).Assembly.GetTypes()
				.Where(type => type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters
					&& typeof(ICatalogDimension).IsAssignableFrom(type)
					&& type.GetConstructor(Type.EmptyTypes) != null)
				.ToDictionary(type => type, type => ReadCatalog(catalogsFolder, type));
		}

		internal IPartCatalog<T> GetCatalog<T>() where T : ICatalogDimension
		{
			return GetCatalog(typeof(T)) as IPartCatalog<T>;
		}

		/// <summary>
		/// Null when the type is not a catalog dimension.
		/// </summary>
		internal IPartCatalog GetCatalog(Type type)
		{
			return CatalogsMap.TryGetValue(type, out IPartCatalog catalog) ? catalog : null;
		}

		internal bool TryGetCatalog<T>(out IPartCatalog<T> catalog) where T : ICatalogDimension
		{
			catalog = GetCatalog<T>();
			return catalog != null;
		}

		internal bool TryGetCatalog(Type type, out IPartCatalog catalog)
		{
			catalog = GetCatalog(type);
			return catalog != null;
		}

		/// <summary>
		/// Every primary anchor size of every primary anchor catalog.
		/// </summary>
		public IEnumerable<PrimaryAnchorDimensionsBase> GetPrimaryAnchors()
		{
			return CatalogsMap
				.Where(x => typeof(PrimaryAnchorDimensionsBase).IsAssignableFrom(x.Key))
				.SelectMany(x => x.Value.TypeSizes)
				.OfType<PrimaryAnchorDimensionsBase>();
		}

		/// <summary>
		/// For a rod, the anchors that take rods of that diameter; for a wire or strap, all anchors.
		/// </summary>
		public IEnumerable<PrimaryAnchorDimensionsBase> GetPrimaryAnchors(WireRodTypes wireRodType, double rodDiameter)
		{
			if (wireRodType != WireRodTypes.ROD)
			{
				return GetPrimaryAnchors();
			}
			return GetPrimaryAnchors().Where(anchor => anchor.RodsSupported
				&& (anchor.RodDiameters?.Any(diameter => Math.Abs(diameter - rodDiameter) < 1e-6) ?? false));
		}

		/// <summary>
		/// The rod diameters the primary anchors take, each once.
		/// </summary>
		public IEnumerable<Length> GetPrimaryAnchorsDiameters()
		{
			return GetPrimaryAnchors()
				.Where(anchor => anchor.RodsSupported && anchor.RodDiameters != null)
				.SelectMany(anchor => anchor.RodDiameters)
				.Distinct()
				.Select(diameter => new Length(diameter, LengthUnits.DecimalFeet));
		}

		public static IEnumerable<string> GetPrimaryAnchorVisualNames()
		{
			return Instance.GetPrimaryAnchors().Select(anchor => anchor.VisualName).Distinct();
		}

		private static IPartCatalog ReadCatalog(string catalogsFolder, Type type)
		{
			var fileName = type.Name + ".json";
			var path = Path.Combine(catalogsFolder, fileName);
			var typeSizes = new List<ICatalogDimension>();
			if (File.Exists(path))
			{
				foreach (JToken entry in JArray.Parse(File.ReadAllText(path)))
				{
					var typeSize = (ICatalogDimension)Activator.CreateInstance(type);
					typeSize.Initialize(entry.ToString(Formatting.None));
					typeSizes.Add(typeSize);
				}
			}
			return (IPartCatalog)Activator.CreateInstance(typeof(PartCatalog<>).MakeGenericType(type), fileName, typeSizes);
		}
	}
}
