/*
 * Holds one named value in typed slots plus a text form. Each typed constructor fills its own slot
 * and ValueString, leaving the other slots at their defaults and Name unset.
 */
namespace BradeLia.Data_CAD
{
    public class ExportItem
    {
        public string Name { get; set; }
        public string ValueString { get; set; }

        public string ValueS { get; set; }
        public double ValueD { get; set; }
        public int ValueI { get; set; }
        public bool ValueB { get; set; }

        public ExportItem() { }

        public ExportItem(string value)
        {
            ValueString = value;
            ValueS = value;
        }

        public ExportItem(bool value)
        {
            ValueB = value;
            ValueString = value.ToString();
        }

        public ExportItem(int value)
        {
            ValueI = value;
            ValueString = value.ToString();
        }

        public ExportItem(double value)
        {
            ValueD = value;
            // ToString here follows the current culture, so 1.5 may come out as "1,5".
            ValueString = value.ToString();
        }

    }
}
