/*
 * Implements the command interface for work started by an event handler, so that work can be
 * tracked and logged the same way a command is. Product name and prefix are read from the supplied
 * product on each access and are null when no product is given. SubGroup falls back to the default
 * label.
 */
using BradeLia.Common.Products;
using BradeLia.Logging.Commands;

namespace BradeLia.Logging.Analytics
{
    class LogEventHandler : IMSuiteCommand
    {
        internal const string DefaultSubGroup = "Event Handler";

        public string ProductPrefix => BradeLiaProduct?.Prefix;
        public string Product => BradeLiaProduct?.Name;
        public BradeLiaProduct BradeLiaProduct { get; }

        public string SubGroup { get; }
        public string Name { get; }
        public string ModelName { get; }
        public string ModelYear { get; }
        public ModelInfo ModelInfo { get; }
        public NetworkInfo NetworkInfo { get; }

        public LogEventHandler(string name, string modelName, string modelYear, BradeLiaProduct product, string subGroup = DefaultSubGroup)
        {
            Name = name;
            ModelName = modelName;
            ModelYear = modelYear;
            BradeLiaProduct = product;
            SubGroup = subGroup;
        }
        /// <summary>
        /// Model name and year come from modelInfo and are null when it is null; the first
        /// constructor leaves ModelInfo and NetworkInfo null instead.
        /// </summary>
        public LogEventHandler(string name, ModelInfo modelInfo, NetworkInfo networkInfo, BradeLiaProduct product, string subGroup = DefaultSubGroup)
        {
            Name = name;
            ModelInfo = modelInfo;
            NetworkInfo = networkInfo;
            ModelName = modelInfo?.ModelName;
            ModelYear = modelInfo?.ModelYear;
            BradeLiaProduct = product;
            SubGroup = subGroup;
        }
    }
}
