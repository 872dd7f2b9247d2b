/*
 * Describes an event-handler action in the same shape as a command, carrying a name, model
 * details, optional network info and a product. This lets it be used wherever an IMSuiteCommand is
 * accepted, such as LogEnvironmentData.Command. All values are fixed at construction.
 */
using BradeLia.Common.Products;
using BradeLia.Logging.Commands;

namespace BradeLia.Logging.Analytics
{
    internal class LogEventHandler : IMSuiteCommand
    {
        internal const string DefaultSubGroup = "Event Handler";

        public BradeLiaProduct BradeLiaProduct { get; }
        /// <summary>
        /// Both product-derived values are null when no product is given.
        /// </summary>
        public string ProductPrefix => BradeLiaProduct?.Prefix;
        public string Product => BradeLiaProduct?.Name;

        public string SubGroup { get; }
        public string Name { get; }
        public string ModelName { get; }
        public string ModelYear { get; }
        public ModelInfo ModelInfo { get; }
        public NetworkInfo NetworkInfo { get; }

        public LogEventHandler(string name, string modelName, string modelYear, BradeLiaProduct product, string subGroup = DefaultSubGroup)
        {
            this.Name = name;
            this.ModelName = modelName;
            this.ModelYear = modelYear;
            BradeLiaProduct = product;
            SubGroup = subGroup;
        }

        /// <summary>
        /// ModelName and ModelYear are copied from modelInfo and are null when it is null; the
        /// other constructor leaves ModelInfo and NetworkInfo null.
        /// </summary>
        public LogEventHandler(string name, ModelInfo modelInfo, NetworkInfo networkInfo, BradeLiaProduct product, string subGroup = DefaultSubGroup)
        {
            this.Name = name;
            this.ModelInfo = modelInfo;
            this.NetworkInfo = networkInfo;
            this.ModelName = modelInfo?.ModelName;
            this.ModelYear = modelInfo?.ModelYear;
            BradeLiaProduct = product;
            SubGroup = subGroup;
        }

    }
}
