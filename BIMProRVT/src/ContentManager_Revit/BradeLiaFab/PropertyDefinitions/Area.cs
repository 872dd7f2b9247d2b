/*
 * Reads the element's area through a shared property definition and returns its display text, not
 * a raw number. The key is built once in the constructor from the Type constant and an empty data
 * list.
 */
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using System.Collections.Generic;

namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    /// <summary>
    /// Reports the element's area as display text, so units come from the property's formatting.
    /// </summary>
    public class Area : BradeLiaFab_PropertyDefinition<string>
    {
        public const string Type = "BradeLiaFabProperty_Area";

        #region Constructors

        public Area() : base
        (
            new PropertyKey
            (
                type: Type,
                name: "Area",
                data: new List<string>()
            )
        )
        { }

        #endregion

        #region Methods

        public override string ReadPropertyValue(Element source, Element prop)
        {
            // The null-conditional makes a missing area property yield null instead of throwing,
            // and the prop argument is never read.
            return PropDefs.BIMPro.m_area.GetProperty(source)?.DisplayValue;
        }

        #endregion
    }
}
