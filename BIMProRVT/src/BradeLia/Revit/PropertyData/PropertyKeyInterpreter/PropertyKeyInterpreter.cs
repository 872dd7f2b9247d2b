/*
 * Resolves a stored PropertyKey back into a live property definition by matching the key's Type
 * string against a registry of definition types. The registry is built once by reflection: every
 * public static property of PropertyKeyTypes whose value is a PropertyDefinitionTypeGroup adds its
 * definition types to one flattened set. A definition type pairs a Type string with a builder. For
 * the Revit class and parameter kinds the builder constructs a new definition from the key. For
 * predefined function definitions it hands back the same existing instance, whatever key is
 * passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;


namespace BradeLia.Revit.PropertyData.PropertyKeyInterpreter
{
    using IElementFunctionDefinition = BradeLia.Revit.PropertyData.PropertyDefinitions.IElementFunctionDefinition;
    public static class PropertyKeyInterpreter
    {
        public static BradeLia.Revit.PropertyData.PropertyDefinitions.IElementPropertyDefinition GetElementPropertyDefinition(this BradeLia.PropertyData.PropertyDefinitions.PropertyKey propertyKey)
        {
            // A null key and a Type string with no registered match both give null rather than
            // throwing.
            if (propertyKey == null)
                return null;

            var definitionType = AvailablePropertyDefintionTypes.FirstOrDefault(x => x.Type == propertyKey.Type);
            return definitionType?.DefinitionBuilder(propertyKey);

        }
        /// <summary>
        /// Adding a new public static PropertyDefinitionTypeGroup property to PropertyKeyTypes is
        /// enough to register it here. Properties of other types are filtered out by OfType.
        /// </summary>
        public static HashSet<PropertyDefinitionType> AvailablePropertyDefintionTypes { get; } = typeof(PropertyKeyTypes).GetProperties(BindingFlags.Static | BindingFlags.Public).Select(x => x.GetValue(null)).OfType<PropertyDefinitionTypeGroup>().SelectMany(x => x.PropertyDefinitionTypes).ToHashSet();
    }
}

namespace BradeLia.Revit.PropertyData.PropertyKeyInterpreter
{
    using IElementFunctionDefinition = BradeLia.Revit.PropertyData.PropertyDefinitions.IElementFunctionDefinition;
    public class PropertyDefinitionTypeGroup
    {
        public HashSet<PropertyDefinitionType> PropertyDefinitionTypes { get; }
        public PropertyDefinitionTypeGroup(HashSet<PropertyDefinitionType> propertyDefinitionTypes)
        {
            this.PropertyDefinitionTypes = propertyDefinitionTypes;
        }
        /// <summary>
        /// Each function definition becomes a PropertyDefinitionType keyed by its own
        /// PropertyKey.Type.
        /// </summary>
        public PropertyDefinitionTypeGroup(HashSet<IElementFunctionDefinition> elementFunctionDefinitions)
        {
            this.PropertyDefinitionTypes = elementFunctionDefinitions.Select(x => new PropertyDefinitionType(x)).ToHashSet();
        }
        /// <summary>
        /// Lets a HashSet of function definitions be assigned wherever a group is expected.
        /// </summary>
        public static implicit operator PropertyDefinitionTypeGroup(HashSet<IElementFunctionDefinition> elementFunctionDefinitions)
        {
            return new PropertyDefinitionTypeGroup(elementFunctionDefinitions);
        }
    }
    public static class PropertyKeyTypes
    {
        /// <summary>
        /// Type strings here must equal the Type stored in a PropertyKey exactly, since lookup
        /// compares them with ordinal string equality. For example, a key of Type "SharedParameter"
        /// is rebuilt as a SharedParameterDefinition from that key.
        /// </summary>
        public static PropertyDefinitionTypeGroup RevitDefinitionGroup { get; } = new PropertyDefinitionTypeGroup(new HashSet<PropertyDefinitionType>() 
            {
                new PropertyDefinitionType("ClassDef_Element", x => new BradeLia.Revit.PropertyData.PropertyDefinitions.Class.ClassDef_Element(x)),
                new PropertyDefinitionType("ClassDef_ElementType", x => new BradeLia.Revit.PropertyData.PropertyDefinitions.Class.ClassDef_ElementType(x)),
                new PropertyDefinitionType("ClassDef_FabricationPart", x => new BradeLia.Revit.PropertyData.PropertyDefinitions.Class.ClassDef_FabricationPart(x)),
                new PropertyDefinitionType("ClassDef_MEPSystem", x => new BradeLia.Revit.PropertyData.PropertyDefinitions.Class.ClassDef_MEPSystem(x)),
                new PropertyDefinitionType("ClassDef_MEPSystemType", x => new BradeLia.Revit.PropertyData.PropertyDefinitions.Class.ClassDef_MEPSystemType(x)),
                new PropertyDefinitionType("FabPart_CustomData", x => new BradeLia.Revit.PropertyData.PropertyDefinitions.FabPartCustomData_PropDefiniton(x)),
                new PropertyDefinitionType("BuiltInParameter", x => new BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters.BuiltInParameterDefinition(x)),
                new PropertyDefinitionType("FamilyParameter", x => new BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters.FamilyParameterDefinition(x)),
                new PropertyDefinitionType("SharedParameter", x => new BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters.SharedParameterDefinition(x))
            });
        /// <summary>
        /// The Cast requires every item of the grouping to implement IElementFunctionDefinition.
        /// Otherwise building the group throws when PropertyKeyTypes is first used.
        /// </summary>
        public static PropertyDefinitionTypeGroup FabHanger_Properties { get; } = new PropertyDefinitionTypeGroup(PropDefs.Groupings.FabHangerFunction_PropDefintions.Cast<IElementFunctionDefinition>().ToHashSet());
        public static PropertyDefinitionTypeGroup BradeLiaFab_Properties { get; } = new PropertyDefinitionTypeGroup(PropDefs.Groupings.BradeLiaFab_PropDefintions.Cast<IElementFunctionDefinition>().ToHashSet());
        public static PropertyDefinitionTypeGroup FabProObject_Properties { get; } = new PropertyDefinitionTypeGroup(PropDefs.Groupings.FabProObject_PropDefintions.Cast<IElementFunctionDefinition>().ToHashSet());
    }
    public class PropertyDefinitionType
    {
        public PropertyDefinitionType(string type, Func<BradeLia.PropertyData.PropertyDefinitions.PropertyKey, BradeLia.Revit.PropertyData.PropertyDefinitions.IElementPropertyDefinition> definitionBuilder)
        {
            Type = type;
            DefinitionBuilder = definitionBuilder;
        }
        /// <summary>
        /// The builder ignores its argument and always returns this one functionDefinition, so
        /// every lookup of that Type shares the same object.
        /// </summary>
        public PropertyDefinitionType(IElementFunctionDefinition functionDefinition) : this(functionDefinition.PropertyKey.Type, x => functionDefinition) { }
        public string Type { get; }
        public Func<BradeLia.PropertyData.PropertyDefinitions.PropertyKey, BradeLia.Revit.PropertyData.PropertyDefinitions.IElementPropertyDefinition> DefinitionBuilder { get; }
        /// <summary>
        /// Allows a (type, builder) tuple to stand in for a PropertyDefinitionType.
        /// </summary>
        public static implicit operator PropertyDefinitionType((string type, Func<BradeLia.PropertyData.PropertyDefinitions.PropertyKey, BradeLia.Revit.PropertyData.PropertyDefinitions.IElementPropertyDefinition> elementPropertyDefinition) defType)
        {
            return new PropertyDefinitionType(defType.type, defType.elementPropertyDefinition);
        }
    }
}
