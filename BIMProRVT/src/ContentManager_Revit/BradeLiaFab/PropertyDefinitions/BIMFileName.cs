/*
 * Property definition that reports the file name, without folders, of the document holding the
 * element.
 */
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using System.Collections.Generic;
using System.IO;

namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    public class BIMFileName : BradeLiaFab_PropertyDefinition<string>
    {
        public const string Type = "BradeLiaFabProperty_BIMFileName";

        #region Constructors

        public BIMFileName() : base
        (
            new PropertyKey
            (
                type: Type,
                name: "BIMFileName",
                data: new List<string>()
            )
        )
        { }

        #endregion

        #region Methods

        public override string ReadPropertyValue(Element source, Element prop)
        {
            // Path.GetFileName strips the directory, so a document saved as ...\Site\Plant.rvt
            // yields Plant.rvt. The result depends only on the document, so every element in one
            // document gets the same value.
            return Path.GetFileName(source.Document.PathName);
        }

        #endregion
    }
}
