/*
 * Three boolean switches, by material, size and description, for hanger cut total lengths.
 */
namespace ObroLix.Hangers
{
    public class HangerCutsTotalLengthsReportSettings
    {
        public bool TotalByMaterial { get; set; }

        public bool TotalBySize { get; set; }

        public bool TotalByDescription { get; set; }
    }
}
