/*
 * Builds keys for reflected class properties by joining the calling class name and the property
 * name with " | ". Its subclasses fix the class name to a Revit type, so a property name alone,
 * even through an implicit string conversion, yields the full key.
 */
using System.Collections.Generic;
using System.Reflection;

namespace BradeLia.Data
{
    internal class KeyDefinition_Class : KeyDefinition
    {
        /// <summary>
        /// Holds only the non-empty parts, in class-then-property order.
        /// </summary>
        List<string> JoinList { get; } = new List<string>();

        internal override string GetKey()
        {
            // Examples: both parts give "Autodesk.Revit.DB.Element | Name", only a property name
            // gives "Name", and neither part gives an empty string.
            if (JoinList.Count <= 0) return string.Empty;
            return string.Join(" | ", JoinList);
        }

        internal string CallingClassName { get; }
        internal string PropertyName { get; }

        /// <summary>
        /// A null PropertyInfo passes a null name, which is left out of the key.
        /// </summary>
        internal KeyDefinition_Class(string callingClassName, PropertyInfo propertyInfo): this(callingClassName, propertyInfo?.Name)
        {

        }

        internal KeyDefinition_Class(string callingClassName, string propertyName)
        {
            CallingClassName = callingClassName;
            PropertyName = propertyName;

            if (!string.IsNullOrEmpty(callingClassName)) JoinList.Add(callingClassName);
            if (!string.IsNullOrEmpty(propertyName)) JoinList.Add(propertyName);
        }
    }

    internal class KeyDefinition_Class_RevitElement: KeyDefinition_Class
    {
        /// <summary>
        /// This static property hides the inherited instance one, and it is what the base
        /// constructor call receives, since instance members cannot be reached there; the instance
        /// CallingClassName still reports the same string.
        /// </summary>
        static internal string CallingClassName { get; } = "Autodesk.Revit.DB.Element";
        internal KeyDefinition_Class_RevitElement(string propertyName) : base(CallingClassName, propertyName) { }
        /// <summary>
        /// Lets a plain string stand for the key: "Name" gives "Autodesk.Revit.DB.Element | Name".
        /// </summary>
        public static implicit operator KeyDefinition_Class_RevitElement(string propertyName) => 
            new KeyDefinition_Class_RevitElement(propertyName);
    }
    internal class KeyDefinition_Class_RevitElementType : KeyDefinition_Class
    {
        static internal string CallingClassName { get; } = "Autodesk.Revit.DB.ElementType";
        internal KeyDefinition_Class_RevitElementType(string propertyName) : base(CallingClassName, propertyName) { }
        public static implicit operator KeyDefinition_Class_RevitElementType(string propertyName) =>
            new KeyDefinition_Class_RevitElementType(propertyName);
    }
    internal class KeyDefinition_Class_RevitFabPart : KeyDefinition_Class
    {
        static internal string CallingClassName { get; } = "Autodesk.Revit.DB.FabricationPart";
        /// <summary>
        /// Assigning "Size" yields "Autodesk.Revit.DB.FabricationPart | Size".
        /// </summary>
        internal KeyDefinition_Class_RevitFabPart(string propertyName) : base(CallingClassName, propertyName) { }
        public static implicit operator KeyDefinition_Class_RevitFabPart(string propertyName) =>
            new KeyDefinition_Class_RevitFabPart(propertyName);
    }
    internal class KeyDefinition_Class_MEPSystem : KeyDefinition_Class
    {
        static internal string CallingClassName { get; } = "Autodesk.Revit.DB.MEPSystem";
        internal KeyDefinition_Class_MEPSystem(string propertyName) : base(CallingClassName, propertyName) { }
        public static implicit operator KeyDefinition_Class_MEPSystem(string propertyName) =>
            new KeyDefinition_Class_MEPSystem(propertyName);
    }
    internal class KeyDefinition_Class_MEPSystemType : KeyDefinition_Class
    {
        static internal string CallingClassName { get; } = "Autodesk.Revit.DB.MEPSystemType";
        internal KeyDefinition_Class_MEPSystemType(string propertyName) : base(CallingClassName, propertyName) { }
        public static implicit operator KeyDefinition_Class_MEPSystemType(string propertyName) =>
            new KeyDefinition_Class_MEPSystemType(propertyName);
    }

}
