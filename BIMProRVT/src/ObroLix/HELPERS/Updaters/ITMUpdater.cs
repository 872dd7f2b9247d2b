/*
 * Writes a readable summary of each fabrication part's nonzero ITM dimensions into a property
 * whenever Revit reports parts as added or modified. Execute merges the modified and added
 * elements, keeps only FabricationPart instances and passes them to UpdateITMParameter. That
 * method builds each part's "name: value" list from GetValues and writes all results together in
 * one transaction. GetValues formats every dimension with the document's units, using getSpecType
 * to choose the unit spec.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using static BradeLia.Revit.PropertyData.PropDefs.BIMPro;

namespace ObroLix.HELPERS.Updaters
{

    class ITMUpdater : IUpdater
    {
        private UpdaterId updaterId;

        public ITMUpdater(AddInId id)
        {
            // The GUID and the add-in id together form this updater's identity, so changing the
            // GUID makes it a different updater to Revit.
            updaterId = new UpdaterId(id, new Guid("62a05725-17fe-4617-9027-69c411841d89"));
        }

        public void Execute(UpdaterData data)
        {
            var document = data.GetDocument();

            var changedElements = document.GetElements(data.GetModifiedElementIds());
            var newElements = document.GetElements(data.GetAddedElementIds());

            IEnumerable<FabricationPart> fabricationParts = changedElements.Concat(newElements).OfType<FabricationPart>();

            UpdateITMParameter(document, fabricationParts);
        }

        public static void UpdateITMParameter(Document doc, IEnumerable<FabricationPart> fabricationParts)
        {
            var propertiesToUpdate = new Dictionary<ElementProperty, string>();

            foreach (FabricationPart fp in fabricationParts)
            {
                var ep = m_ITM_dimensions.GetProperty(fp);
                // Parts that lack the target property are skipped and get no write.
                if (ep.Property != null)
                {
                    // For example, Width 300 and Depth 200 in millimetre units give "Width: 300
                    // mm, Depth: 200 mm"; zero dimensions are already dropped by GetValues.
                    var itmDimensions = GetValues(doc, fp).Select(a => a.Key + ": " + a.Value);
                    propertiesToUpdate.Add(ep, string.Join(", ", itmDimensions));
                }
            }

            // Values are collected first, and a transaction is opened only when at least one write
            // is pending.
            if (propertiesToUpdate.Count != 0)
            {
                TransactionUtils.WrapInTransaction(doc, () =>
                {
                    foreach (var kvp in propertiesToUpdate)
                    {
                        kvp.Key.WriteValue(kvp.Value, false);
                    }
                }, "Update ITM parameter");
            }
        }

        public string GetAdditionalInformation()
        {
            return "ITM Updater example: updates m_ITM_dimensions parameter with ITM dimentions";
        }

        public ChangePriority GetChangePriority()
        {
            return ChangePriority.FabricationPart;
        }

        public UpdaterId GetUpdaterId()
        {
            return updaterId;
        }

        public string GetUpdaterName()
        {
            return "ITM Updater";
        }

        public static Dictionary<string, string> GetValues(Document doc, FabricationPart fp)
        {
            var itmDimensions = new Dictionary<string, string>();
            Units units = doc.GetUnits();
            // The category decides whether diameter dimensions are formatted as pipe sizes or duct
            // sizes.
            var category = fp.Category.BuiltInCategory;

            foreach (FabricationDimensionDefinition itmDimensionDefinition in fp.GetDimensions())
            {
                double value = fp.GetDimensionValue(itmDimensionDefinition);
                // Only an exact zero is skipped; very small nonzero values are still listed.
                if (isZeroValue(value))
                {
                    continue;
                }

                // An angle unit type takes precedence over the dimension type, so such values are
                // always formatted as angles.
                var specType = itmDimensionDefinition.UnitType == FabricationDimensionUnitType.Angle
                    ? SpecTypeId.Angle
                    : getSpecType(itmDimensionDefinition.Type, category);

                FormatOptions fo = units.GetFormatOptions(specType);
                var fvo = new FormatValueOptions();
                fvo.SetFormatOptions(fo);
                // Passing false requests display formatting rather than editing format; a repeated
                // dimension name overwrites the earlier entry.
                itmDimensions[itmDimensionDefinition.Name] = UnitFormatUtils.Format(units, specType, value, false, fvo);
            }
            return itmDimensions;
        }

        private static bool isZeroValue(double value)
        {
            return value == 0;
        }

        private static ForgeTypeId getSpecType(FabricationDimensionType fabricationUnitType, BuiltInCategory category)
        {
            // A diameter on OST_FabricationPipework maps to PipeSize, a diameter on any other
            // category maps to DuctSize, and every type other than diameter or angle falls through
            // to Length.
            if (fabricationUnitType == FabricationDimensionType.Diameter || fabricationUnitType == FabricationDimensionType.HorizontalDiameter || fabricationUnitType == FabricationDimensionType.VericalDiameter)
            {
                if(category == BuiltInCategory.OST_FabricationPipework)
                {
                    return SpecTypeId.PipeSize;
                }
                return SpecTypeId.DuctSize;
            }
            else if (fabricationUnitType == FabricationDimensionType.Angle)
            {
                return SpecTypeId.Angle;
            }
            return SpecTypeId.Length;
        }
    }
}
