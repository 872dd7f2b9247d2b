/*
 * Property definition that reports the cloud model GUID of the element's document as a string.
 * Documents not in the cloud get an empty string instead.
 */
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using System;
using System.Collections.Generic;

namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    public class CloudModelGuid : BradeLiaFab_PropertyDefinition<string>
    {
        public const string Type = "BradeLiaFabProperty_CloudModelGuid";

        #region Constructors

        public CloudModelGuid() : base
        (
            new PropertyKey
            (
                type: Type,
                name: "CloudModelGuid",
                data: new List<string>()
            )
        )
        { }

        #endregion

        #region Methods

        public override string ReadPropertyValue(Element source, Element prop)
        {
            // new Guid() equals Guid.Empty, which stands for "no cloud model" through the rest of
            // the method.
            Guid clgGuid = new Guid();
            Document document = source.Document;
            // The cloud path is fetched only when IsModelInCloud is true; a null path leaves the
            // guid empty.
            if (document.IsModelInCloud == true)
            {
                ModelPath clgDataPath = document.GetCloudModelPath();
                if (clgDataPath != null)
                {
                    clgGuid = clgDataPath.GetModelGUID();
                }
            }

            // A local model, a null cloud path and an empty GUID from the path all return an empty
            // string, not the all-zero GUID text.
            if (clgGuid.Equals(Guid.Empty))
                return string.Empty;

            return clgGuid.ToString();
        }

        #endregion
    }
}
