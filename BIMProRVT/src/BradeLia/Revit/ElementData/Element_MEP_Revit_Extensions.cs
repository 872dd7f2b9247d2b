/*
 * Converts Revit elements into Element_MEP_Revit wrappers and derives short text keys from them: a
 * category enum name, material and service abbreviations, and a content key. The key and
 * abbreviation methods read the wrapper's lazy properties, so calling them triggers the
 * element-data or family-name loads.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Plumbing;
using Elements;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Elements;
using BradeLia.Geometry;
using BradeLia.Maths.Vectors;
using Creation;
using BradeLia.Revit.ElementData;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.VectorMath;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace BradeLia.Revit.ElementData
{
    internal static class Element_MEP_Revit_Extensions
    {
        #region Parameter Naming Convention
        internal static string GetCategoryName(this Element element)
        {
            // The category id is cast to BuiltInCategory, and an id that is not in the enum prints
            // as its number. A null element or category, an invalid id, or -1 gives an empty
            // string.
            return (element != null
                && element.Category != null
                && (element.Category.Id != ElementId.InvalidElementId)
                && (element.Category.Id.GetValue_Integer() != -1)) ?

                ((BuiltInCategory)element.Category.Id.GetValue_Integer()
                ).ToString() : string.Empty;
        }

        internal static string GetMaterialAbbreviation(this Element_MEP_Revit element)
        {
            string materialName = element.Material.Name;

            if (string.IsNullOrWhiteSpace(materialName)) return string.Empty;

            // Example: "Carbon Steel 40" loses its digits to become "Carbon Steel ", then splits
            // into "Carbon" and "Steel" for the initials "CS". The digits "40" are appended,
            // giving "CS40".
            string mat = string.Join("",
                materialName.ToList()
                .Where(c => !char.IsDigit(c)).ToList()
                );

            string text = string.Empty;
            var words = mat.Split(new string[] { "-", " ", "-", "_" }, System.StringSplitOptions.RemoveEmptyEntries);

            foreach (string word in words)
            {
                text += word[0];
            }

            string numbers = string.Empty;

            // All digits are gathered in order from the whole name, wherever they occur, and
            // appended after the initials.
            foreach (char c in materialName)
            {
                if (char.IsDigit(c)) numbers += c;
            }

            return (text + numbers).ToUpper();
        }

        internal static string GetServiceAbbreviation(this Element_MEP_Revit element)
        {
            // Fabrication parts use the raw value of their service abbreviation, while other
            // elements use the display value of the system abbreviation. A missing property yields
            // an empty string.
            return element.Element is FabricationPart ?
                element.ElementData.GetProperty(KeyDefs.Class.FabPart.ServiceAbbreviation)?.Value?.ToString() ?? string.Empty :
                element.ElementData.GetProperty(KeyDefs.BuiltInRevit.SystemAbbreviation)?.DisplayValue ?? string.Empty;
        }

        internal static string GetMEPContent_Key(this Element_MEP_Revit mepElem)
        {
            var element = mepElem.Element;

            switch (element)
            {
                case FabricationPart fabPart:
                    // Fabrication parts key on ItemCustomId and family name, family instances on
                    // category, family and type names, and anything else gives null.
                    return $"{fabPart.ItemCustomId}-{mepElem.FamilyName}";

                case FamilyInstance fi:
                    return $"{fi.Category.Name}-{mepElem.FamilyName}-{fi.Symbol.Name}";
                default: return null;
            }
        }
        #endregion

        /// <summary>
        /// Every element gets its own wrapper, and all of them share the given pool.
        /// </summary>
        internal static List<Element_MEP_Revit> AsElement_GalriNix_Revit(this IEnumerable<Element> elements, MEPElementPool mepElementPool)
        {
            return elements.Select(x => x.AsElement_MEP_Revit(mepElementPool)).ToList();
        }

        internal static Element_MEP_Revit AsElement_MEP_Revit(this Element element, MEPElementPool mepElementPool)
        {
            return new Element_MEP_Revit(element, mepElementPool);
        }

        internal static bool AnyOpenConnectors(this Element_MEP_Revit element)
        {
            // Reading Connectors forces the lazy connector build. An element with no connectors
            // returns false.
            foreach (IConnector connector in element.Connectors)
            {
                if (!connector.IsConnected)
                    return true;
            }

            return false;
        }
    }
}
