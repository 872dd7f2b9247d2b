/*
 * Reads a fabrication part's alias through a shared property definition and returns its display
 * text. The constructor fixes the key from the Type constant, a fixed name and an empty data list.
 * ReadPropertyValue reads only from source and ignores the prop argument.
 */
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using System.Collections.Generic;

namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    /// <summary>
    /// Reports the fabrication part alias as display text.
    /// </summary>
    public class Alias : BradeLiaFab_PropertyDefinition<string>
    {
        /// <summary>
        /// Identifier passed as the key's type, so it must stay distinct from the other
        /// definitions' Type strings.
        /// </summary>
        public const string Type = "BradeLiaFabProperty_Alias";

        #region Constructors

        public Alias() : base
        (
            new PropertyKey
            (
                type: Type,
                name: "Alias",
                data: new List<string>()
            )
        )
        { }

        #endregion

        #region Methods

        public override string ReadPropertyValue(Element source, Element prop)
        {
            // Null when the element has no readable alias.
            return PropDefs.Class.FabricationPart.Alias.GetProperty(source)?.DisplayValue;
        }

        #endregion
    }
}
