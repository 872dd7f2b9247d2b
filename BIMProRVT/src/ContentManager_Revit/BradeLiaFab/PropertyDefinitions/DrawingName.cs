/*
 * Uses the element's assembly name as its drawing name, reading it through a built-in Revit
 * property definition and returning its display text. The constructor fixes the key from the Type
 * constant and an empty data list, and ReadPropertyValue reads only the source element.
 */
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using System.Collections.Generic;

namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    /// <summary>
    /// Reports the element's assembly name as the drawing name.
    /// </summary>
    public class DrawingName : BradeLiaFab_PropertyDefinition<string>
    {
        /// <summary>
        /// Type string for the key; it names the drawing, while the value itself comes from the
        /// assembly.
        /// </summary>
        public const string Type = "BradeLiaFabProperty_DrawingName";

        #region Constructors

        public DrawingName() : base
        (
            new PropertyKey
            (
                type: Type,
                name: "DrawingName",
                data: new List<string>()
            )
        )
        { }

        #endregion

        #region Methods

        public override string ReadPropertyValue(Element source, Element prop)
        {
            // Null when the assembly name cannot be read.
            return PropDefs.BuiltInRevit.AssemblyName.GetProperty(source)?.DisplayValue;
        }

        #endregion
    }
}
