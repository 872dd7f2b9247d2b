/*
 * Holds nine string fields about a model's project; all start null, and nothing here fills or
 * validates them, so any text is accepted.
 */
namespace BradeLia.Logging.Analytics;

public class ModelProjectInfo
{
    public string Name { get; set; }
    public string Number { get; set; }
    public string Status { get; set; }
    public string IssueDate { get; set; }
    public string ClientName { get; set; }
    public string OrganizationName { get; set; }
    public string OrganizationDescription { get; set; }
    public string BuildingName { get; set; }
    public string Address { get; set; }
}
