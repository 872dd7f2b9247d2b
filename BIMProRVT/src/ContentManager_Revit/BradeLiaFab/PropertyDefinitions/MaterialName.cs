/*
 * Works out a material name through a chain of fallbacks. Fabrication parts use their product
 * material description, switching to the material name from the document's fabrication
 * configuration when that is blank or "Varies" in any letter case. Other elements are dispatched
 * on category, and any blank result ends with the element's "Material" parameter read as text.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.PropertyData;
namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    public class MaterialName : BradeLiaFab_PropertyDefinition<System.String>
    {
        public const System.String Type = "BradeLiaFabProperty_MaterialName";
        public MaterialName() : base(new PropertyKey("BradeLiaFabProperty_MaterialName", "MaterialName", new List<string>()))
        {
        }

        public override String ReadPropertyValue(Element source, Element prop)
        {
            System.String res = System.String.Empty;
            //Handle Fabrication Parts
            if(source is FabricationPart frt)
            {
                res = BradeLia.Revit.PropertyData.PropDefs.Class.FabricationPart.ProductMaterialDescription.GetProperty(source)?.DisplayValue;
                // A whitespace-only description counts as blank here, so it also triggers the
                // configuration lookup.
                if(System.String.IsNullOrWhiteSpace(res) || res.Equals("Varies", StringComparison.InvariantCultureIgnoreCase))
                {
                    var config = FabricationConfiguration.GetFabricationConfiguration(source.Document);
                    res = config.GetMaterialName(frt.Material);
                }
                return res;
            }
            //Retrieve element parameter
            switch ((BuiltInCategory)(source.Category?.Id.GetValue_Integer() ?? (int)BuiltInCategory.INVALID))
            {
                // A missing category maps to INVALID and falls to default, leaving res empty so
                // that the parameter fallback runs. Pipes try the pipe segment material first,
                // then the built-in pipe material.
                case BuiltInCategory.OST_PipeCurves:
                    res = BradeLia.Revit.PropertyData.PropDefs.Class.PipeSegment.Material.GetProperty(source)?.DisplayValue;
                    if (System.String.IsNullOrWhiteSpace(res))
                    {
                        res = BradeLia.Revit.PropertyData.PropDefs.BuiltInRevit.Material_Pipe.GetProperty(source)?.DisplayValue;
                    }
                    break;
                case BuiltInCategory.OST_DuctCurves:
                    // Ducts always get this fixed label, so the "Material" parameter fallback
                    // never runs for them.
                    res = "Sheet Metal";
                    break;
                default:
                    break;
            }
            if (System.String.IsNullOrWhiteSpace(res))
            {
                res = source.LookupParameter("Material")?.AsString();
            }
            return res;
        }
    }
}
