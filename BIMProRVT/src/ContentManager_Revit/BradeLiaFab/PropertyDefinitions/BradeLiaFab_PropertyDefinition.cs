/*
 * Shared base for the BradeLiaFab property definitions. It binds each definition to a PropertyKey
 * and makes the element itself the object a definition reads from.
 */
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData.PropertyDefinitions;

namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{ 
    /// <summary>
    /// Base abstract class for <see cref="IMSuiteFab_PropertyDefintion{TValue}"/>
    /// </summary>
    public abstract class BradeLiaFab_PropertyDefinition<TValue> : ElementFunction_PropDefiniton<Element, TValue>, IMSuiteFab_PropertyDefintion<TValue>
    {
        #region Constructors

        protected BradeLiaFab_PropertyDefinition(PropertyKey propertyKey) : base(propertyKey) { }

        #endregion

        #region Methods

        /// <summary>
        /// No sub-object is looked up: the source element is returned as the holder, and the
        /// subclasses read from source directly.
        /// </summary>
        public override Element RetrieveProperty(Element source)
        {
            return source;
        }

        #endregion
    }
}
