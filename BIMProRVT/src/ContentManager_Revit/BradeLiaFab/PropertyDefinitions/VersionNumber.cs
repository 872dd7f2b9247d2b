/*
 * Property definition that stamps each element with the version number held by the Revit login
 * data.
 */
using Autodesk.Revit.DB;
using BradeLia.Fab.Authentication;
using BradeLia.PropertyData.PropertyDefinitions;
using System.Collections.Generic;

namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    public class VersionNumber : BradeLiaFab_PropertyDefinition<string>
    {
        public const string Type = "BradeLiaFabProperty_VersionNumber";

        #region Constructors

        public VersionNumber() : base
        (
            new PropertyKey
            (
                type: Type,
                name: "VersionNumber",
                data: new List<string>()
            )
        )
        { }

        #endregion

        #region Methods

        public override string ReadPropertyValue(Element source, Element prop)
        {
            // The result ignores the element and comes from the Revit LoginData instance. The ?.
            // gives null when no instance is returned.
            return LoginData.Instance(LoginApplication.Revit)?.VersionNumber;
        }

        #endregion
    }
}
