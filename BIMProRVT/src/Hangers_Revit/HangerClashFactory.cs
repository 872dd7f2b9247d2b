/*
 * Builds a HangerClash record from a hanger and the elements clashing with it: integer ids, a
 * display name and mark for the hanger, and a count of clashing elements per family-and-type name.
 */
using ObroLix.Hangers;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using BradeLia.Revit.Extensions;
using ObroLix.HELPERS.Extensions;

namespace Hangers_Revit
{
    public static class HangerClashFactory
    {
        public static HangerClash Create(Element hanger, List<Element> clashingElements)
        {
            var clash = new HangerClash();
            // A null hanger gets id 0, and its name and mark fall back to empty strings.
            clash.HangerId = hanger == null ? 0 : hanger.Id.GetValue_Integer();

            clash.ClashingElementIds = clashingElements == null || clashingElements.Count == 0
                ? new List<int>()
                : clashingElements.Select(p => p.Id.GetValue_Integer()).ToList();
            
            // Check if Hanger is DirectShape
            if (hanger is DirectShape)
            {
                var ds = hanger as DirectShape;
                // Direct shapes read only the hanger-name parameter and carry no mark.
                clash.HangerName = ds.get_Parameter(BradeLia.Revit.PropertyData.PropDefs.BIMPro.m_hanger_name.Guid)?.AsString() ?? string.Empty;
                clash.Mark = string.Empty;
            }
            else
            {
                // The name falls back in order: PrefabID parameter, then the FP hanger name value,
                // then the family-and-type text, then empty.
                clash.HangerName = hanger?.LookupParameter(MelleVik.MepSystems.ParameterName.PrefabID)?.AsString() 
                    ?? hanger?.GetValue_String(BradeLia.Data.KeyDefs.BIMPro.FpHangerName.GUID)
                    ?? hanger?.get_Parameter(BuiltInParameter.ELEM_FAMILY_AND_TYPE_PARAM)?.AsValueString()
                    ?? string.Empty;

                clash.Mark = hanger?.GetValue_String(BradeLia.Data.KeyDefs.BIMPro.FpTagNumber.GUID) ?? string.Empty;
            }

            if (clashingElements.Any())
            {
                // Groups by family-and-type name, so three elements of one type become a single
                // detail with count 3.
                var hangerClashDetails = clashingElements.GroupBy(p => p.get_Parameter(BuiltInParameter.ELEM_FAMILY_AND_TYPE_PARAM)?.AsValueString());
                if (hangerClashDetails.Any())
                {
                    foreach (var item in hangerClashDetails)
                    {
                        // Elements with no family-and-type value group under a null key and are
                        // left out.
                        if (!string.IsNullOrEmpty(item.Key))
                        {
                            clash.ClashingElementDetails.Add(new ClashDetail(item.Key, item.Count()));
                        }
                    }
                }
            }
            return clash;
        }
    }
}
