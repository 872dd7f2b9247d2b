using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Logging;

namespace BradeLia.Revit.Data
{
    /// <summary>
    /// Reads the fabrication configuration behind fabrication parts: family names, services, the
    /// service palette (group) that holds the hangers, and the custom data of the configuration.
    /// </summary>
    internal static class FabricationParts
    {
        /// <summary>
        /// The family name of the part's fabrication part type; an empty string when the type cannot be read.
        /// </summary>
        public static string GetFabPartFamilyName(this FabricationPart part)
        {
            var partType = part?.Document?.GetElement(part.GetTypeId()) as FabricationPartType;
            return partType?.FamilyName ?? string.Empty;
        }

        /// <summary>
        /// The ids of all the part custom data the configuration defines; an empty list when the
        /// configuration cannot give them.
        /// </summary>
        public static List<int> GetAllPartCustomData_Safe(this FabricationConfiguration configuration)
        {
            try
            {
                return configuration?.GetAllPartCustomData()?.ToList() ?? new List<int>();
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                return new List<int>();
            }
        }

        /// <summary>
        /// The loaded service the part belongs to, or null.
        /// </summary>
        public static FabricationService GetCurrentService(this FabricationPart part)
        {
            return part == null ? null : GetFabricationService(part, part.Document);
        }

        public static FabricationService GetFabricationService(FabricationPart part, Document doc)
        {
            var configuration = doc == null ? null : FabricationConfiguration.GetFabricationConfiguration(doc);
            return configuration?.GetAllLoadedServices().FirstOrDefault(service => service.ServiceId == part.ServiceId);
        }

        /// <summary>
        /// The index of the first palette (service group) of the service that holds a hanger button; -1 when none does.
        /// </summary>
        public static int GetFabricationHangerServiceGroupIndex(FabricationService service, Document doc)
        {
            if (service == null)
            {
                return -1;
            }

            for (int palette = 0; palette < service.PaletteCount; palette++)
            {
                for (int button = 0; button < service.GetButtonCount(palette); button++)
                {
                    if (service.GetButton(palette, button)?.IsAHanger == true)
                    {
                        return palette;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// The name of the service palette (group) that holds the hangers; an empty string when there is none.
        /// </summary>
        public static string GetFabricationServiceGroupName(FabricationService service, Document doc)
        {
            var index = GetFabricationHangerServiceGroupIndex(service, doc);
            return index < 0 ? string.Empty : service.GetPaletteName(index);
        }
    }
}
