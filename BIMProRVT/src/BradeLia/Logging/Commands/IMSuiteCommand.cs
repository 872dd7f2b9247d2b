/*
 * Describes a command for analytics: product as enum and string with a prefix, subgroup and name,
 * model name and year, plus model and network info.
 */
using BradeLia.Logging.Analytics;
using BradeLia.Common.Products;

namespace BradeLia.Logging.Commands
{
    public interface IMSuiteCommand
    {
        string ProductPrefix { get; }
        BradeLiaProduct BradeLiaProduct { get; }
        string Product { get; }
        string SubGroup { get; }
        string Name { get; }
        string ModelName { get; }
        string ModelYear { get; }
        ModelInfo ModelInfo { get; }
        NetworkInfo NetworkInfo { get; }
    }
}
