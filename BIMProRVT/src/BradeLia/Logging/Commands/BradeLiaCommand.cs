/*
 * Describes one command for logging: its product, naming fields, model and network details, and
 * free-form extra properties.
 */
using BradeLia.Common.Products;
using BradeLia.Logging.Analytics;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Net.NetworkInformation;
namespace BradeLia.Logging.Commands;

public class BradeLiaCommand : IMSuiteCommand
{
    public BradeLiaProduct BradeLiaProduct { get; }
    /// <summary>
    /// Both names are read through BradeLiaProduct on every access, so they throw if the product is
    /// null.
    /// </summary>
    public string ProductPrefix => BradeLiaProduct.Prefix;
    public string Product => BradeLiaProduct.Name;
    public string SubGroup { get; set; }
    public string Name { get; set; }
    public string ModelName { get; set; }
    public string ModelYear { get; set; }
    public ModelInfo ModelInfo { get; set; }
    public NetworkInfo NetworkInfo { get; set; }
	public Dictionary<string,object> AdditionalProperties { get; set; }

    /// <summary>
    /// Chains to the parameterless constructor, then sets the product, which has no setter and so
    /// stays fixed.
    /// </summary>
    public BradeLiaCommand(BradeLiaProduct product) : this()
    {
        BradeLiaProduct = product;
    }
    BradeLiaCommand()
    {

    }
}
