/*
 * Resolves a service name. Fabrication parts read their fabrication service name and stop there.
 * Other elements are dispatched on category: pipes, ducts and plumbing fixtures use their MEP
 * system name, while conduit and cable tray join the type's family name to the element name. A
 * blank result then falls back to the "System Type" parameter text.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.PropertyData;
namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    public class ServiceName : BradeLiaFab_PropertyDefinition<System.String>
    {
        public const System.String Type = "BradeLiaFabProperty_ServiceName";
        public ServiceName() : base(new PropertyKey("BradeLiaFabProperty_ServiceName", "ServiceName", new List<string>()))
        {
        }

        public override String ReadPropertyValue(Element source, Element prop)
        {
            System.String res = System.String.Empty;
            // Fabrication parts skip the parameter fallback, so a missing service name stays null.
            if (source is FabricationPart frt)
            {
                res = BradeLia.Revit.PropertyData.PropDefs.Class.FabricationPart.ServiceName.GetProperty(source)?.DisplayValue;
            }
            else
            {
                //Retrieve element parameter
                switch ((BuiltInCategory)(source.Category?.Id.GetValue_Integer() ?? (int)BuiltInCategory.INVALID))
                {
                    case BuiltInCategory.OST_PipeCurves:
                    case BuiltInCategory.OST_DuctCurves:
                    case BuiltInCategory.OST_PlumbingFixtures:
                        res = BradeLia.Revit.PropertyData.PropDefs.Class.MEPSystem.Name.GetProperty(source)?.DisplayValue;
                        break;
                    case BuiltInCategory.OST_Conduit:
                    case BuiltInCategory.OST_CableTray:
                        var typeName = BradeLia.Revit.PropertyData.PropDefs.Class.ElementType.FamilyName.GetProperty(source)?.DisplayValue;
                        var elemName = BradeLia.Revit.PropertyData.PropDefs.Class.Element.Name.GetProperty(source)?.DisplayValue;
                        // For example, family "Tray" and element "Run" give "Tray: Run". Null
                        // parts concatenate as empty, so the result is at least ": " and never
                        // blank. The "System Type" fallback is therefore not reached for these two
                        // categories.
                        res = typeName+ ": "+ elemName;
                        break;
                    default:
                        break;
                }
                if (System.String.IsNullOrWhiteSpace(res))
                {
                    res = source.LookupParameter("System Type")?.AsString();
                }
            }
            return res;
        }
    }
}
