/*
 * Keys a property by its name and its PropertySource. Subclasses fix the source, so a name alone,
 * or an implicit string conversion, yields the key.
 */
namespace BradeLia.Data
{
    internal class KeyDefinition_SourceAndProperty : KeyDefinition
    {
        /// <summary>
        /// Puts the name first, then a bar with no spaces, then the source as string.Format renders
        /// it; this differs from the " | " separator used for class-based keys.
        /// </summary>
        internal override string GetKey() => string.Format("{0}|{1}", PropertyName, PropertySource);
        internal string PropertyName { get; }
        PropertySource PropertySource { get; }
        internal KeyDefinition_SourceAndProperty(string propertyName, PropertySource propertySource)
        {
            this.PropertyName = propertyName;
            this.PropertySource = propertySource;
        }
    }

    internal class KeyDefinition_Family_BIMPro: KeyDefinition_SourceAndProperty
    {
        /// <summary>
        /// Converting the string "Width" builds the key for that name with the BIMPro family
        /// parameter source.
        /// </summary>
        public KeyDefinition_Family_BIMPro(string propertyName) : base(propertyName, PropertySource.BIMProFamilyParameter) { }
        public static implicit operator KeyDefinition_Family_BIMPro(string propName) => new KeyDefinition_Family_BIMPro(propName);
    }

    internal class KeyDefinition_Family_HangerWorks: KeyDefinition_SourceAndProperty
    {
        public KeyDefinition_Family_HangerWorks(string propertyName) : base(propertyName, PropertySource.HangerWorksFamilyParameter) { }
        public static implicit operator KeyDefinition_Family_HangerWorks(string propName) => new KeyDefinition_Family_HangerWorks(propName);
    }

    internal class KeyDefinition_BIMProHangerProperty : KeyDefinition_SourceAndProperty
    {
        public KeyDefinition_BIMProHangerProperty(string propertyName, bool isFabProperty = false) : base(propertyName, PropertySource.BIMProHangerProperty) { }
        public static implicit operator KeyDefinition_BIMProHangerProperty(string propName) => new KeyDefinition_BIMProHangerProperty(propName, false);
    }

    internal class KeyDefinition_CalculatedValueProperty : KeyDefinition_SourceAndProperty
    {
        /// <summary>
        /// ItemProperty_CalculatedValue builds its key with this type, from its PropertyName.
        /// </summary>
        public KeyDefinition_CalculatedValueProperty(string propertyName, bool isFabProperty = false) : base(propertyName, PropertySource.CalculatedValue) { }
        public static implicit operator KeyDefinition_CalculatedValueProperty(string propName) => new KeyDefinition_CalculatedValueProperty(propName);
    }
}
