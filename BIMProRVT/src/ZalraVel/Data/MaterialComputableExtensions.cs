/*
 * Derives a material name for a Revit element from its property set and turns such a name into a
 * short uppercase code. GetMaterial picks a strategy by element kind: fabrication parts read their
 * product material, and pipes combine segment, material and schedule parameters. Duct curves are
 * fixed to "Sheet Metal", conduit and cable tray get no lookup, and other families walk a chain of
 * fallbacks that stops at the first non-blank value. That chain uses three local helpers, which
 * count material-named parameters and read description or lookup-table text. GetMaterialName and
 * GetMaterialAbbreviation wrap GetMaterial so callers get empty strings instead of null.
 */
using Data;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Logging;
using BradeLia.Net.Extensions.Primitives;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalraVel.Data
{
    public static class MaterialComputableExtensions
    {
        /// <summary>
        /// GetMaterial can return null when the fabrication-part properties are absent, so this
        /// wrapper turns that into an empty string.
        /// </summary>
        public static string GetMaterialName(this IMaterialComputable materialComputable)
        {
            return GetMaterial(materialComputable) ?? "";
        }

        /// <summary>
        /// The material name passed on is never null, so a blank name yields an empty abbreviation
        /// because the split finds no parts.
        /// </summary>
        public static string GetMaterialAbbreviation(this IMaterialComputable materialComputable)
        {
            return GetAbbreviationFromMaterial(GetMaterialName(materialComputable)) ?? "";
        }

        /// <summary>
        /// Each step below runs only while material is still blank. An exception anywhere is
        /// logged, and the value reached so far is returned, which may be empty or null.
        /// </summary>
        public static string GetMaterial(this IMaterialComputable materialComputable)
        {
            string material = string.Empty;

            try
            {
                if (materialComputable.RevitElementType == RevitElementType.FabricationPart)
                {
                    material = materialComputable.ElementData.GetProperty(KeyDefs.Class.FabPart.ProductMaterialDescription)?.DisplayValue;

                    // A description of "Varies" in any letter case is treated as blank and
                    // replaced by the calculated material name.
                    if (string.IsNullOrWhiteSpace(material) || material.Equals("Varies", StringComparison.InvariantCultureIgnoreCase))
                    {
                        material = materialComputable.ElementData.GetProperty(KeyDefs.CalculatedValue.MaterialName)?.DisplayValue;
                    }

                    if (!string.IsNullOrWhiteSpace(material))
                    {
                        // Everything from the first "{" on is cut off, so "Copper {L}" becomes
                        // "Copper " with its trailing space kept. Text without a brace is left
                        // whole.
                        int startIndexOfMaterialGrade = material.IndexOf('{');

                        if (material.Contains("{"))
                        {
                            material = material.Substring(0, startIndexOfMaterialGrade);
                        }
                    }
                }
                else if (materialComputable.CategoryName == "OST_PipeCurves")
                {
                    string pipeSegmentMaterial = materialComputable.ElementData.GetProperty(KeyDefs.BuiltInRevit.PipeSegment, true)?.DisplayValue;
                    string materialPipeSectionScheduleTypeMaterial = materialComputable.ElementData.GetProperty(KeyDefs.BuiltInRevit.Material_Pipe, true)?.DisplayValue;
                    string materialPipeSectionScheduleTypeScheduleType = materialComputable.ElementData.GetProperty(KeyDefs.BuiltInRevit.ScheduleType_Pipe, true)?.DisplayValue;
                    // A non-blank pipe segment wins. Otherwise material and schedule type are
                    // joined as "material: schedule" when both are present, whichever one is
                    // present is used alone, and the result is empty if neither is. For example,
                    // material "Copper" and schedule "L" with no segment give "Copper: L".
                    material = !string.IsNullOrWhiteSpace(pipeSegmentMaterial) ? pipeSegmentMaterial : !string.IsNullOrWhiteSpace(materialPipeSectionScheduleTypeMaterial) && !string.IsNullOrWhiteSpace(materialPipeSectionScheduleTypeScheduleType) ? materialPipeSectionScheduleTypeMaterial + ": " + materialPipeSectionScheduleTypeScheduleType : !string.IsNullOrWhiteSpace(materialPipeSectionScheduleTypeMaterial) ? materialPipeSectionScheduleTypeMaterial : !string.IsNullOrWhiteSpace(materialPipeSectionScheduleTypeScheduleType) ? materialPipeSectionScheduleTypeScheduleType : string.Empty;
                }
                else if (materialComputable.CategoryName == "OST_DuctCurves")
                {
                    material = "Sheet Metal";
                }
                else if (materialComputable.CategoryName != "OST_Conduit" && materialComputable.CategoryName != "OST_CableTray")
                {
                    if (materialComputable.RevitElementType == RevitElementType.SysQueFamily)
                    {
                        // Only manufacturer and model are used, joined with a space and trimmed.
                        // If both are empty the result is blank and the generic fallbacks below
                        // take over.
                        materialComputable.ElementData.ParseBuildingDataFamilyName(out string productType, out string manufacturer, out string model, out string serviceName, out string jointMethod);
                        material = (manufacturer + " " + model).Trim();
                    }
                    else if (materialComputable.RevitElementType == RevitElementType.QuaretixFamily)
                    {
                        if (string.IsNullOrWhiteSpace(material))
                        {
                            // Quaretix parts try, in order: instance "Material", type "Material",
                            // the most common material-named parameter, the BOM description, and
                            // then the lookup table or family and type.
                            material = materialComputable.ElementData.ItemProperties.FirstOrDefault(p => p.IsRevitInstanceParameter && p.PropertyName == "Material")?.DisplayValue;
                        }

                        if (string.IsNullOrWhiteSpace(material))
                        {
                            material = materialComputable.ElementData.ItemProperties.FirstOrDefault(p => p.IsRevitTypeParameter && p.PropertyName == "Material")?.DisplayValue;
                        }

                        if (string.IsNullOrWhiteSpace(material))
                        {
                            material = _getMostCommonMaterial(materialComputable.ElementData);
                        }

                        if (string.IsNullOrWhiteSpace(material))
                        {
                            // Quaretix parts try their BOM description before the generic lookup
                            // table and family name.
                            material = _getQuaretixParsableDescription(materialComputable.ElementData);
                        }

                        if (string.IsNullOrWhiteSpace(material))
                        {
                            material = _getParsableDescription(materialComputable.ElementData);
                        }
                    }

                    // Generic fallbacks also rerun for Quaretix parts that are still blank,
                    // repeating the same instance and type lookups.
                    if (string.IsNullOrWhiteSpace(material))
                    {
                        material = materialComputable.ElementData.ItemProperties.FirstOrDefault(p => p.IsRevitInstanceParameter && p.PropertyName == "Material")?.DisplayValue;
                    }

                    if (string.IsNullOrWhiteSpace(material))
                    {
                        material = materialComputable.ElementData.ItemProperties.FirstOrDefault(p => p.IsRevitTypeParameter && p.PropertyName == "Material")?.DisplayValue;
                    }

                    if (string.IsNullOrWhiteSpace(material))
                    {
                        material = _getMostCommonMaterial(materialComputable.ElementData);
                    }

                    if (string.IsNullOrWhiteSpace(material))
                    {
                        material = _getParsableDescription(materialComputable.ElementData);
                    }
                }

                // This runs after every branch, so any duct-typed element that is still blank, a
                // fabrication part included, reports "Sheet Metal".
                if (string.IsNullOrWhiteSpace(material) && materialComputable.MepType == MepType.Duct)
                {
                    material = "Sheet Metal";
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }

            return material;

            // Counts the non-blank display values of built-in, family or shared parameters whose
            // name contains "material" in any case and does not contain "_FP ". It returns the
            // value seen most often, or empty when none qualify; for example, "Steel", "Steel" and
            // "Copper" give "Steel". Values are compared case-sensitively, so "steel" and "Steel"
            // are counted apart. A tie goes to whichever value the dictionary enumerates first,
            // since OrderByDescending keeps that order among equals.
            string _getMostCommonMaterial(ItemDataSet elementData)
            {
                string retMostCommonMaterial = string.Empty;

                HashSet<BradeLia.Data.PropertySource> _revitParameterPropertySources = new HashSet<BradeLia.Data.PropertySource>()
                {
                    PropertySource.RevitBuiltInParameter,
                    PropertySource.RevitFamilyParameter,
                    PropertySource.RevitSharedParameter
                };

                Dictionary<string, int> materialToCountMap = new Dictionary<string, int>();
                foreach (ItemProperty itemProperty in elementData.ItemProperties.Where(p => _revitParameterPropertySources.Contains(p.PropertySource)).Where(p => !p.PropertyName.Contains("_FP ")).Where(p => p.PropertyName.Contains("material", StringComparison.InvariantCultureIgnoreCase)))
                {
                    string propertyDisplayValue = itemProperty.DisplayValue;

                    if (!string.IsNullOrWhiteSpace(propertyDisplayValue))
                    {
                        if (materialToCountMap.ContainsKey(propertyDisplayValue))
                        {
                            materialToCountMap[propertyDisplayValue]++;
                        }
                        else
                        {
                            materialToCountMap.Add(propertyDisplayValue, 1);
                        }
                    }
                }

                if (materialToCountMap.Count > 0)
                {
                    retMostCommonMaterial = materialToCountMap.OrderByDescending(p => p.Value).FirstOrDefault().Key;
                }

                return retMostCommonMaterial;
            }

            // Returns the instance parameter "Description-BOM" if it is non-blank, else
            // "Description BOM", else an empty string, never null.
            string _getQuaretixParsableDescription(ItemDataSet elementData)
            {
                string retDescription = string.Empty;                

                if (string.IsNullOrWhiteSpace(retDescription))
                {
                    // With a dash.
                    string mutliParameterDescription = elementData.ItemProperties.FirstOrDefault(p => p.IsRevitInstanceParameter && p.PropertyName == "Description-BOM")?.DisplayValue;
                    if (!string.IsNullOrWhiteSpace(mutliParameterDescription))
                    {
                        retDescription = mutliParameterDescription;
                    }
                }

                if (string.IsNullOrWhiteSpace(retDescription))
                {
                    // Without a dash.
                    string mutliParameterDescription = elementData.ItemProperties.FirstOrDefault(p => p.IsRevitInstanceParameter && p.PropertyName == "Description BOM")?.DisplayValue;
                    if (!string.IsNullOrWhiteSpace(mutliParameterDescription))
                    {
                        retDescription = mutliParameterDescription;
                    }
                }

                return retDescription;
            }

            // Returns the lookup table name if it is non-blank, else the family-and-type value,
            // else an empty string. Because it never returns null, a fallback chain that ends with
            // it always yields a non-null string.
            string _getParsableDescription(ItemDataSet elementData)
            {
                string retDescription = string.Empty;

                if (string.IsNullOrWhiteSpace(retDescription))
                {
                    string lookupTableName = elementData.GetProperty(KeyDefs.BuiltInRevit.LookupTableName, false)?.DisplayValue;
                    if (!string.IsNullOrWhiteSpace(lookupTableName))
                    {
                        retDescription = lookupTableName;
                    }
                }

                if (string.IsNullOrWhiteSpace(retDescription))
                {
                    string familyAndType = elementData.GetProperty(KeyDefs.BuiltInRevit.FamilyAndType, true)?.DisplayValue;
                    if (!string.IsNullOrWhiteSpace(familyAndType))
                    {
                        retDescription = familyAndType;
                    }
                }

                return retDescription;
            }
        }

        /// <summary>
        /// Builds a code from the first letter of each word plus all digits of the input in their
        /// original order, then uppercases it. Digits are removed before splitting on dashes,
        /// spaces and underscores, so "Stainless Steel 304" splits into "Stainless" and "Steel" and
        /// gives "SS" plus "304", which is "SS304". Digits from separate places run together, so
        /// "PVC-80 Sch 40" gives "PS8040". Null input returns null.
        /// </summary>
        public static string GetAbbreviationFromMaterial(this string material)
        {
            if (material == null)
            {
                return null;
            }

            var filteredMaterial = new string(material.ToList().Where(c => !char.IsDigit(c)).ToArray());
            string abbrev = string.Empty;

            // RemoveEmptyEntries drops the empty pieces left where digits or repeated separators
            // stood, so part[0] always exists.
            foreach (string part in filteredMaterial.Split(new string[] { "-", " ", "-", "_" }, StringSplitOptions.RemoveEmptyEntries))
            {
                char charPart = part[0];
                abbrev += charPart;
            }

            string digits = string.Empty;
            foreach (char c in material)
            {
                if (char.IsDigit(c))
                {
                    digits = digits + c;
                }
            }

            return (abbrev + digits).ToUpper();
        }
    }
}
