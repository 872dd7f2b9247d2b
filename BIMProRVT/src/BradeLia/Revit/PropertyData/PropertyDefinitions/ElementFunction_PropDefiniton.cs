/*
 * Base for element properties whose value is computed from the element and its retrieved property
 * object. ReadValue and ReadDisplayValue both go through the abstract ReadPropertyValue, so a
 * subclass implements only retrieval and that one computation.
 */
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;

namespace BradeLia.Revit.PropertyData.PropertyDefinitions
{
    public abstract class ElementFunction_PropDefiniton<TProp, TValue> :
        ElementPropertyDefinition<TProp>,
        IElementFunctionDefinition<TProp, TValue>
        where TProp : class
    {
        public abstract TValue ReadPropertyValue(Element source, TProp prop);
        public ElementFunction_PropDefiniton(PropertyKey propertyKey) :
                base(propertyKey)
        {
            
        }
        public override void WriteValue(
            Element source, TProp prop, object value)
        {
            
        }
        /// <summary>
        /// A null computed value gives a null display string, not an empty one.
        /// </summary>
        public override string ReadDisplayValue(Element source, TProp prop)
        {
            var value = ReadPropertyValue(source, prop);
            return value?.ToString();                
        }
        public override object ReadValue(Element source, TProp prop)
        {
            return ReadPropertyValue(source, prop);
        }
    }
}
