// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>Keeps the value set on it, of its own storage type.</summary>
    public class Parameter : APIObject
    {
        private object _value;

        internal Parameter(Definition definition, StorageType storageType)
        {
            Definition = definition;
            StorageType = storageType;
        }

        public Definition Definition { get; }

        public StorageType StorageType { get; }

        public Element Element { get; internal set; }

        public bool UserModifiable { get; internal set; } = true;

        public bool HasValue => _value != null;

        /// <summary>The built-in parameter's id; shared parameters have none here.</summary>
        public ElementId Id => Definition is InternalDefinition d ? d.Id : ElementId.InvalidElementId;

        public Guid GUID => (Definition as ExternalDefinition)?.GUID ?? Guid.Empty;

        public bool IsShared => Definition is ExternalDefinition;

        public bool Set(double value) => Keep(StorageType.Double, value);

        public bool Set(int value) => Keep(StorageType.Integer, value);

        public bool Set(string value) => Keep(StorageType.String, value);

        public bool Set(ElementId value) => Keep(StorageType.ElementId, value);

        /// <summary>Reads the text as a value of the parameter's storage type.</summary>
        public bool SetValueString(string value)
        {
            // Parses only a plain invariant-culture number, with no unit conversion and no unit
            // symbols, unlike Revit, which reads the text in the document's display units; for
            // example "12" sets 12.0 on a Double parameter even when the display unit is inches.
            switch (StorageType)
            {
                case StorageType.Double:
                    return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) && Set(d);
                case StorageType.Integer:
                    return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) && Set(i);
                case StorageType.String:
                    return Set(value);
                default:
                    return false;
            }
        }

        public bool ClearValue()
        {
            if (IsReadOnly)
                return false;
            _value = null;
            Element?.Document?.Changed(Element);
            return true;
        }

        public double AsDouble() => _value is double d ? d : 0.0;

        public int AsInteger() => _value is int i ? i : 0;

        public string AsString() => _value as string;

        public ElementId AsElementId() => _value as ElementId ?? ElementId.InvalidElementId;

        /// <summary>
        /// Gives the bare number in invariant culture, with no unit conversion and no unit symbol,
        /// unlike Revit, which formats the value in the document's display units; an ElementId
        /// value gives its ToString text.
        /// </summary>
        public string AsValueString() => _value is double d ? d.ToString(CultureInfo.InvariantCulture) : _value?.ToString();

        internal Parameter Copy() => (Parameter)MemberwiseClone();

        private bool Keep(StorageType storageType, object value)
        {
            if (IsReadOnly || StorageType != storageType)
                return false;
            _value = value;
            Element?.Document?.Changed(Element);
            return true;
        }
    }

    public class FamilyParameter : APIObject
    {
        public Definition Definition { get; internal set; }

        public bool IsInstance { get; internal set; }
    }

    public class FamilyParameterSet : APIObject, IEnumerable<FamilyParameter>
    {
        private readonly List<FamilyParameter> _parameters = new List<FamilyParameter>();

        public IEnumerator<FamilyParameter> GetEnumerator() => _parameters.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>The family parameters of a family document.</summary>
    public class FamilyManager : APIObject
    {
        public FamilyParameterSet Parameters { get; } = new FamilyParameterSet();

        /// <summary>
        /// Always gives null in this stub, so no element parameter is ever associated with a family
        /// parameter; Revit gives the associated family parameter when there is one.
        /// </summary>
        public FamilyParameter GetAssociatedFamilyParameter(Parameter elementParameter) => null;
    }

    public abstract class Definition : APIObject
    {
        public string Name { get; internal set; } = string.Empty;

        public BuiltInParameterGroup ParameterGroup { get; internal set; } = BuiltInParameterGroup.INVALID;

        internal ForgeTypeId DataType { get; set; } = new ForgeTypeId();

        public ForgeTypeId GetDataType() => DataType;

        /// <summary>The storage type a parameter of this definition keeps its value in.</summary>
        internal StorageType StorageType =>
            DataType == SpecTypeId.String.Text ? StorageType.String
            : DataType.Empty() ? StorageType.None
            : StorageType.Double;
    }

    public class InternalDefinition : Definition
    {
        public BuiltInParameter BuiltInParameter { get; internal set; } = BuiltInParameter.INVALID;

        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;

        public bool Visible { get; internal set; } = true;
    }

    public class ExternalDefinition : Definition
    {
        public Guid GUID { get; internal set; }
    }

    public class ExternalDefinitionCreationOptions
    {
        public ExternalDefinitionCreationOptions(string name, ForgeTypeId dataType)
        {
            Name = name;
            Type = dataType;
        }

        public string Name { get; set; }

        public ForgeTypeId Type { get; set; }

        public Guid GUID { get; set; } = Guid.NewGuid();

        public string Description { get; set; } = string.Empty;

        public bool UserModifiable { get; set; } = true;

        public bool Visible { get; set; } = true;
    }

    /// <summary>A shared parameter file: its groups of definitions.</summary>
    public class DefinitionFile : APIObject
    {
        internal DefinitionFile()
        {
        }

        public DefinitionGroups Groups { get; } = new DefinitionGroups();
    }

    public class DefinitionGroups : APIObject, IEnumerable<DefinitionGroup>
    {
        private readonly List<DefinitionGroup> _groups = new List<DefinitionGroup>();

        public DefinitionGroup this[string name] => _groups.FirstOrDefault(g => g.Name == name);

        public DefinitionGroup Create(string name)
        {
            var group = new DefinitionGroup { Name = name };
            _groups.Add(group);
            return group;
        }

        public IEnumerator<DefinitionGroup> GetEnumerator() => _groups.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DefinitionGroup : APIObject
    {
        public string Name { get; internal set; } = string.Empty;

        public Definitions Definitions { get; } = new Definitions();
    }

    public class Definitions : APIObject, IEnumerable<Definition>
    {
        private readonly List<Definition> _definitions = new List<Definition>();

        public Definition this[string name] => _definitions.FirstOrDefault(d => d.Name == name);

        public Definition Create(ExternalDefinitionCreationOptions options)
        {
            // Only the name, data type and GUID of the options are kept: Description,
            // UserModifiable and Visible are ignored here, while Revit's ExternalDefinition
            // carries them.
            var definition = new ExternalDefinition
            {
                Name = options.Name,
                DataType = options.Type,
                GUID = options.GUID,
            };
            _definitions.Add(definition);
            return definition;
        }

        public IEnumerator<Definition> GetEnumerator() => _definitions.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class Binding : APIObject
    {
    }

    public abstract class ElementBinding : Binding
    {
        private protected ElementBinding(CategorySet categories)
        {
            Categories = categories;
        }

        public CategorySet Categories { get; }
    }

    public class InstanceBinding : ElementBinding
    {
        public InstanceBinding(CategorySet categories) : base(categories) { }
    }

    public class TypeBinding : ElementBinding
    {
        public TypeBinding(CategorySet categories) : base(categories) { }
    }

    /// <summary>The parameter bindings of a document: which definitions its elements of which categories carry.</summary>
    public class BindingMap : APIObject
    {
        private readonly List<KeyValuePair<Definition, Binding>> _bindings = new List<KeyValuePair<Definition, Binding>>();

        public bool Contains(Definition definition) => _bindings.Any(b => b.Key == definition);

        public Binding this[Definition key] => _bindings.FirstOrDefault(b => b.Key == key).Value;

        public bool Insert(Definition definition, Binding binding) => Insert(definition, binding, definition.ParameterGroup);

        public bool Insert(Definition definition, Binding binding, BuiltInParameterGroup group)
        {
            if (Contains(definition))
                return false;
            definition.ParameterGroup = group;
            _bindings.Add(new KeyValuePair<Definition, Binding>(definition, binding));
            return true;
        }

        public bool ReInsert(Definition definition, Binding binding) => ReInsert(definition, binding, definition.ParameterGroup);

        public bool ReInsert(Definition definition, Binding binding, BuiltInParameterGroup group)
        {
            Remove(definition);
            return Insert(definition, binding, group);
        }

        public bool Remove(Definition definition) => _bindings.RemoveAll(b => b.Key == definition) > 0;

        public DefinitionBindingMapIterator ForwardIterator() => new DefinitionBindingMapIterator(_bindings.ToList());

        /// <summary>The parameter a binding gives the element's category, added to the element when first asked for.</summary>
        internal Parameter BindParameter(Element element, Func<Parameter, bool> match)
        {
            foreach (var binding in _bindings)
            {
                if (!(binding.Value is ElementBinding elementBinding) || element.Category == null
                    || !elementBinding.Categories.Contains(element.Category))
                    continue;
                // The storage type comes from Definition.StorageType: every non-empty spec other
                // than text gets Double storage. For example, Number and Length both store doubles
                // here, and no bound parameter gets Integer or ElementId storage, whereas Revit
                // picks the storage type per spec.
                var parameter = new Parameter(binding.Key, binding.Key.StorageType);
                if (match(parameter))
                    return element.AddParameter(parameter);
            }
            return null;
        }
    }

    public class DefinitionBindingMapIterator : APIObject
    {
        private readonly List<KeyValuePair<Definition, Binding>> _bindings;
        private int _index = -1;

        internal DefinitionBindingMapIterator(List<KeyValuePair<Definition, Binding>> bindings)
        {
            _bindings = bindings;
        }

        public Definition Key => _bindings[_index].Key;

        public Binding Current => _bindings[_index].Value;

        public bool MoveNext() => ++_index < _bindings.Count;

        public void Reset() => _index = -1;
    }

    /// <summary>Compares by its type id.</summary>
    public class ForgeTypeId : IEquatable<ForgeTypeId>
    {
        public ForgeTypeId() : this(string.Empty) { }

        public ForgeTypeId(string typeId)
        {
            TypeId = typeId;
        }

        /// <summary>For a unit: how many of the stand-in's internal units (feet, kilograms, seconds) one of it is.</summary>
        internal ForgeTypeId(string typeId, double toInternal) : this(typeId)
        {
            ToInternal = toInternal;
        }

        public string TypeId { get; }

        internal double ToInternal { get; } = 1.0;

        public bool Empty() => TypeId.Length == 0;

        public bool Equals(ForgeTypeId other) => other is not null && other.TypeId == TypeId;

        public override bool Equals(object obj) => Equals(obj as ForgeTypeId);

        public override int GetHashCode() => TypeId.GetHashCode();

        public override string ToString() => TypeId;

        public static bool operator ==(ForgeTypeId a, ForgeTypeId b) => a is null ? b is null : a.Equals(b);

        public static bool operator !=(ForgeTypeId a, ForgeTypeId b) => !(a == b);
    }

    public static class SpecTypeId
    {
        public static ForgeTypeId Angle { get; } = new ForgeTypeId("spec:angle");
        public static ForgeTypeId Area { get; } = new ForgeTypeId("spec:area");
        public static ForgeTypeId DuctSize { get; } = new ForgeTypeId("spec:ductSize");
        public static ForgeTypeId Flow { get; } = new ForgeTypeId("spec:flow");
        public static ForgeTypeId HvacDensity { get; } = new ForgeTypeId("spec:hvacDensity");
        public static ForgeTypeId Length { get; } = new ForgeTypeId("spec:length");
        public static ForgeTypeId LuminousFlux { get; } = new ForgeTypeId("spec:luminousFlux");
        public static ForgeTypeId Mass { get; } = new ForgeTypeId("spec:mass");
        public static ForgeTypeId MassPerUnitArea { get; } = new ForgeTypeId("spec:massPerUnitArea");
        public static ForgeTypeId MassPerUnitLength { get; } = new ForgeTypeId("spec:massPerUnitLength");
        public static ForgeTypeId Number { get; } = new ForgeTypeId("spec:number");
        public static ForgeTypeId PipeSize { get; } = new ForgeTypeId("spec:pipeSize");
        public static ForgeTypeId PipingDensity { get; } = new ForgeTypeId("spec:pipingDensity");
        public static ForgeTypeId PipingPressure { get; } = new ForgeTypeId("spec:pipingPressure");
        public static ForgeTypeId PipingVelocity { get; } = new ForgeTypeId("spec:pipingVelocity");
        public static ForgeTypeId PipingVolume { get; } = new ForgeTypeId("spec:pipingVolume");
        public static ForgeTypeId Weight { get; } = new ForgeTypeId("spec:weight");

        public static class String
        {
            public static ForgeTypeId Text { get; } = new ForgeTypeId("spec:string.text");
        }
    }

    /// <summary>Units, each with its size in the stand-in's internal units (feet, kilograms, seconds).</summary>
    public static class UnitTypeId
    {
        private const double Inch = 1.0 / 12.0;
        private const double Pound = 0.45359237;
        private const double UsGallon = 231.0 * Inch * Inch * Inch;
        private const double PoundForce = Pound * 9.80665 / 0.3048;

        public static ForgeTypeId Feet { get; } = new ForgeTypeId("unit:feet", 1.0);
        public static ForgeTypeId FeetFractionalInches { get; } = new ForgeTypeId("unit:feetFractionalInches", 1.0);
        public static ForgeTypeId FeetPerSecond { get; } = new ForgeTypeId("unit:feetPerSecond", 1.0);
        public static ForgeTypeId FractionalInches { get; } = new ForgeTypeId("unit:fractionalInches", Inch);
        // Kept in its own size: the stand-in has no internal unit of thermal resistance.
        public static ForgeTypeId HourSquareFootDegreesFahrenheitPerBritishThermalUnit { get; } = new ForgeTypeId("unit:hourSquareFootDegreesFahrenheitPerBritishThermalUnit", 1.0);
        public static ForgeTypeId Inches { get; } = new ForgeTypeId("unit:inches", Inch);
        public static ForgeTypeId Kilograms { get; } = new ForgeTypeId("unit:kilograms", 1.0);
        public static ForgeTypeId KilogramsPerSquareMeter { get; } = new ForgeTypeId("unit:kilogramsPerSquareMeter", 0.3048 * 0.3048);
        public static ForgeTypeId Millimeters { get; } = new ForgeTypeId("unit:millimeters", 1.0 / 304.8);
        public static ForgeTypeId PoundsForce { get; } = new ForgeTypeId("unit:poundsForce", PoundForce);
        public static ForgeTypeId PoundsForcePerSquareInch { get; } = new ForgeTypeId("unit:poundsForcePerSquareInch", PoundForce / (Inch * Inch));
        public static ForgeTypeId PoundsMass { get; } = new ForgeTypeId("unit:poundsMass", Pound);
        public static ForgeTypeId PoundsMassPerCubicFoot { get; } = new ForgeTypeId("unit:poundsMassPerCubicFoot", Pound);
        public static ForgeTypeId PoundsMassPerSquareFoot { get; } = new ForgeTypeId("unit:poundsMassPerSquareFoot", Pound);
        public static ForgeTypeId SquareFeet { get; } = new ForgeTypeId("unit:squareFeet", 1.0);
        public static ForgeTypeId UsGallons { get; } = new ForgeTypeId("unit:usGallons", UsGallon);
        public static ForgeTypeId UsGallonsPerMinute { get; } = new ForgeTypeId("unit:usGallonsPerMinute", UsGallon / 60.0);
    }
}
