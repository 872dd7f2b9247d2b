/*
 * Exposes one reflected .NET property of a given object as an ItemProperty. It reads and writes
 * the property through PropertyInfo and keys it by calling class name and property name.
 */
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Net.Extensions.Primitives;
using System.Reflection;

namespace BradeLia.Data
{
    public class ItemProperty_Class : ItemProperty
    {
        internal ItemProperty_Class() { }
        private ItemProperty_Class(
            object parentObject,
            string callingClassName,
            PropertyInfo propertyInfo,
            PropertySource propertySource) : base(propertyInfo?.Name, propertySource)
        {
            CallingClassName = callingClassName;
            ParentObject = parentObject;
            PropertyInfo = propertyInfo;
        }

        /// <summary>
        /// Any exception during construction is swallowed and null is returned, so callers must
        /// expect null; a supplied key overrides the computed one.
        /// </summary>
        internal static ItemProperty_Class Create(
            object parentObject, 
            string callingClassName, 
            PropertyInfo propertyInfo, 
            PropertySource propertySource,
            string key = null)
        {
            try
            {
                return new ItemProperty_Class(parentObject, callingClassName, propertyInfo, propertySource)
                {
                    _key = key
                };
            }
            catch (System.Exception) { }
            return null;
        }
        
        private protected override string ReadModelDisplayValue() => ReadModelValue()?.ToString();
        private protected override object ReadModelValue()
        {
            // Returns null for a missing, write-only or indexed property, since GetValue with no
            // index arguments cannot read an indexer; an exception from the getter itself is not
            // caught here.
            if (PropertyInfo == null || !PropertyInfo.CanRead || PropertyInfo.GetIndexParameters().Length != 0) return null;
            return PropertyInfo.GetValue(ParentObject);
        }
        private protected override void WriteValueToModel(object value)
        {
            // The same cases are skipped silently on write, and so are read-only properties.
            if (PropertyInfo == null || !PropertyInfo.CanWrite || PropertyInfo.GetIndexParameters().Length != 0) return;
            PropertyInfo.SetValue(ParentObject, value);
        }

        protected internal override string Source => PropertySource.GetDescription();
        protected internal override bool IsString => PropertyInfo.PropertyType == typeof(string);
        protected internal override bool IsNumber => PropertyInfo.IsNumeric();
        public override bool IsInstance => false;

        protected internal override object Clone()
        {
            // Passes _key, which holds either the preset key or one already computed by Key.
            // Cached Value and DisplayValue are not copied, so the clone reads from the parent
            // object again.
            return ItemProperty_Class.Create(ParentObject, CallingClassName, PropertyInfo, PropertySource, _key);
        }

        /// <summary>
        /// For example, class name "Autodesk.Revit.DB.Element" and property Name give the key
        /// "Autodesk.Revit.DB.Element | Name".
        /// </summary>
        protected internal override KeyDefinition GetKeyDefinition() => new KeyDefinition_Class(CallingClassName, PropertyInfo);

        internal string CallingClassName { get; }
        internal PropertyInfo PropertyInfo { get; }
        internal object ParentObject { get; }
        protected internal override object SourceObject => ParentObject;
    }
}
