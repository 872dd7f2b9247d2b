/*
 * Refreshes fabrication-related shared parameters on elements that Revit reports as added or
 * modified in project documents. Run collects both id sets and hands them to UpdateParameters.
 * UpdateParameters runs a fixed series of steps, first over all elements and then over only the
 * FabricationPart ones. For fabrication parts it copies the item custom id, writes a text list of
 * non-zero dimensions formatted with the document's units, and writes length and weight. For
 * ductwork it also writes the material thickness after parsing it back from its display text.
 */
using Autodesk.Revit.DB;
using ObroLix.ProjectManagement;
using BradeLia.Maths.Units;
using BradeLia.Revit;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.PropertyData;
using PropertyDefinitions = BradeLia.Revit.PropertyData.PropertyDefinitions;
using ObroLix.HELPERS.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObroLix.HELPERS.Updaters
{
    internal class SharedParametersFabricationUpdater : DirectShapeFeatureUpdater
    {
        private static readonly List<PropertyDefinitions.Parameters.SharedParameterDefinition> _endPreps = new List<PropertyDefinitions.Parameters.SharedParameterDefinition>
        {
            PropDefs.BIMPro.m_end_prep_1,
            PropDefs.BIMPro.m_end_prep_2,
            PropDefs.BIMPro.m_end_prep_3,
            PropDefs.BIMPro.m_end_prep_4
        };

        public SharedParametersFabricationUpdater(AddInId id) :
            base(id, new Guid("62a05725-17fe-4617-9027-69c411841d89"))
        {
        }

        public static void UpdateParameters(Document doc, IEnumerable<Element> elements)
        {

            UpdateBIMFabParameters(doc, elements);
            UpdateSizeParameter(doc, elements);
            // OfType is lazy, so each step below enumerates the elements again.
            var fabricationParts = elements.OfType<FabricationPart>();
            UpdateCIDParameter(fabricationParts);
            UpdateITMParameter(doc, fabricationParts);
            UpdateLengthWeightParameters(doc, fabricationParts);
            UpdateGaugeAndPartThickness(doc, fabricationParts);
        }

        public override string GetAdditionalInformation()
        {
            return "Shared Parameters Updater: Updates ITM Dimension, Weight, Length and Material Part Gauge and Material Part Thickness for duct only";
        }

        public override ChangePriority GetChangePriority()
        {
            return ChangePriority.Annotations;
        }

        public override string GetUpdaterName()
        {
            return "Shared Parameter Fabrication Updater";
        }

        protected override void Run(UpdaterData data)
        {
            var doc = data.GetDocument();

            if (!doc.IsFamilyDocument)
            {
                var modifiedElements = BradeLia.Revit.Utilities.ElementSelections.GetElements(doc,
                    data.GetModifiedElementIds());
                var addedElements = BradeLia.Revit.Utilities.ElementSelections.GetElements(doc,
                    data.GetAddedElementIds());
                var allElements = modifiedElements.Concat(addedElements);

                UpdateParameters(doc, allElements);
            }
        }

        private static void UpdateBIMFabParameters(Document doc, IEnumerable<Element> elements)
        {
        }

        /// <summary>
        /// Maps each part through the factory's ElementPool indexer and keeps only results that are
        /// BIMProElement_Revit.
        /// </summary>
        private static List<BIMProElement_Revit> GetBIMProElements(IEnumerable<FabricationPart> fabricationParts,
                                                                   FabProObjectFactory factory)
        {
            return fabricationParts
                .Select(part => factory.ElementPool[part])
                .OfType<BIMProElement_Revit>()
                .ToList();
        }

        private static void UpdateCIDParameter(IEnumerable<FabricationPart> fabricationParts)
        {
            if (fabricationParts != null)
            {
                fabricationParts.ToList().ForEach(fabPart =>
                {
                    // Finds the parameter by its definition name and uses the first match; parts
                    // without it are skipped by the null-conditional Set.
                    var itmParameter = fabPart.Parameters.Cast<Parameter>().FirstOrDefault(p => p.Definition.Name == "m_ITM_CID");
                    itmParameter?.Set(fabPart.ItemCustomId);
                });
            }
        }

        private static void UpdateITMParameter(Document doc, IEnumerable<FabricationPart> fabricationParts)
        {
            var items = new Dictionary<ElementProperty, string>();

            foreach (var fp in fabricationParts)
            {
                ElementProperty property = PropDefs.BIMPro.m_ITM_dimensions.GetProperty(fp);
                // Only parts whose dimensions property resolves are given a dimensions string.
                if (property.Property != null)
                {
                    // For example, dimensions {Width: 12", Depth: 8"} become the single string
                    // "Width: 12", Depth: 8"".
                    var dimensions = GetValues(doc, fp).Select((a) => $"{a.Key}: {a.Value}");

                    items.Add(property, string.Join(", ", dimensions));
                }
            }

            // All strings are built before any value is written.
            if (items.Count != 0)
            {
                foreach (var kvp in items)
                {
                    kvp.Key.WriteValue(kvp.Value);
                }
            }
        }

        private static void UpdateLengthWeightParameters(Document doc, IEnumerable<FabricationPart> fabParts)
        {
            foreach (var fp in fabParts)
            {
                var length = fp.GetLength();
                // Length is written only for straights and nipples; every part still gets its
                // weight written below.
                if (fp.IsAStraight() || fp.GetFormType() == BradeLia.Common.Enumerations.FormType.Nipple)
                {
                    if (ShouldAddRandomToLength(fp))
                    {
                        // The random length is read as a number here and added directly; for
                        // example, a length of 10.0 plus a random of 0.5 writes 10.5.
                        var random = Convert.ToDouble(PropDefs.BIMPro.m_random_length.GetProperty(fp).ReadValue());
                        length += random;
                    }
                    PropDefs.BIMPro.m_length.GetProperty(fp).WriteValue(length);
                }

                var weight = fp.GetWeight();
                PropDefs.BIMPro.m_weight.GetProperty(fp).WriteValue(weight);

            }
        }

        private static bool ShouldAddRandomToLength(FabricationPart fabPart)
        {
            return Convert.ToBoolean(PropDefs.BIMPro.m_add_random_to_length.GetProperty(fabPart).ReadValue());
        }

        /// <summary>
        /// Applies only to fabrication ductwork. If the thickness text does not parse, the failure
        /// is logged and nothing is written.
        /// </summary>
        private static void UpdateGaugeAndPartThickness(Document doc, IEnumerable<Element> elements)
        {
            // Only elements in the fabrication ductwork category are considered.
            foreach (var sheetMetalPart in elements.Where(x => ElementIdentification.CategoryEquals(x, BuiltInCategory.OST_FabricationDuctwork)))
            {
                // DisplayValue is the formatted text, so it is parsed back with the document units
                // as a length to get a number in Revit internal units.
                string thicknessText = PropDefs.BuiltInRevit.PartMaterialThickness.GetProperty(sheetMetalPart)?.DisplayValue;
                double parsedThickness = 0.0;
                // A null value or text that does not parse is logged, and that part is skipped.
                if (thicknessText == null || !UnitFormatUtils.TryParse(doc.GetUnits(), SpecTypeId.Length, thicknessText, out parsedThickness))
                {
                    BradeLia.Logging.Log.Instance.Error("Cannot parse material thickness value");
                    continue;
                }
                PropDefs.BIMPro.m_part_material_thickness.GetProperty(sheetMetalPart).WriteValue(parsedThickness);
            }
        }

        private static void UpdateSizeParameter(Document doc, IEnumerable<Element> elements)
        {
            foreach (Element insulationPart in elements)
            {
                string thicknessText = PropDefs.BuiltInRevit.PartMaterialThickness.GetProperty(insulationPart)?.DisplayValue;
                if (!string.IsNullOrEmpty(thicknessText))
                {
                    if (thicknessText.Contains("ø"))
                    {
                        thicknessText = thicknessText.Replace("ø", "");
                    }
                    if (thicknessText.Contains("Ø"))
                    {
                        thicknessText = thicknessText.Replace("Ø", "");
                    }
                }
            }
        }

        /// <summary>
        /// Builds a map from dimension name to formatted text for each non-zero dimension of the
        /// part. The spec used for formatting comes from the dimension's unit type or from
        /// getSpecType, and the display format comes from the document units. A later dimension
        /// with the same name overwrites an earlier one.
        /// </summary>
        private static Dictionary<string, string> GetValues(Document doc, FabricationPart fp)
        {
            var values = new Dictionary<string, string>();
            var units = doc.GetUnits();

            var category = fp.Category.BuiltInCategory;

            foreach (var dim in fp.GetDimensions())
            {
                double value = fp.GetDimensionValue(dim);
                if (!isZeroValue(value))
                {
                    // The Angle unit type takes priority; otherwise the spec depends on the
                    // dimension type and the part's category.
                    var specType = dim.UnitType == FabricationDimensionUnitType.Angle ? SpecTypeId.Angle :
                                                    getSpecType(dim.Type, category);

                    var formatOptions = units.GetFormatOptions(specType);

                    var valueOptions = new FormatValueOptions();
                    valueOptions.SetFormatOptions(formatOptions);

                    values[dim.Name] = UnitFormatUtils.Format(units, specType, value, false, valueOptions);
                }
            }
            return values;
        }

        private static bool isZeroValue(double value)
        {
            // This is exact equality, so very small non-zero values are still listed.
            return value == 0;
        }

        /// <summary>
        /// Primary, width and height dimensions are formatted as pipe sizes on pipework and as duct
        /// sizes in any other category. Angle dimensions use the angle spec, and every other
        /// dimension type falls back to plain length.
        /// </summary>
        private static ForgeTypeId getSpecType(FabricationDimensionType fabricationUnitType, BuiltInCategory category)
        {
            switch (fabricationUnitType)
            {
                case FabricationDimensionType.Primary:
                case FabricationDimensionType.Width:
                case FabricationDimensionType.Height:
                    {
                        if (category == BuiltInCategory.OST_FabricationPipework)
                        {
                            return SpecTypeId.PipeSize;
                        }
                        else
                        {
                            return SpecTypeId.DuctSize;
                        }
                    }
                case FabricationDimensionType.Angle:
                    {
                        return SpecTypeId.Angle;
                    }
                default:
                    {
                        return SpecTypeId.Length;
                    }
            }
        }
    }
}
