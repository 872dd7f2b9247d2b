/*
 * Describes a form type by optional criteria: name fragments, a connector count, and a Revit part
 * type or custom item id. IsEquivalentTo tests an element's family type name and connector count
 * against the criteria, where an unset criterion matches anything. All set criteria must pass
 * together.
 */
using System.Collections.Generic;
using System.Linq;
using BradeLia.Common.Enumerations;
using Newtonsoft.Json;

namespace Elements
{
    public class FormTypeDefinition
    {
        public int? ConnectorCount { get; set; }
        public FormType FormType { get; set; }
        public List<string> Names { get; set; } = new List<string>();
        public RevitPartType? RevitPartType { get; set; }
        public int? ItemCustomId { get; set; }
        public bool AllNamesMatch { get; set; }

        /// <summary>
        /// Produces "FormType|name1,name2|ConnectorCount|RevitPartType". A null ConnectorCount or
        /// RevitPartType leaves its segment empty.
        /// </summary>
        public override string ToString()
        {
            return FormType + "|"
                + string.Join(",", Names) + "|"
                + ConnectorCount + "|"
                + RevitPartType;
        }

        /// <summary>
        /// Is this definition equivalent to the specified family type name, number of connectors and revit part type
        /// </summary>
        /// <param name="familyTypeName"></param>
        /// <param name="connectorCount"></param>
        /// <param name="revitPartType"></param>
        /// <returns></returns>
        public bool IsEquivalentTo(string familyTypeName, int connectorCount, RevitPartType revitPartType)
        {
            var emptyRevitPartType = !RevitPartType.HasValue || !RevitPartType.HasValue;
            var emptyNames = Names == null || Names.Count == 0;
            var emptyConnectorCount = !ConnectorCount.HasValue || !ConnectorCount.HasValue;

            // Each test passes automatically when its criterion is unset, so a definition with
            // nothing set matches every element of any form type name.
            var connectorCountMatch = emptyConnectorCount || ConnectorCount.Value == connectorCount;
            var revitPartTypeMatch = emptyRevitPartType || RevitPartType.Value == revitPartType;
            // Names are matched as case-insensitive substrings of familyTypeName. With Names
            // {"tee", "90"} and AllNamesMatch false, "Tee - Standard" matches; with AllNamesMatch
            // true it fails because "90" is absent.
            var namesMatch = AllNamesMatch
                ? emptyNames || Names.All(name => familyTypeName.IndexOf(name, System.StringComparison.CurrentCultureIgnoreCase) >= 0)
                : emptyNames || Names.Any(name => familyTypeName.IndexOf(name, System.StringComparison.CurrentCultureIgnoreCase) >= 0);

            return revitPartTypeMatch && connectorCountMatch && namesMatch;
        }

        /// <summary>
        /// Is this definition equivalent to the specified family type name, number of connectors and custom id
        /// </summary>
        /// <param name="familyTypeName"></param>
        /// <param name="connectorCount"></param>
        /// <param name="itemCustomId"></param>
        /// <returns></returns>
        public bool IsEquivalentTo(string familyTypeName, int connectorCount, int itemCustomId)
        {
            // Follows the same rules as the overload above, with ItemCustomId taking the place of
            // the Revit part type.
            var emptyItemCustomId = !ItemCustomId.HasValue || !ItemCustomId.HasValue;
            var emptyNames = Names == null || Names.Count == 0;
            var emptyConnectorCount = !ConnectorCount.HasValue || !ConnectorCount.HasValue;

            var connectorCountMatch = emptyConnectorCount || ConnectorCount.Value == connectorCount;
            var itemCustomIdMatch = emptyItemCustomId || ItemCustomId.Value == itemCustomId;
            var namesMatch = AllNamesMatch
                ? emptyNames || Names.All(name => familyTypeName.IndexOf(name, System.StringComparison.CurrentCultureIgnoreCase) >= 0)
                : emptyNames || Names.Any(name => familyTypeName.IndexOf(name, System.StringComparison.CurrentCultureIgnoreCase) >= 0);

            return itemCustomIdMatch && connectorCountMatch && namesMatch;
        }
    }
}
