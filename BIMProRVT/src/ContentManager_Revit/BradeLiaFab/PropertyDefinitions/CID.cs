/*
 * Property definition that exposes the element's m_ITM_CID value as a nullable int.
 */
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using System.Collections.Generic;

namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    public class CID : BradeLiaFab_PropertyDefinition<int?>
    {
        public const string Type = "BradeLiaFabProperty_CID";

        #region Constructors

        /// <summary>
        /// The key uses the Type constant, the name CID and an empty data list, the same shape as
        /// the sibling definitions.
        /// </summary>
        public CID() : base
        (
            new PropertyKey
            (
                type: Type,
                name: "CID",
                data: new List<string>()
            )
        )
        { }

        #endregion

        #region Methods

        public override int? ReadPropertyValue(Element source, Element prop)
        {
            // Gives null when the property is absent or its value is not stored as an int.
            return PropDefs.BIMPro.m_ITM_CID.GetProperty(source)?.Value as int?;
        }

        #endregion
    }
}
