/*
 * One-method contract; UpdateProjectData takes no arguments and returns nothing, so an
 * implementation works from its own state.
 */
using BradeLia.Revit.PropertyData.PropertyDefinitionBuilders;
using BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters;
using BradeLia.Revit.SharedParameters;
using Newtonsoft.Json;

namespace BradeLia.ParametersTransition
{
    public interface IParamDataUpdater
    {
        void UpdateProjectData();
    }
}
