/*
 * Links shared parameter definitions to EvolveParameterAttribute metadata declared on properties
 * of PropDefs.BIMPro, found by reflection through each definition's PropertyName. The lookups
 * return an empty string when no attribute is found.
 */
using BradeLia.Revit.Attributes;
using BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Revit.PropertyData
{
	public static class PropDefsExtensions
	{
		internal static EvolveParameterAttribute GetEvolveParameterAttribute<T>(this T t) where T : SharedParameterDefinition
		{
			System.Type type = typeof(PropDefs.BIMPro);

			if (type == null) { return null; }

			// Matching is by exact public property name; a definition with no such property gets
			// null.
			var prop = type.GetProperty(t.PropertyName);

			if (prop == null) { return null; }

			var atts = System.Attribute.GetCustomAttribute(prop, typeof(EvolveParameterAttribute));
			return atts as EvolveParameterAttribute;
		}

		public static string GetCorrespondingEvolveParameterGUID<T>(this T t) where T : SharedParameterDefinition
		{
			var evolveParamAtt = t.GetEvolveParameterAttribute();
			return evolveParamAtt?.Guid ?? string.Empty;
		}

		public static string GetCorrespondingEvolveParameterName<T>(this T t) where T : SharedParameterDefinition
		{
			var evolveParamAtt = t.GetEvolveParameterAttribute();
			return evolveParamAtt?.EvolveParameterName ?? string.Empty;
		}

		/// <summary>
		/// Built once when the class is initialized. GetValue(null) reads the properties as static,
		/// and OfType drops null values and values of other types.
		/// </summary>
		public static List<SharedParameterDefinition> Evolve_SharedParamDefinitions { get; } =
			typeof(PropDefs.BIMPro)
			.GetProperties()
			.Where(x => System.Attribute.IsDefined(x, typeof(EvolveParameterAttribute)))
			.Select(x => x.GetValue(null))
			.OfType<SharedParameterDefinition>()
			.ToList();
	}
}
