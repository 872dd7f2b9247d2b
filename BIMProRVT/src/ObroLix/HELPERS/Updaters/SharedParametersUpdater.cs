/*
 * Keeps shared parameters of fabrication parts in step with the model. As a Revit updater it
 * gathers the added and modified elements of a change and keeps only the fabrication parts.
 * UpdateParameters then runs three passes in order: a dimension summary text built by GetValues;
 * length (optionally plus a random offset stored on the part) and weight; and, for ductwork only,
 * the material thickness parsed from its displayed value. The part sequence is lazy, so each pass
 * enumerates and filters it again. A transaction group wraps the passes only when the document is
 * not already modifiable.
 */
using Autodesk.Revit.DB;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using BradeLia.Revit.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObroLix.HELPERS.Updaters
{
    /// <summary>
    /// updates shared parameters ITM Dimensions, ElementWeight, ElementLength
    /// </summary>
    class SharedParametersUpdater : IUpdater
    {
        /// <summary>
        /// Identity Revit uses to register and trigger this updater; built from the add-in id and a
        /// fixed GUID, so it is the same in every session.
        /// </summary>
        UpdaterId updaterId;

        public SharedParametersUpdater(AddInId id)
        {
            updaterId = new UpdaterId(id, new Guid("62A05725-17FE-4617-9027-69C411841D89"));
        }

        public void Execute(UpdaterData data)
        {
            //Grabbing the document.
            Document doc = data.GetDocument();

            //Grabbing elements that was changed.
            List<Element> modifiedElements = ElementSelections.GetElements(doc, data.GetModifiedElementIds(), false);
            // Added ids are read as well as modified ones, so a newly placed part gets its values
            // in the same change.
            List<Element> addedElements = ElementSelections.GetElements(doc, data.GetAddedElementIds(), false);
            // Concat and OfType run lazily, so these elements are filtered again by each of the
            // three passes.
            var fabParts = modifiedElements
                .Concat(addedElements)
                .OfType<FabricationPart>();

            UpdateParameters(doc, fabParts);
        }

        public static void UpdateParameters(Document doc, IEnumerable<FabricationPart> fabParts)
        {
            // When the document is already modifiable, as during an updater's Execute, no group is
            // started and the passes run inside the current transaction.
            using (TransactionGroup tg = new TransactionGroup(doc, "Shared parameters update transaction group"))
            {
                if (!doc.IsModifiable)
                {
                    tg.Start();
                }

                UpdateITMParameter(doc, fabParts);

                UpdateLengthWeightParameters(doc, fabParts);

                UpdateGaugeAndPartThickness(doc, fabParts);

                // Assimilate merges whatever ran inside the group into one undo item. It is
                // skipped when the group was never started.
                if (tg.HasStarted())
                {
                    tg.Assimilate();
                }
            }
        }

        /// <summary>
        /// Every text is built before any is written. Parts whose ITM dimensions property has no
        /// backing Property are skipped.
        /// </summary>
        public static void UpdateITMParameter(Document doc, IEnumerable<FabricationPart> fabricationParts)
        {
            
            Dictionary<ElementProperty, string> updateValue = new Dictionary<ElementProperty, string>();
            foreach (FabricationPart fp in fabricationParts)
            {
                var prop = PropDefs.BIMPro.m_ITM_dimensions.GetProperty(fp);
                if (prop.Property != null)
                {
                    // Gives pairs such as "Width: 12" and "Depth: 8", joined below into "Width:
                    // 12, Depth: 8"; a part with only zero dimensions gets an empty string.
                    var dimValues = GetValues(doc, fp)
                    .Select(pair => pair.Key + ": " + pair.Value);
                    updateValue.Add(prop, string.Join(", ", dimValues));
                }
            }

            if (updateValue.Count != 0)
            {
                foreach (KeyValuePair<ElementProperty, string> pair in updateValue)
                {
                    pair.Key.WriteValue(pair.Value, false);
                }
            }
        }

        /// <summary>
        /// Length comes from the part's geometry and weight is written as read. When the part's
        /// add-random flag is set, the value in its random-length property is added first, so 10.0
        /// plus 0.5 is stored as 10.5.
        /// </summary>
        public static void UpdateLengthWeightParameters(Document doc, IEnumerable<FabricationPart> fabricationParts)
        {
            foreach (FabricationPart fabPart in fabricationParts)
            {
                double length = ElementUtils.GetLength(fabPart);
                if (ShouldAddRandomToLength(fabPart))
                {
                    double random = Convert.ToDouble(PropDefs.BIMPro.m_random_length.GetProperty(fabPart).ReadValue(false));
                    length += random;
                }
                double weight = ElementUtils.GetWeight(fabPart);
                PropDefs.BIMPro.m_length.GetProperty(fabPart).WriteValue(length, false);
                PropDefs.BIMPro.m_weight.GetProperty(fabPart).WriteValue(weight, false);
            }
        }

        private static bool ShouldAddRandomToLength(FabricationPart fabPart)
        {
            // Convert.ToBoolean turns a null value into false, so a part without the flag gets its
            // plain length.
            return Convert.ToBoolean(PropDefs.BIMPro.m_add_random_to_length.GetProperty(fabPart).ReadValue(false));
        }

        public static void UpdateGaugeAndPartThickness(Document doc, IEnumerable<FabricationPart> fabricationParts)
        {
            // Only parts in the fabrication ductwork category are handled here; pipework and other
            // parts keep their thickness value.
            IEnumerable<FabricationPart> ductFabParts = fabricationParts.Where(x => ElementIdentification.CategoryEquals(x, BuiltInCategory.OST_FabricationDuctwork));

            foreach (FabricationPart part in ductFabParts)
            {
                // The null-conditional yields null when the property is not found, and the check
                // below treats that like an unparsable value.
                var materialThicknessString = PropDefs.BuiltInRevit.PartMaterialThickness.GetProperty(part)?.DisplayValue;

                double materialThickness = 0.0;
                // The displayed value carries the document's length units and is read back in
                // them. When parsing fails, nothing is written and the stored value stays.
                if (materialThicknessString == null || !UnitFormatUtils.TryParse(doc.GetUnits(), SpecTypeId.Length, materialThicknessString, out materialThickness))
                {
                    // The part is skipped and the loop goes on, so one bad value does not stop the
                    // other parts.
                    BradeLia.Logging.Log.Instance.Error("Cannot parse material thickness value");
                    continue;
                }

                // TryParse returns the number in Revit's internal length units, so it is written
                // without conversion.
                PropDefs.BIMPro.m_part_material_thickness.GetProperty(part).WriteValue(materialThickness, false);
            }
        }

        public string GetAdditionalInformation()
        {
            return "Shared Parameters Updater: Updates ITM Dimension, Weight, Length and Material Part Gauge and Material Part Thickness for duct only";
        }

        public ChangePriority GetChangePriority()
        {
            return ChangePriority.Annotations;
        }

        public UpdaterId GetUpdaterId()
        {
            return updaterId;
        }

        public string GetUpdaterName()
        {
            return "Shared Parameter Updater";
        }

        /// <summary>
        /// Maps each dimension name to its value, formatted with the document's format options for
        /// the matching spec. Angle-unit dimensions always use the angle spec. Every other
        /// dimension gets its spec from getSpecType, based on the dimension type and the part's
        /// category. A later dimension with the same name overwrites the earlier entry.
        /// </summary>
        public static Dictionary<string, string> GetValues(Document doc, FabricationPart fp)
        {
            Dictionary<string, string> map = new Dictionary<string, string>();
            Units units = doc.GetUnits();
            BuiltInCategory cat = fp.Category.BuiltInCategory;
            foreach (FabricationDimensionDefinition def in fp.GetDimensions())
            {
                double value = fp.GetDimensionValue(def);
                // Only an exact 0.0 is left out; a tiny non-zero value such as 1e-12 is still
                // formatted.
                if (isZeroValue(value))
                {
                    continue;
                }

                ForgeTypeId st = def.UnitType == FabricationDimensionUnitType.Angle ?
                    SpecTypeId.Angle : getSpecType(def.Type, cat);
                FormatOptions fo = units.GetFormatOptions(st);
                FormatValueOptions fvo = new FormatValueOptions();
                fvo.SetFormatOptions(fo);
                // The false argument asks for the display form rather than the form used for
                // editing.
                var formattedValue = UnitFormatUtils.Format(units, st, value, false, fvo);
                map[def.Name] = formattedValue;
            }

            return map;
        }

        private static bool isZeroValue(double value)
        {
            return value == 0.0;
        }

        /// <summary>
        /// Height, width and diameter format as pipe size for pipework and as duct size for any
        /// other category. Angle types use the angle spec, and all other types fall back to plain
        /// length.
        /// </summary>
        private static ForgeTypeId getSpecType(FabricationDimensionType fabricationUnitType, BuiltInCategory category)
        {
            switch (fabricationUnitType)
            {
                case FabricationDimensionType.Height:
                case FabricationDimensionType.Width:
                case FabricationDimensionType.Diameter:
                    return category == BuiltInCategory.OST_FabricationPipework ?
                        SpecTypeId.PipeSize :
                        SpecTypeId.DuctSize;
                case FabricationDimensionType.Angle:
                    return SpecTypeId.Angle;
                default:
                    return
                        SpecTypeId.Length;
            }
        }
    }
}
