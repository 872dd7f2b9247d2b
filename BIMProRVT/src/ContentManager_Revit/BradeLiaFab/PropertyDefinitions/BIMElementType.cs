/*
 * Describes an element by its Revit element type, asking the element for its type and then for
 * that type's description text. Unlike the definitions that read a stored property value, it goes
 * through extension methods on the element. The constructor only fixes the key.
 */
using Autodesk.Revit.DB;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using System.Collections.Generic;

namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    /// <summary>
    /// Reports the description of the element's Revit element type as text.
    /// </summary>
    public class BIMElementType : BradeLiaFab_PropertyDefinition<string>
    {
        public const string Type = "BradeLiaFabProperty_BIMElementType";

        #region Constructors

        public BIMElementType() : base
        (
            new PropertyKey
            (
                type: Type,
                name: "BIMElementType",
                data: new List<string>()
            )
        )
        { }

        #endregion

        #region Methods

        public override string ReadPropertyValue(Element source, Element prop)
        {
            // There is no null-conditional here, so this relies on GetRevitElementType and
            // GetDescription to handle elements without a type; prop is unused.
            return source.GetRevitElementType().GetDescription();
        }

        #endregion
    }
}
