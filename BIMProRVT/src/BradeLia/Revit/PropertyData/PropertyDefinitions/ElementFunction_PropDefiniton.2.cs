/*
 * Base for computed, read-only properties of an element. Subclasses implement ReadPropertyValue,
 * and ReadValue and ReadDisplayValue both route through it.
 */
using Autodesk.Revit.DB;
using BradeLia.Maths.Units;
using BradeLia.PropertyData.PropertyDefinitions;

namespace BradeLia.Revit.PropertyData.PropertyDefinitions
{
    public abstract class ElementFunction_PropDefiniton<TProp, TValue> :
          ElementPropertyDefinition<TProp>,
          IElementFunctionDefinition<TProp, TValue>
        where TProp : class
    {
        #region - Props -

        public abstract TValue ReadPropertyValue(Element source, TProp prop);
        #endregion

        #region - Constructors -

        public ElementFunction_PropDefiniton(PropertyKey propertyKey) : 
            base(propertyKey)
        { }
        #endregion

        #region - Methods -

        /// <summary>
        /// Writing is a no-op, so assigning to a computed property changes nothing and raises
        /// nothing.
        /// </summary>
        public override void WriteValue(Element source, TProp prop, object value)
        { }

        public override string ReadDisplayValue(Element source, TProp prop)
        {
            var val = this.ReadPropertyValue(source, prop);
            // A null result stays null rather than becoming an empty string; otherwise the display
            // form is the value's ToString.
            return val is null ? 
                null : 
                val.ToString();
        }

        public override object ReadValue(Element source, TProp prop) => 
            this.ReadPropertyValue(source, prop);
        #endregion
    }
}
