/*
 * Works out an element's length for takeoff by reading the "Length" instance parameter. Only when
 * that value is missing or not positive does it fall back to a dimension or parameter, chosen by
 * the element's form type and Revit element type. It then adds the caller's extra allowance. Caps,
 * nipples and olets or taps have fallbacks; any other form keeps the value it started with.
 */
using Elements;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using System.Linq;

namespace ZalraVel.Data
{
    internal static class LengthComputableExtensions
    {
        /// <summary>
        /// randomsLength is added to whatever length is found, so a found length of 2.5 with
        /// randomsLength 0.25 gives 2.75. The `as double?` casts give null when the property is
        /// absent or its Value is not a boxed double.
        /// </summary>
        internal static double? GetLength(this ILengthComputable lengthComputable, double randomsLength = 0.0d)
        {
            double? length = lengthComputable.ElementData.ItemProperties.FirstOrDefault(p => p.IsRevitInstanceParameter && p.PropertyName == "Length")?.Value as double?;

            // Fallbacks run when "Length" is missing, zero or negative.
            if (length is null || length <= 0.0d)
            {
                // A fallback that finds nothing overwrites the original zero or negative reading
                // with null. So a fabrication cap with no matching dimension returns null rather
                // than 0, while a cap of any other Revit element type keeps its original reading.
                if (FormTypes.IsCap(lengthComputable.FormType))
                {
                    if (lengthComputable.RevitElementType == RevitElementType.FabricationPart)
                    {
                        // Fabrication caps take the first dimension whose lower-cased name
                        // contains "length" or "height", whichever comes first in DimensionModels.
                        length = lengthComputable.DimensionModels.FirstOrDefault(p => p.Name.ToLower().Contains("length") || p.Name.ToLower().Contains("height"))?.Value as double?;
                    }
                    else if (lengthComputable.RevitElementType == RevitElementType.SysQueFamily)
                    {
                        length = lengthComputable.ElementData.ItemProperties.FirstOrDefault(p => p.IsRevitInstanceParameter && p.PropertyName == "Height")?.Value as double?;
                    }
                    else if (lengthComputable.RevitElementType == RevitElementType.QuaretixFamily)
                    {
												length = lengthComputable.ElementData.ItemProperties.FirstOrDefault(p => p.IsRevitInstanceParameter && p.PropertyName == "Height")?.Value as double?;
										}

                }

                else if (lengthComputable.FormType == FormType.Nipple)

                {
                    if (lengthComputable.RevitElementType == RevitElementType.FabricationPart)

                    {
                        length = lengthComputable.DimensionModels.FirstOrDefault(p => p.Name.ToLower().Contains("length"))?.Value as double?;
                    }
                    else if (lengthComputable.RevitElementType == RevitElementType.SysQueFamily)
                    {
                        length = lengthComputable.ElementData.ItemProperties.FirstOrDefault(p => p.IsRevitInstanceParameter && p.PropertyName == "Pipe Length")?.Value as double?;
                    }
                    else if (lengthComputable.RevitElementType == RevitElementType.QuaretixFamily)
                    {
                        length = lengthComputable.ElementData.ItemProperties.FirstOrDefault(p => p.IsRevitInstanceParameter && p.PropertyName == "Pipe Length")?.Value as double?;
                    }
                }
                else if (FormTypes.IsOLetOrTap(lengthComputable.FormType))
                {
                  
                    if (lengthComputable.RevitElementType == RevitElementType.FabricationPart)
                    {
                        length = lengthComputable.DimensionModels.FirstOrDefault(p => p.Name.ToLower().Contains("length"))?.Value as double?;
                    }
                    else if (lengthComputable.RevitElementType == RevitElementType.SysQueFamily)
                    {
                        length = lengthComputable.ElementData.GetProperty(KeyDefs.BuiltInRevit.TakeoffLength_Family)?.Value as double?;
                    }
                    else if (lengthComputable.RevitElementType == RevitElementType.QuaretixFamily)
                    {
                        length = lengthComputable.ElementData.GetProperty(KeyDefs.BuiltInRevit.TakeoffLength_Family)?.Value as double?;
                    }

                }
            }

            // This is lifted addition, so a null length stays null whatever randomsLength is. A
            // zero or negative value kept because no branch matched, such as an elbow with
            // "Length" 0, comes back as that value plus randomsLength.
            return length + randomsLength;
        }
    }
}
