using Autodesk.Revit.DB;
using BradeLia.Revit.PropertyData.PropertyDefinitions;

namespace HangerWorksPro_Revit.PropertyDefinitions
{
    /// <summary>
    /// A property of a fabrication hanger read through the fabrication configuration; the FabHanger
    /// grouping collects every definition of this kind.
    /// </summary>
    public interface IFabHanger_PropDefinition : IElementFunctionDefinition
    {
    }

    public interface IFabHanger_PropDefinition<TValue> : IFabHanger_PropDefinition, IElementFunctionDefinition<FabricationConfiguration, TValue>
    {
    }
}
