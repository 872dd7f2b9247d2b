/*
 * Property definition that reports an element's id as a string.
 */
using Autodesk.Revit.DB;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using System.Collections.Generic;

namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    public class ElementId : BradeLiaFab_PropertyDefinition<string>
    {
        public const string Type = "BradeLiaFabProperty_ElementId";

        #region Constructors

        public ElementId() : base
        (
            new PropertyKey
            (
                type: Type,
                name: "ElementId",
                data: new List<string>()
            )
        )
        { }

        #endregion

        #region Methods

        public override string ReadPropertyValue(Element source, Element prop)
        {
            // Reads the Element Id class property and takes its DisplayValue, so the result is the
            // id's text form, not an id object. It is null when the property cannot be read.
            return PropDefs.Class.Element.Id.GetProperty(source)?.DisplayValue;
        }

        #endregion
    }
}
