/*
 * Returns a fabrication part's service type name, looked up in the document's fabrication
 * configuration from the part's ServiceType value. Any element that is not a fabrication part gets
 * an empty string.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    public class ServiceType : BradeLiaFab_PropertyDefinition<System.String>
    {
        public const System.String Type = "BradeLiaFabProperty_ServiceType";
        public ServiceType() : base(new PropertyKey("BradeLiaFabProperty_ServiceType", "ServiceType", new List<string>()))
        {
        }

        public override String ReadPropertyValue(Element source, Element prop)
        {
            System.String res = System.String.Empty;
            if (source is FabricationPart frt)
            {
                var config = FabricationConfiguration.GetFabricationConfiguration(source.Document);
                res = config.GetServiceTypeName(frt.ServiceType);
            }
            return res;
        }
    }
}
