/*
 * Builds a readable description for an element by trying sources in an order set by its element
 * type and category. It then falls back to family and type names, and finally to the form type's
 * description. Last, it strips a "(beveled)" marker from the result.
 */
using System.Collections.Generic;
using System.Linq;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Net.Extensions.Primitives;

namespace ZalraVel.Data
{
	internal static class DescriptionComputableExtensions
	{
		internal static string GetDescription(this IDescriptionComputable descriptionComputable)
		{
			var _description = string.Empty;
			var _instanceFamilyName = descriptionComputable.ElementData.GetProperty(BradeLia.Data.KeyDefs.Class.ElementType.FamilyName)
				?.DisplayValue;
			var _instanceTypeName = descriptionComputable.ElementData.GetProperty(BradeLia.Data.KeyDefs.Class.ElementType.Name)
				?.DisplayValue;
			// Fabrication parts use the long product description, falling back to the family name.
			if (descriptionComputable.RevitElementType == RevitElementType.FabricationPart)
			{
				_description = descriptionComputable.ElementData
					.GetProperty(BradeLia.Data.KeyDefs.Class.FabPart.ProductLongDescription)?.DisplayValue;
				if (string.IsNullOrWhiteSpace(_description))
					_description = _instanceFamilyName;
			}
			else if (new HashSet<string>
			{
				"OST_CableTray",
				"OST_Conduit",
				"OST_DuctCurves",
				"OST_PipeCurves"
			}.Contains(descriptionComputable.CategoryName))
			{
				// Linear categories such as pipes and ducts use only the type name.
				_description = _instanceTypeName;
			}
			else if (descriptionComputable.RevitElementType == RevitElementType.SysQueFamily)
			{
				// SysQue families read the type parameter named Product Description; a blank value
				// is handled by the shared fallbacks below.
				var _descProp = descriptionComputable.ElementData.ItemProperties.FirstOrDefault(p =>
					p.IsRevitTypeParameter && p.PropertyName == ("Product Description"));
				_description = _descProp?.DisplayValue;
			}
			else if (descriptionComputable.RevitElementType == RevitElementType.QuaretixFamily)
			{
				var _descProp = descriptionComputable.ElementData.ItemProperties.FirstOrDefault(p =>
					p.IsRevitTypeParameter && p.PropertyName == ("Product Description"));
				_description = _descProp?.DisplayValue;
				// Quaretix families try the type's product description, then an instance BOM
				// description under either spelling, then family and type.
				if (string.IsNullOrWhiteSpace(_description))
				{
					_descProp = descriptionComputable.ElementData.ItemProperties.FirstOrDefault(p =>
						p.IsRevitInstanceParameter &&
						(p.PropertyName == "Description BOM" || p.PropertyName == ("Description-BOM")));
					_description = _descProp?.DisplayValue;
				}

				if (string.IsNullOrWhiteSpace(_description))
					_description = GetDescriptionFromFamilyType(_instanceFamilyName, _instanceTypeName);
			}
			else
				_description = GetDescriptionFromFamilyType(_instanceFamilyName, _instanceTypeName);

			// Shared fallback for every branch: a blank result becomes the family and type
			// combination, and then the form type's description.
			if (string.IsNullOrWhiteSpace(_description))
				_description = GetDescriptionFromFamilyType(_instanceFamilyName, _instanceTypeName);

			if (string.IsNullOrWhiteSpace(_description))
				_description = descriptionComputable.FormType.GetDescription();

			_description = GetDescriptionCleaned(_description);

			_description = descriptionComputable.appendLengthAndSize(_description);

			return _description;
		}

		private static string appendLengthAndSize(this IDescriptionComputable descriptionComputable, string _description)
		{
			return _description;
		}

		/// <summary>
		/// Removes each lowercase "(beveled)" occurrence and trims, and leaves the text unchanged
		/// when the marker is absent.
		/// </summary>
		public static string GetDescriptionCleaned(string description)
		{
			var _description = description;
			if (description.IndexOf("(beveled)", System.StringComparison.InvariantCultureIgnoreCase) >= 0)
				_description = description.Replace("(beveled)", string.Empty).Trim();
			return _description;
		}

		/// <summary>
		/// Combines the names without repeating them. Comparisons ignore case, and a name that
		/// contains the other wins. For family "Elbow" and type "Elbow 90" the result is "Elbow
		/// 90". For type "Standard" it is the family alone. For family "Tee" and type "Reducing" it
		/// is "Tee: Reducing".
		/// </summary>
		public static string GetDescriptionFromFamilyType(string familyName, string symbolName)
		{
			if (string.IsNullOrWhiteSpace(familyName) && string.IsNullOrWhiteSpace(symbolName))
				return string.Empty;
			if (string.IsNullOrWhiteSpace(familyName))
				return symbolName;
			if (string.IsNullOrWhiteSpace(symbolName))
				return familyName;
			var _description = string.Empty;
			if (symbolName.ToLower().Contains(familyName.ToLower()))
				_description = symbolName;
			else if (familyName.ToLower().Contains(symbolName.ToLower()))
				_description = familyName;
			else if (symbolName.ToLower().Contains("standard") || symbolName.ToLower().Contains("default"))
				_description = familyName;
			else
				_description = familyName + ": " + symbolName;
			return _description;
		}
	}
}
