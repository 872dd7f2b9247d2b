/*
 * Reports whether a rule reads from or writes to a BIMPro family or shared parameter by checking
 * each source item's property and the target; null items, properties or target count as not using
 * one.
 */
using BradeLia.Data;
using System.Linq;

namespace ObroLix.DrawingAndProductivity
{
    internal static class DataMapperRuleExtensions
    {
        internal static bool IsDefinedByBradeLiaParameter(this DataMapperRule rule)
        {
            var sourceUsesParameter = rule.SourceItems.Any(x => x?.Property?.PropertySource == PropertySource.BIMProFamilyParameter
                                              || x?.Property?.PropertySource == PropertySource.BIMProSharedParameter);
            var targetUsesParameter = rule.Target?.PropertySource == PropertySource.BIMProFamilyParameter
                    || rule.Target?.PropertySource == PropertySource.BIMProSharedParameter;
            return sourceUsesParameter || targetUsesParameter;
        }
    }
}
