/*
 * A plain property bag that describes a button by code, name and id, along with the tab and
 * template it belongs to; nothing links or checks these fields.
 */
namespace BradeLia.Data_CAD
{
    public class ServiceButtonModel
    {
        public string ButtonCode { get; set; }
        public string Name { get; set; }
        public int Id { get; set; }
        public string ServiceTabName { get; set; }
        public int ServiceTabId { get; set; }
        public int ServiceTemplateId { get; set; }
        public string ServiceTemplateInfo { get; set; }
        public string ServiceTemplateGroup { get; set; }
        public string ServiceTemplateName { get; set; }

        public ServiceButtonModel() { }
    }
}
