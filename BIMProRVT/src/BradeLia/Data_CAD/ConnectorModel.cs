/*
 * A plain data record for one connector of an item. It holds lock and usage flags, gasket
 * allowance, an index, a coordinate kept as text, and descriptive info fields such as type, sex,
 * domain and owner.
 */
namespace BradeLia.Data_CAD
{
    public class ConnectorModel
    {
        public double GasketAllowance { get; set; }
        public bool IsUsed { get; set; }
        public bool IsNone { get; set; }
        public bool IsLocked { get; set; }
        public string InfoLibraryType { get; set; }
        public string InfoDomainType { get; set; }
        public string InfoSex { get; set; }
        public string InfoConnectivity { get; set; }
        public string InfoType { get; set; }
        public string Coordinate { get; set; }
        public int Index { get; set; }
        public string InfoName { get; set; }
        public string InfoGroup { get; set; }
        public int InfoId { get; set; }
        public string InfoSource { get; set; }
        public bool InfoIsOwned { get; set; }
        public string InfoOwnerInformation { get; set; }
    }
}
