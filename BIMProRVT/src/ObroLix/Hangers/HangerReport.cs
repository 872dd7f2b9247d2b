/*
 * Holds hanger report data and the report form's settings, with each settings section created up
 * front so a new instance has none left null.
 */
using ObroLix.HELPERS.Extensions;
using BradeLia.Data;
using BradeLia.Logging;
using BradeLia.XMLSettings;
using System.Collections.Generic;

namespace ObroLix.Hangers
{
    internal class HangerReport
    {
        public List<BradeLia.Data.Hanger> Report { get; set; }

        public HangerReport()
        {
            Report = new List<BradeLia.Data.Hanger>();
        }
    }

    /// <summary>
    /// Settings sections for hanger, rod and bearer, and cut total length reports, with a version.
    /// </summary>
    public class HangerReportFormSettings : ISettingsXML
    {
        public BRADELIA_Version SettingsVersion { get; set; }
        public HangerReportSettings HangerReportSettings { get; set; } = new HangerReportSettings();
        
        public HangerRodAndBearerReportSettings HangerRodAndBearerReportSettings { get; set; } = new HangerRodAndBearerReportSettings();
        
        public HangerCutsTotalLengthsReportSettings HangerGrandTotalLengthsReportSettings { get; set; } = new HangerCutsTotalLengthsReportSettings();
    }
}
