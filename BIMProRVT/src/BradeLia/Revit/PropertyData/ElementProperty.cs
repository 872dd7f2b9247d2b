/*
 * Binds a Revit element to a property definition as an ItemProperty and also keeps the definition
 * in its element-specific type. The extension methods create such properties either from a
 * definition or from a built-in parameter found on the element.
 */
using Autodesk.Revit.DB;

using BradeLia.PropertyData;

using BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters;

using System.Collections.Generic;

namespace BradeLia.Revit.PropertyData
{
	class ElementProperty : ItemProperty<Element>
	{
		public ElementProperty(Element sourceObject, PropertyDefinitions.IElementPropertyDefinition propertyDefinition) : base(sourceObject, propertyDefinition)
		{
			ElementPropertyDefinition = propertyDefinition;
		}
		internal PropertyDefinitions.IElementPropertyDefinition ElementPropertyDefinition { get; }
	}

	static class ElementProperty_Extensions
	{
		internal static ElementProperty GetProperty(this PropertyDefinitions.IElementPropertyDefinition propDef, Element element)
		{
			return new ElementProperty(element, propDef);
		}

		internal static ElementProperty GetProperty(this BuiltInParameter builtInParameter, Element element, ParameterSource paramSource)
		{
			var param = element.get_Parameter(builtInParameter);

			// An element without this built-in parameter gives null rather than a property.
			if (param == null)
			{
				return null;
			}

			// The key's category is "BuiltInParameter" and its name is the parameter's display
			// name. Its extra parts are the parameter source and the enum name as text.
			var bParamDef = new BuiltInParameterDefinition(new BradeLia.PropertyData.PropertyDefinitions.PropertyKey("BuiltInParameter", param.Definition.Name, new List<string> { $"{paramSource}", $"{builtInParameter}" }));
			return new ElementProperty(element, bParamDef);
		}
	}
}
