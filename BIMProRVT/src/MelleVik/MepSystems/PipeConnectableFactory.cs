using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using BradeLia.Revit.Extensions;
using MelleVik.MepSystems;
using System.Collections.Generic;

namespace MelleVik.MepSystems
{
    public class PipeConnectableFactory : IConnectableFactory
    {
        /// <summary>
        /// Constructs the collection of Pipe ConnectableBase classes to store pipeline information based on the given Element Ids.
        /// </summary>
        /// <param name="elements">List of Revit Elements to process; can be any of the types supported by a Pipe</param>
        /// <param name="systemGraphCollection">The collection of SystemGraphs this Connectable belongs to, used for collecting Connectables without Connections</param>
        /// <param name="systemMappingManager">Used to find the mapping for connector heights to attachments</param>
        /// <returns>List of Connectable objects for Elements cast as PipeConnectable</returns>
        public List<ConnectableBase> CreateConnectables(List<Element> elements, SystemGraphCollection systemGraphCollection, ISystemMappingManager systemMappingManager, IProjectSettings projectSettings)
        {
            List<ConnectableBase> connectableList = new List<ConnectableBase>();

            foreach (Element element in elements)
            {
                ConnectableBase connectable = null;

                if (systemGraphCollection == null || (!systemGraphCollection.ConnectableDict.ContainsKey(element.UniqueId) && (!systemGraphCollection.BranchConnectableDict.ContainsKey(element.UniqueId))))
                {
                    connectable = new PipeConnectable(element, systemGraphCollection, systemMappingManager, projectSettings);

                    // Elements with more than two connection points, or taps, are branch points;
                    // they are registered once in the collection's branch dictionary rather than
                    // returned as run members.
                    if (connectable.GetConnectionPoints().Count > 2 || connectable.IsTap)
                    {
                        if (systemGraphCollection != null && systemGraphCollection.BranchConnectableDict != null)
                        {
                            systemGraphCollection.BranchConnectableDict.Add(connectable.UniqueId, connectable);
                        }
                        else
                        {
                            // Without a collection there is nowhere to register the branch, so it
                            // is returned to the caller instead.
                            connectableList.Add(connectable);
                        }
                    }
                }
                else
                {
                    // An element already present only as a branch yields no connectable here, so
                    // it is neither recreated nor returned twice.
                    if (systemGraphCollection != null && systemGraphCollection.ConnectableDict.ContainsKey(element.UniqueId))
                    {
                        connectable = systemGraphCollection.ConnectableDict[element.UniqueId];
                    }
                }

                if (connectable != null)
                {
                    // Only plain two-ended pieces are returned, so each run is a simple chain; a
                    // cached connectable with more points is still filtered out.
                    if (connectable.GetConnectionPoints().Count.Equals(2) && !connectable.IsTap)
                    {
                        connectableList.Add(connectable);
                    }
                }
            }

            return connectableList;
        }
    }
}
