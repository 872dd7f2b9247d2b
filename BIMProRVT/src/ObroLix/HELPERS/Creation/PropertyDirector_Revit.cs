/*
 * Builds, and caches, the list of properties reported for a Revit element. GetProperties gathers
 * five kinds in a fixed order: parameters, fabrication custom data, class properties, calculated
 * values and hanger properties. Options given at construction switch each kind on or off. Three
 * dictionaries carry state across calls: finished lists by element id, parameter lists by element
 * type id, and class property lists by class name and runtime type. A lazily built 3D view backs
 * the hanger properties.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using BradeLia.Data;
using BradeLia.Extensions;
using BradeLia.Logging;
using BradeLia.Revit.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using static BradeLia.Data.KeyDefs.Groupings;
using ReferencePlane = Autodesk.Revit.DB.ReferencePlane;
using View = Autodesk.Revit.DB.View;
using BradeLia.Revit.Utilities;
using BradeLia.Revit;
using BradeLia.Revit.Data;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Fab.Authentication;

namespace ObroLix.HELPERS.Creation
{
	internal class PropertyDirector_Revit : PropertyDirector
	{
		/// <summary>
		/// Lazy, so GetHangerView runs only when a hanger is processed while the active view is not
		/// a View3D.
		/// </summary>
		private Lazy<View3D> hanger3DViewInitializer;

		internal Document Doc { get; }
		private ElementDataPool.Options elementPoolOptions { get; }
		private FabricationConfiguration fabConfig { get; }
		private List<int> customDataIds { get; }
		private bool includeCustomData { get; }
		private bool includeHangerProperties { get; }

		/// <summary>
		/// Keyed by the element id's integer value; an entry is reused on every later request for
		/// that id.
		/// </summary>
		private Dictionary<int, List<ItemProperty>> revitPropertiesByElementID { get; } = new Dictionary<int, List<ItemProperty>>();
		/// <summary>
		/// Holds, per type id, the mixed type and instance parameter list built for the first
		/// element seen with that type.
		/// </summary>
		private Dictionary<int, List<ItemProperty_Parameter>> revitParameterssByElementTypeId { get; } = new Dictionary<int, List<ItemProperty_Parameter>>();
		private Dictionary<string, List<ItemProperty_Class>> classPropertiesByType { get; } = new Dictionary<string, List<ItemProperty_Class>>();
		/// <summary>
		/// Each getter maps an element to the object whose class properties are read; a null result
		/// means the element has no such source and the entry is skipped.
		/// </summary>
		private List<(Func<Element, object> getClassSource, string callingClassName)> wantedClassDefintions = new List<(Func<Element, object> getClassSource, string callingClassName)>
		{ (element => element, KeyDefinition_Class_RevitElement.CallingClassName),
			(getClassInstance_ElementType, KeyDefinition_Class_RevitElementType.CallingClassName),
			(getClassInstance_MEPSystem, KeyDefinition_Class_MEPSystem.CallingClassName),
			(getClassInstance_MEPSystemType, KeyDefinition_Class_MEPSystemType.CallingClassName),
			(getClassInstance_FabricationPart, KeyDefinition_Class_RevitFabPart.CallingClassName)
		};

		internal PropertyDirector_Revit(Document doc, ElementDataPool.Options elementPoolOptions, FabricationConfiguration config, List<int> customDataIds)
		{
			Doc = doc;
			this.elementPoolOptions = elementPoolOptions;
			this.fabConfig = config;
			this.customDataIds = customDataIds;
			// Custom data needs the option, a configuration and at least one id; a null id list
			// yields false through the ?? fallback.
			includeCustomData = elementPoolOptions.IncludeCustomData && fabConfig != null && (customDataIds?.Any() ?? false);
			includeHangerProperties = elementPoolOptions.IncludeHangerCalculatedProperties && fabConfig != null;
			// Wrapped in Lazy so documents that never yield a hanger never create or look up the
			// hanger view.
			hanger3DViewInitializer = new Lazy<View3D>(() => doc.GetHangerView());
		}

		/// <summary>
		/// Chains int to ElementId to Element; an id that resolves to no element falls into the
		/// non-Element case below and returns null.
		/// </summary>
		internal List<ItemProperty> GetProperties(int elementIdInt)
            => GetProperties(ElementIdUtils.New(elementIdInt));

        internal List<ItemProperty> GetProperties(ElementId elementId)
            => GetProperties(Doc.GetElement(elementId));

        internal override List<ItemProperty> GetProperties(object item)
		{
			// Non-elements get null, not an empty list.
			if (!(item is Element element))
				return null;

			// A cache hit returns the very list stored earlier, so callers share and can alter one
			// instance.
			if (revitPropertiesByElementID.ContainsKey(element.Id.GetValue_Integer()))
				return revitPropertiesByElementID[element.Id.GetValue_Integer()];

			var properties = new List<ItemProperty>();
			var parameters = getParameters(element);
			if (parameters.Count > 0)
				properties.AddRange(parameters);

			var customData = getCustomData(element, fabConfig, customDataIds);
			if (customData.Count > 0)
				properties.AddRange(customData);

			var classProperties = getElementClassProperties(element);
			if (classProperties.Count > 0)
				properties.AddRange(classProperties);

			var calculatedValues = getCalculatedValues(element);
			if (calculatedValues.Count > 0)
				properties.AddRange(calculatedValues);

			var hangerProperties = getHangerProperties(element, fabConfig);
			if (hangerProperties.Count > 0)
				properties.AddRange(hangerProperties);

			// Stored even when empty, so an element with nothing enabled is not rebuilt on later
			// calls.
			revitPropertiesByElementID[element.Id.GetValue_Integer()] = properties;

			return properties;
		}

		#region Parameter Properties
		private List<ItemProperty_Parameter> getParameters(Element element)
		{
			var result = new List<ItemProperty_Parameter>();

			if (!elementPoolOptions.IncludeParameters)
				return result;

			var doc = element.Document;

			//We cannot make the assumption that every element has an ElementType.
			var elementTypeId = element.GetTypeId();
			// An element without a type yields no parameters at all, including its instance
			// parameters.
			if (elementTypeId == ElementId.InvalidElementId)
				return result;

			var elementType = doc.GetElement(elementTypeId) as ElementType;
			var elementTypeIdInt = elementType?.Id?.GetValue_Integer();

			// If the id does not resolve to an ElementType, the raw type id still serves as the
			// cache key.
			int elementTypeIdValue = elementTypeIdInt ?? elementTypeId.GetValue_Integer();
			if (revitParameterssByElementTypeId.ContainsKey(elementTypeIdValue))
			{
				// On a hit the cached list holds the first element's instance parameters too; e.g.
				// a second pipe of type 7 reuses type 7's list but gets its own instance values
				// from the clones below.
				var baseList = revitParameterssByElementTypeId[elementTypeIdValue].OfType<ItemProperty_Parameter>();

				//Instance parameters need updated element info, so clone the parameters so as not to mess up the old version
				var instanceProperties = baseList.Where(x => x.IsInstance)
												 .Select(prop => ItemProperty_Parameter.Create(element, prop, prop.Key));
				// Type parameters are shared by every element of the type, so the cached objects
				// are reused as they are.
				var typeProperties = baseList.Where(x => !x.IsInstance);

				// Instance entries come first here, while a freshly built list puts type entries
				// first.
				result = instanceProperties.Concat(typeProperties).ToList();
			}
			else
			{
				var typeParameters = getTypeParameters(elementType);
				var instanceParameters = getInstanceParameters(element, elementTypeIdValue);

				result = typeParameters.Concat(instanceParameters).ToList();
				// The list cached is the same one returned for this first element.
				revitParameterssByElementTypeId[elementTypeIdValue] = result;
			}

			return result;
		}

		private IEnumerable<ItemProperty_Parameter> getTypeParameters(ElementType elementType)
		{
			if (elementType is null)
				return new List<ItemProperty_Parameter>();

			return elementType.Parameters.OfType<Parameter>()
										 .Select(x => ItemProperty_Parameter.Create(elementType, x, false));
		}

		private IEnumerable<ItemProperty_Parameter> getInstanceParameters(Element element, int elementTypeId)
		{
			return element.Parameters.OfType<Parameter>()
									 .Select(x => ItemProperty_Parameter.Create(element, x, isInstanceParameter: true));
		}
		#endregion

		#region Custom Data Properties
		/// <summary>
		/// This method accounts for an exception seen in a product environment, 40.1->44.1 upgrade [12 July 2017]
		/// It would appear that the CustomDataExists method failed at some point, though the issue was temporary
		/// As a result, a failure will simply return the cleaner null result. Exception has been logged for future pipeline error enforcement.
		/// </summary>
		/// <param name="config">Fab Part Config objec.</param>
		/// <param name="customDataIds">The ids for all of the active Standard Fab Data Items</param>
		private List<ItemProperty_FabCustomData> getCustomData(Element element, FabricationConfiguration config, List<int> customDataIds)
        {
            // Nothing is added unless custom data is enabled and the element is a FabricationPart.
            var result = new List<ItemProperty_FabCustomData>();
            if (!includeCustomData || !(element is FabricationPart fabPart))
                return result;
            foreach (int customDataId in customDataIds)
            {
                string customDataName = null;
                try
                {
                    // An id without custom data still produces an item, with an empty name.
                    customDataName = config.CustomDataExists(customDataId) ? config.GetPartCustomDataName(customDataId)
                                                                           : String.Empty;
                }
                catch (Exception e)
                {
                    //This method can throw exceptions.
                    //Logging the exception is the quickest way to find it, currently.
                    Log.Instance.Error(e);
                    // A throwing id is logged and skipped; the remaining ids are still processed.
                    continue;
                }
                var itemProperty = ItemProperty_FabCustomData.Create(fabPart, config, customDataId, customDataName);
                // Create can return null; such items are dropped.
                if (itemProperty != null)
                    result.Add(itemProperty);
            }

            return result;
        }
		#endregion Custom Data Properties

		#region Class Properties
		private static ElementType getClassInstance_ElementType(Element element)
			=> element.Document.GetElement(element.GetTypeId()) as ElementType;

		private static MEPSystem getClassInstance_MEPSystem(Element element)
			=> (element as MEPCurve)?.MEPSystem;

		/// <summary>
		/// Resolves only for an MEPCurve that has a system; otherwise null, so the entry is
		/// skipped.
		/// </summary>
		private static MEPSystemType getClassInstance_MEPSystemType(Element element)
			=> getClassInstance_MEPSystem(element) is MEPSystem mepSystem 
				? element.Document.GetElement(mepSystem.GetTypeId()) as MEPSystemType
				: null;

		private static FabricationPart getClassInstance_FabricationPart(Element element)
			=> element as FabricationPart;

		/// <summary>
		/// Class properties are cached per calling class name and source object type; later elements
		/// rebuild entries from the cached property info against their own source object.
		/// </summary>
		private List<ItemProperty_Class> getElementClassProperties(Element element)
		{
			var result = new List<ItemProperty_Class>();

			// An exception stops the loop, but properties already added to result are still
			// returned after the catch.
			try
			{
				if (!elementPoolOptions.IncludeClassProperties)
					return result;

				foreach (var classDef in wantedClassDefintions)
				{
					var typeName = classDef.callingClassName;
					var classInstance = classDef.getClassSource(element);

					if (classInstance != null)
					{
						// Keying by runtime type keeps sources of the same calling class but
						// different types apart, e.g.
						// "<callingClassName>|Autodesk.Revit.DB.FabricationPart".
						var cacheKey = typeName + "|" + classInstance.GetType().FullName;
						if (classPropertiesByType.ContainsKey(cacheKey))
						{
							var itemProperties = classPropertiesByType[cacheKey];
							// Rebuilds each cached entry from its PropertyInfo and source against
							// this element's own instance.
							var classProperties = itemProperties.Select(p => ItemProperty_Class.Create(classInstance, typeName, p.PropertyInfo, p.PropertySource));
							result.AddRange(classProperties);
						}
						else
						{
							var classProperties = getClassProperties(classInstance, typeName, PropertySource.ClassProperty);
							// Only non-empty results are cached, so a source type with none is
							// queried again for each element.
							if (classProperties != null && classProperties.Any())
							{
								result.AddRange(classProperties);
								classPropertiesByType[cacheKey] = classProperties.ToList();
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				//Swallow any exception with the class properties.
				//These values will be null, but the rest of the content will transmit
			}

			return result;
		}
		#endregion Class Properties

		#region Calculated Value Properties
		private List<ItemProperty_CalculatedValue> getCalculatedValues(Element element)
		{
			var result = new List<ItemProperty_CalculatedValue>();

			if (!elementPoolOptions.IncludeCalculatedValueProperties)
				return result;

			var doc = element.Document;

#pragma warning disable CS0612
			// The source name comes from getElementName below.
			result.Add(new ItemProperty_CalculatedValue(KeyDefs.CalculatedValue.ItemSourceName.PropertyName, getElementName(element)));
#pragma warning restore CS0612

			// Guid.Empty marks a local model or a missing cloud path; the two entries then carry
			// null.
			var modelGuid = Guid.Empty;
			var projectGuid = Guid.Empty;
			if (doc.IsModelInCloud)
			{
				var modelPath = doc.GetCloudModelPath();
				if (modelPath != null)
				{
					modelGuid = modelPath.GetModelGUID();
					projectGuid = modelPath.GetProjectGUID();
				}

			}
			result.Add(new ItemProperty_CalculatedValue(KeyDefs.CalculatedValue.CloudModelGuid.PropertyName, modelGuid.Equals(Guid.Empty) ? null : modelGuid.ToString()));
			result.Add(new ItemProperty_CalculatedValue(KeyDefs.CalculatedValue.CloudProjectGuid.PropertyName, projectGuid.Equals(Guid.Empty) ? null : projectGuid.ToString()));
			result.Add(new ItemProperty_CalculatedValue(KeyDefs.CalculatedValue.FileName.PropertyName, System.IO.Path.GetFileName(doc.PathName)));
			result.Add(new ItemProperty_CalculatedValue(KeyDefs.CalculatedValue.PathName.PropertyName, doc.PathName));
			result.Add(new ItemProperty_CalculatedValue(KeyDefs.CalculatedValue.UserName.PropertyName, doc.Application.Username));
			result.Add(new ItemProperty_CalculatedValue(KeyDefs.CalculatedValue.VersionNumber.PropertyName, LoginData.Instance(LoginApplication.Revit)?.VersionNumber));

			// The configuration is fetched from the element's document here, so these values do
			// not depend on the constructor's config or its flags.
			var config = FabricationConfiguration.GetFabricationConfiguration(doc);
			if (element is FabricationPart fabPart && config is object)
			{
				result.Add(new ItemProperty_CalculatedValue(KeyDefs.CalculatedValue.MaterialName.PropertyName, config.GetMaterialName(fabPart.Material)));
				result.Add(new ItemProperty_CalculatedValue(KeyDefs.CalculatedValue.Specification.PropertyName, config.GetSpecificationName(fabPart.Specification)));
				result.Add(new ItemProperty_CalculatedValue(KeyDefs.CalculatedValue.SpecificationAbbreviation.PropertyName, config.GetSpecificationAbbreviation(fabPart.Specification)));
				// A negative product list entry is reported as an empty string instead of being
				// looked up.
				result.Add(new ItemProperty_CalculatedValue(KeyDefs.CalculatedValue.ProductListEntryName.PropertyName, fabPart == null || fabPart.ProductListEntry < 0
																																		   ? String.Empty
																																		   : fabPart.GetProductListEntryName(fabPart.ProductListEntry)));
			}

			// Takes the first connector, in id order, whose owner is an MEPCurve, and reads
			// connected values from that curve.
			var connectedMepCurve = element.GetConnectorsSortedById(true)
										   .FirstOrDefault(p => p.Owner is MEPCurve)
										   ?.Owner as MEPCurve;

			if (connectedMepCurve != null)
			{

				var connectedElementType = doc.GetElement(connectedMepCurve.GetTypeId()) as ElementType;

				// System type name and abbreviation are added only when the curve has a system;
				// family and type names are added for any connected curve.
				if (connectedMepCurve?.MEPSystem != null)
				{
					var connectedMepSystemType = connectedMepCurve == null
													? null
													: doc.GetElement(connectedMepCurve.MEPSystem.GetTypeId()) as MEPSystemType;
#pragma warning disable CS0612
					result.Add(new ItemProperty_CalculatedValue(KeyDefs.CalculatedValue.ConnectedMepSystemTypeName.PropertyName, connectedMepSystemType?.Name));
					result.Add(new ItemProperty_CalculatedValue(KeyDefs.CalculatedValue.ConnectedMepSystemTypeAbbreviation.PropertyName, connectedMepSystemType?.Abbreviation));
#pragma warning restore CS0612
				}
				result.Add(new ItemProperty_CalculatedValue(KeyDefs.CalculatedValue.ConnectedFamilyName.PropertyName, connectedElementType?.FamilyName));
				result.Add(new ItemProperty_CalculatedValue(KeyDefs.CalculatedValue.ConnectedTypeName.PropertyName, connectedElementType?.Name));
			}

			return result;
		}

		/// <summary>
		/// Checked in this order, so an MEPCurve reports its own name and a FamilyInstance its
		/// symbol's family name; any other kind gives an empty string.
		/// </summary>
		private string getElementName(Element element)
        {
			if (element is MEPCurve curve)
				return curve.Name;
			if (element is FamilyInstance familyInst)
				return familyInst.Symbol.FamilyName;
			if (element is FabricationPart fabPart)
				return fabPart.GetFabPartFamilyName();
			return String.Empty;
		}
		#endregion Calculated Value Properties

		#region Hanger Properties
		private View3D hanger3DView
		{
			get
			{
				return hanger3DViewInitializer.Value;
			}
		}
		private List<ItemProperty_HangerProperty> getHangerProperties(Element element, FabricationConfiguration config)
		{
			var result = new List<ItemProperty_HangerProperty>();

			// Only fabrication parts that are hangers, with the option and a configuration
			// present, get hanger properties.
			if (!includeHangerProperties || !(element is FabricationPart fabPart) || !fabPart.IsAHanger())
				return result;

			var doc = element?.Document;
			// An active 3D view takes precedence; only otherwise is the lazy hanger view built.
			var view3D = doc?.ActiveView as View3D ?? hanger3DView;
			// One property per entry in HangerPropertyDefinitions, each built with the same
			// configuration and view.
			foreach (var kvp in HangerPropertyDefinitions)
				result.Add(new ItemProperty_HangerProperty(element, config, kvp, view3D));

			return result;
		}
		#endregion Hanger Properties
	}
}
