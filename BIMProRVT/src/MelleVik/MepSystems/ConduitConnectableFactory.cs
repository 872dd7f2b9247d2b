/*
 * Turns a list of Revit elements into ConduitConnectable nodes and reuses any already registered
 * in the graph collection. It returns only the two-ended, non-tap ones as run segments. Elements
 * with more than two end points, or marked as taps, are recorded in BranchConnectableDict instead.
 */
using Autodesk.Revit.DB;
using BradeLia.Revit.Extensions;
using System.Collections.Generic;

namespace MelleVik.MepSystems
{
	public class ConduitConnectableFactory : IConnectableFactory
	{
		public List<ConnectableBase> CreateConnectables(List<Element> elements, SystemGraphCollection systemGraphCollection,
			ISystemMappingManager systemMappingManager, IProjectSettings projectSettings)
		{
			List<ConnectableBase> connectableList = new List<ConnectableBase>(); 
			
			foreach (Element element in elements)
			{
				ConnectableBase connectable = null;

				// A new instance is built only when there is no collection or the element is in
				// neither dictionary; the constructor itself adds it to ConnectableDict.
				if (systemGraphCollection == null || (!systemGraphCollection.ConnectableDict.ContainsKey(element.UniqueId) && !systemGraphCollection.BranchConnectableDict.ContainsKey(element.UniqueId)))
				{
					connectable = new ConduitConnectable(element, systemGraphCollection, systemMappingManager, projectSettings);

                    if ((connectable.GetConnectionPoints().Count > 2 || connectable.IsTap) && (systemGraphCollection != null && systemGraphCollection.BranchConnectableDict != null))
                    {
                        systemGraphCollection.BranchConnectableDict.Add(connectable.UniqueId, connectable);
                    }
                }
				else if (systemGraphCollection != null && systemGraphCollection.ConnectableDict.ContainsKey(element.UniqueId))
				{
					// Elements found only in BranchConnectableDict leave connectable null and are
					// skipped.
					connectable = systemGraphCollection.ConnectableDict[element.UniqueId];
				}

				if (connectable != null)
				{
					// Branch elements built above stay registered but are left out of the returned
					// list.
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
