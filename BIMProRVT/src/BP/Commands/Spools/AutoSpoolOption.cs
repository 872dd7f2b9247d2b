/*
 * Automatic spooling choices; only None carries a Description, which shows as "<None>".
 */
using System.ComponentModel;

namespace BP.Commands.Spools;

internal enum AutoSpoolOption
{
    [Description("<None>")] None,
    ByRules_BuiltIn_ElementsWithOletsAndTaps,
    ByRules_BuiltIn_SelectAllLike,
    ByRules_BuiltIn_SelectedBreakIds,
    ByRules_NonRacks,
    ByRules_Racks,
}
