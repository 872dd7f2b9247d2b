/*
 * Turns a batch of Revit elements into cable tray connectables, reusing instances already
 * registered in the SystemGraphCollection. New elements with more than two end connection points,
 * or marked as taps, are also added to BranchConnectableDict. Only two-ended, non-tap connectables
 * are returned, so branch fittings are registered but left out of the result.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using SydeNor.MepSystems.Model;

namespace MelleVik.MepSystems
{
    public class CableTrayConnectableFactory : IConnectableFactory
    {
        public List<ConnectableBase> CreateConnectables(List<Element> elements, SystemGraphCollection systemGraphCollection, ISystemMappingManager systemMappingManager, IProjectSettings projectSettings)
        {
            List<ConnectableBase> connectables = new List<ConnectableBase>();
            foreach (Element element in elements)
            {
                ConnectableBase connectableBase = null;

                // An element found only in BranchConnectableDict is neither rebuilt nor reused, so
                // it is skipped.
                if (systemGraphCollection == null || (!systemGraphCollection.ConnectableDict.ContainsKey(element.UniqueId) && !systemGraphCollection.BranchConnectableDict.ContainsKey(element.UniqueId)))
                {
                    connectableBase = new CableTrayConnectable(element, systemGraphCollection, systemMappingManager, projectSettings);

                    // The constructor has already added the new instance to ConnectableDict; this
                    // adds branch elements to the second dictionary as well.
                    if ((connectableBase.GetConnectionPoints().Count > 2 || connectableBase.IsTap)  && systemGraphCollection != null && systemGraphCollection.BranchConnectableDict != null)
                    {
                        systemGraphCollection.BranchConnectableDict.Add(connectableBase.UniqueId, connectableBase);
                    }
                }
                else if (systemGraphCollection != null && systemGraphCollection.ConnectableDict.ContainsKey(element.UniqueId))
                {
                    connectableBase = systemGraphCollection.ConnectableDict[element.UniqueId];
                }

                if (connectableBase != null)
                {
                    if (connectableBase.GetConnectionPoints().Count.Equals(2) && (!connectableBase.IsTap))
                    {
                        connectables.Add(connectableBase);
                    }
                }
            }

            return connectables;
        }
    }
}
