using System;
using System.Linq;

namespace ZalraVel.Hangers
{
    public static class HangerUtilities
    {
        /// <summary>
        /// Words that mark a hanger whose bearer can carry several runs.
        /// </summary>
        private static readonly string[] _multiRunWords = { "trapeze", "bearer", "strut" };

        /// <summary>
        /// True when the hanger name (a fabrication button name, a family name, or "family: type")
        /// names a trapeze, bearer or strut hanger, or a BRATERIO trapeze family (RT-01 to RT-05).
        /// Case is ignored; a null or blank name gives false.
        /// </summary>
        public static bool CanSupportMultiRun(string hangerName)
        {
            if (string.IsNullOrWhiteSpace(hangerName)) return false;

            return _multiRunWords.Any(x => hangerName.IndexOf(x, StringComparison.OrdinalIgnoreCase) >= 0)
                || hangerName.StartsWith("BRATERIO RT", StringComparison.OrdinalIgnoreCase);
        }
    }
}
