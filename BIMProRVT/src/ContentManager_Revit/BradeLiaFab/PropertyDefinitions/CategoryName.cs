/*
 * Property definition that gives the name of an element's Revit category as text.
 */
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using System.Collections.Generic;

namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    public class CategoryName : BradeLiaFab_PropertyDefinition<string>
    {
        public const string Type = "BradeLiaFabProperty_CategoryName";

        #region Constructors

        public CategoryName() : base
        (
            new PropertyKey
            (
                type: Type,
                name: "CategoryName",
                data: new List<string>()
            )
        )
        { }

        #endregion

        #region Methods

        public override string ReadPropertyValue(Element source, Element prop)
        {
            // Uses the DisplayValue of the built-in Category property, so the result is the shown
            // text rather than a category id. It is null when the property cannot be read.
            return PropDefs.BuiltInRevit.Category.GetProperty(source)?.DisplayValue;
        }

        #endregion
    }
}
