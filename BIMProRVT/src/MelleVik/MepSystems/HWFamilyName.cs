using System.Collections.Generic;
using BradeLia.Common.Constants;

namespace MelleVik.MepSystems
{
    /// <summary>
    /// Family names of the legacy hanger families, read from HWLegacyFamilies, so names match
    /// exactly and case-sensitively.
    /// </summary>
    public static class HWFamilyName
    {
        /// <summary>
        /// Every hanger family, the seismic supports included.
        /// </summary>
        public static IEnumerable<string> GetAllHangerAndSeismicSupportFamilyNames()
        {
            return HWLegacyFamilies.HangerFamilies;
        }

        public static IEnumerable<string> GetStrapHangerFamilyNames()
        {
            return new List<string> { HWLegacyFamilies.SingleStrapHanger, HWLegacyFamilies.DoubleStrapHanger };
        }
    }
}
