namespace ObroLix.ProjectManagement.Views
{
    /// <summary>
    /// One spool as uploaded to, or read back from, the FAB server: its drawing id, job and
    /// package, files, and the server's tracking values.
    /// </summary>
    public class SpoolView
    {
        public int? Id { get; set; }
        public string SpoolName { get; set; }
        public string OriginalName { get; set; }
        public string Area { get; set; }
        public string PdfPath { get; set; }
        public string MajPath { get; set; }

        public string JobId { get; set; }
        public int? PackageId { get; set; }
        public string PackageName { get; set; }
        public string DueDate { get; set; }
        public int? FlowId { get; set; }

        public int? WorkFlowId { get; set; }
        public string WorkFlowName { get; set; }
        public string Status { get; set; }
        public string PercentComplete { get; set; }
        public string HoursLeft { get; set; }
        public string FpBudget { get; set; }
        public string FabCompletedOn { get; set; }
        public string EstimatedTimeLeft { get; set; }
        public int? WorkItemsCount { get; set; }
    }
}
