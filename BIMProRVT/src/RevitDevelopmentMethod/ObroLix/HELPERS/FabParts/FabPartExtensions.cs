/*
 * Turns Revit fabrication data into plain model objects: one extension builds a custom-data entry
 * for a fabrication part, the other describes an ancillary usage. Both read names and types from
 * the document's FabricationConfiguration. Both rewrite text so that an inch mark becomes " in"
 * and either slashed-o character becomes " dia" before the string goes into the model.
 */
using PriraFen.Data;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Fabrication;
using BradeLia.Data;
using System;
using System.Linq;

namespace RevitDevelopmentMethod.ObroLix.HELPERS.FabParts
{
    public static class CustomDataModelExtensions
    {
        /// <summary>
        /// Looks up the name and data type for the id in the configuration, then reads the part's
        /// value according to that type. A part with no data for the id still yields a model, with
        /// a null Value.
        /// </summary>
        public static CustomDataModel CreateCustomDataModel(this FabricationPart part, int customDataId)
        {
            var config = FabricationConfiguration.GetFabricationConfiguration(part.Document);

            // Returns null when the document has no fabrication configuration, so callers must
            // handle a missing model.
            if (config == null || part == null)
            {
                return null;
            }

            string name = string.Empty;
            try
            {
                name = config.GetPartCustomDataName(customDataId);
            }
            catch (Exception)
            {
                // A failed name lookup means the id is unusable here: the exception is swallowed
                // and no model is built.
                return null;
            }

            FabricationCustomDataType type = config.GetPartCustomDataType(customDataId);

            object value = null;
            if (part.HasCustomData(customDataId))
            {
                switch (type)
                {
                    case FabricationCustomDataType.Integer:
                        value = part.GetPartCustomDataInteger(customDataId);
                        break;
                    case FabricationCustomDataType.Text:
                        string tmpValue = part.GetPartCustomDataText(customDataId);
                        // Normalizes the text, so `4"` becomes "4 in" and "Ø100" becomes "
                        // dia100"; the replacement keeps its leading space.
                        if (tmpValue.Contains("\""))
                        {
                            tmpValue = tmpValue.Replace("\"", " in");
                        }

                        if (tmpValue.Contains("ø"))
                        {
                            tmpValue = tmpValue.Replace("ø", " dia");
                        }

                        if (tmpValue.Contains("Ø"))
                        {
                            tmpValue = tmpValue.Replace("Ø", " dia");
                        }

                        value = tmpValue;
                        break;
                    case FabricationCustomDataType.Real:
                        value = part.GetPartCustomDataReal(customDataId);
                        break;
                    // Reached only when the part has data of a type other than Integer, Text or
                    // Real; such entries give null instead of a model.
                    default:
                        return null;
                }
            }

            // Text values pass through as strings, while integers and reals are formatted with
            // ToString, so a Real of 2.5 becomes "2.5" under the current culture.
            string valueText = value != null ? value as string ?? value.ToString() : null;

            return new CustomDataModel() { Id = customDataId, DataType = type.ToString(), Name = name, Value = valueText };
        }
    }

    public static class AncillaryModelExtensions
    {
        #region Internal Methods

        /// <summary>
        /// Returns null without a configuration or usage. Otherwise it resolves the ancillary's
        /// name and group by its id and applies the same inch and diameter rewrites as the
        /// custom-data text. It copies the usage's sizes, product code and quantity, and turns both
        /// enums into their names.
        /// </summary>
        internal static AncillaryModel CreateAncillaryModel(this FabricationAncillaryUsage ancillary, FabricationConfiguration config)
        {
            if (config == null || ancillary == null)
            {
                return null;
            }

            string name = config.GetAncillaryName(ancillary.AncillaryId);
            if (name.Contains("\""))
            {
                name = name.Replace("\"", " in");
            }

            if (name.Contains("ø"))
            {
                name = name.Replace("ø", " dia");
            }

            if (name.Contains("Ø"))
            {
                name = name.Replace("Ø", " dia");
            }

            string group = config.GetAncillaryGroup(ancillary.AncillaryId);
            if (group.Contains("\""))
            {
                group = group.Replace("\"", " in");
            }

            if (group.Contains("ø"))
            {
                group = group.Replace("ø", " dia");
            }

            if (group.Contains("Ø"))
            {
                group = group.Replace("Ø", " dia");
            }

            return new AncillaryModel()
            {
                Depth = ancillary.AncillaryDepth,
                AncillaryId = ancillary.AncillaryId,
                WidthOrDiameter = ancillary.AncillaryWidthOrDiameter,
                Length = ancillary.Length,
                ProductCode = ancillary.ProductCode,
                Quantity = ancillary.Quantity,
                Type = ancillary.Type.ToString(),
                UsageType = ancillary.UsageType.ToString(),
                Name = name,
                Group = group
            };
        }

        #endregion
    }
}
