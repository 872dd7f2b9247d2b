/*
 * Turns Revit elements into connectables, given a system graph collection, a system mapping
 * manager and project settings as collaborators.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace MelleVik.MepSystems
{
    public interface IConnectableFactory
    {
        List<ConnectableBase> CreateConnectables
        (
           List<Element> elements,
           SystemGraphCollection systemGraphCollection,
           ISystemMappingManager systemMappingManager,
           IProjectSettings projectSettings
        );
    }
}
