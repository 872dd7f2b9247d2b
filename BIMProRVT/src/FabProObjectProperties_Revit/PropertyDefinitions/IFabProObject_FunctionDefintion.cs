using BradeLia.Revit.PropertyData.PropertyDefinitions;

namespace FabProObjectProperties_Revit.PropertyDefinitions
{
    /// <summary>
    /// A property of the fabrication object built for an element; the FabProObject grouping
    /// collects every definition of this kind.
    /// </summary>
    public interface IFabProObject_FunctionDefintion : IElementFunctionDefinition
    {
    }

    public interface IFabProObject_FunctionDefintion<TValue> : IFabProObject_FunctionDefintion, IElementFunctionDefinition<BradeLia.Controllers.FabProObject, TValue>
    {
    }
}
