/*
 * A plain data record for one ancillary line of an item: its length, quantity, depth, width or
 * diameter, and three descriptive strings.
 */
namespace BradeLia.Data_CAD
{
    public class AncillaryModel
    {
        public double Length { get; set; }
        public double Qty { get; set; }
        public double Depth { get; set; }
        public double WidthOrDiameter { get; set; }
        public string UsageType { get; set; }
        public string AncillaryType { get; set; }
        public string AncillaryProductCode { get; set; }
    }
}
