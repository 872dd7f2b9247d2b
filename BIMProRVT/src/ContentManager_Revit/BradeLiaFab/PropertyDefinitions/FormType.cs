/*
 * Defines one BradeLiaFab property: the constructor keys it by the Type constant, with an empty
 * data list, and ReadPropertyValue gives its value for an element.
 */
using Autodesk.Revit.DB;
using BradeLia.Common.Enumerations;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using System.Collections.Generic;

namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    /// <summary>
    /// Reports the element's form type, found from the element and its Revit type, as its
    /// description text.
    /// </summary>
    public class FormType : BradeLiaFab_PropertyDefinition<string>
    {
        /// <summary>
        /// The constructor passes this string as the type of the property key.
        /// </summary>
        public const string Type = "BradeLiaFabProperty_FormType";

        #region Constructors

        public FormType() : base
        (
            new PropertyKey
            (
                type: Type,
                name: "FormType",
                data: new List<string>()
            )
        )
        { }

        #endregion

        #region Methods

        public override string ReadPropertyValue(Element source, Element prop)
        {
            // The prop argument is not used, so the result depends on source alone.
            return source.GetFormType(source.GetRevitElementType()).GetDescription();
        }

        #endregion
    }
}
