/*
 * Writes text, enum or numeric values into an element's shared parameter, which is found by the
 * parameter's GUID. Enum values are turned into their description text and passed on to the string
 * overload. A missing parameter or a write that reports failure is logged as an error with the
 * current stack trace, and the method then returns normally instead of throwing.
 */
using System.Diagnostics;
using BradeLia.Data;
using BradeLia.Logging;
using BradeLia.Net.Extensions.Primitives;
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Creation;

namespace HangerWorksPro_Revit.FabPartHangerUpdating;

internal static class FabPartHanger_Extensions
{
    internal static void Set(this ISharedParameter sharedParameter, System.Enum value, Element element) => Set(sharedParameter, value.GetDescription(), element);
    internal static void Set(this ISharedParameter sharedParameter, string value, Element element)
    {
        var @param = element.get_Parameter(sharedParameter.GUID);

        if (@param is null)
        {
            Log.Instance.Error($"Failed to get {sharedParameter.Name} for element {value}", new StackTrace());
            return;
        }

        // A null string is written as an empty string rather than passed through.
        if (@param.SetParameterValue((value ?? string.Empty)) == false)
            Log.Instance.Error($"Failed to assign: [ElementId:{element.Id}].{sharedParameter.Name} = {value}", new StackTrace());
    }
    internal static void Set(this ISharedParameter sharedParameter, double value, Element element)
    {
        var @param = element.get_Parameter(sharedParameter.GUID);

        if (@param is null)
        {
            Log.Instance.Error($"Failed to get {sharedParameter.Name} for element {value}", new StackTrace());
            return;
        }

        if (@param.SetParameterValue(value, null) == false)
            Log.Instance.Error($"Failed to assign: [ElementId:{element.Id}].{sharedParameter.Name} = {value}", new StackTrace());
    }
}
