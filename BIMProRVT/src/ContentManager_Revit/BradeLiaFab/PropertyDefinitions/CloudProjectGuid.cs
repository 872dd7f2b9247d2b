/*
 * Property definition that reports the cloud project GUID of the element's document as a string.
 * Documents not in the cloud get an empty string instead.
 */
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using System;
using System.Collections.Generic;

namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    public class CloudProjectGuid : BradeLiaFab_PropertyDefinition<string>
    {
        public const string Type = "BradeLiaFabProperty_CloudProjectGuid";

        #region Constructors

        public CloudProjectGuid() : base
        (
            new PropertyKey
            (
                type: Type,
                name: "CloudProjectGuid",
                data: new List<string>()
            )
        )
        { }

        #endregion

        #region Methods

        public override string ReadPropertyValue(Element source, Element prop)
        {
            // Starts as Guid.Empty, which marks "no cloud project" for the test below.
            Guid clgGuid = new Guid();
            Document document = source.Document;
            // GetProjectGUID is reached only for cloud documents with a non-null cloud path;
            // otherwise the guid stays empty.
            if (document.IsModelInCloud == true)
            {
                ModelPath clgDataPath = document.GetCloudModelPath();
                if (clgDataPath != null)
                {
                    clgGuid = clgDataPath.GetProjectGUID();
                }
            }

            // Any route that leaves the guid empty ends as an empty string rather than the
            // all-zero GUID text.
            if (clgGuid.Equals(Guid.Empty))
                return string.Empty;

            return clgGuid.ToString();
        }

        #endregion
    }
}
