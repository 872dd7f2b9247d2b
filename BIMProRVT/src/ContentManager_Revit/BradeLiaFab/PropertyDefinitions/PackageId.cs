/*
 * Property definition that exposes the element's m_package_id value as a nullable int.
 */
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using System.Collections.Generic;

namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    public class PackageId : BradeLiaFab_PropertyDefinition<int?>
    {
        public const string Type = "BradeLiaFabProperty_PackageId";

        #region Constructors

        /// <summary>
        /// The key pairs the Type constant with the name PackageId and an empty data list.
        /// </summary>
        public PackageId() : base
        (
            new PropertyKey
            (
                type: Type,
                name: "PackageId",
                data: new List<string>()
            )
        )
        { }

        #endregion

        #region Methods

        public override int? ReadPropertyValue(Element source, Element prop)
        {
            // Gives null when m_package_id is missing or its value is not a boxed int.
            return PropDefs.BIMPro.m_package_id.GetProperty(source)?.Value as int?;
        }

        #endregion
    }
}
