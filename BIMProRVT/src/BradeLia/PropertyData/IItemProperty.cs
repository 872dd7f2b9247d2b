using BradeLia.PropertyData.PropertyDefinitions;

namespace BradeLia.PropertyData
{
    /// <summary>
    /// A property value together with its definition, its source object and its display text.
    /// </summary>
    public interface IItemProperty
    {
        /// <summary>
        /// Source where the value came from
        /// </summary>
        object SourceObject { get; }
        IPropertyDefinition PropertyDefinition { get; }
        object Value { get; }
        string DisplayValue { get; }
    }
}
