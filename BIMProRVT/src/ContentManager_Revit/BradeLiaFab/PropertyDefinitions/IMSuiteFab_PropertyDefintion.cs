using Autodesk.Revit.DB;
using BradeLia.Revit.PropertyData.PropertyDefinitions;

namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    /// <summary>
    /// A property of an element as sent to the fabrication cloud; the BradeLiaFab grouping
    /// collects every definition of this kind.
    /// </summary>
    public interface IMSuiteFab_PropertyDefintion : IElementFunctionDefinition
    {
    }

    public interface IMSuiteFab_PropertyDefintion<TValue> : IMSuiteFab_PropertyDefintion, IElementFunctionDefinition<Element, TValue>
    {
    }
}
