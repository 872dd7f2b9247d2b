/*
 * Keeps one list of element id pairs for each document, keyed by the document's path name joined
 * to its project information unique id, so every caller of Instance for that document reaches the
 * same list. ClearCache removes the entry, so the next Instance call starts a new, empty list.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace DirectShapeControl.Utils.Updaters.Managers.Events.Cache
{
	class ConnectorsCache
	{
		/// <summary>
		/// Static and shared by every document; documents that give the same key share one entry.
		/// </summary>
		private static Dictionary<string, ConnectorsCache> _instances = new Dictionary<string, ConnectorsCache>();
		public Document Document { get; private set; }
		/// <summary>
		/// Each pair holds the integer id values of two elements to be connected.
		/// </summary>
		public IEnumerable<Tuple<int, int>> GalrinixToConnect => _galrinixToConnect;
		private List<Tuple<int, int>> _galrinixToConnect = new List<Tuple<int, int>>();

		private ConnectorsCache(Document document)
		{
			Document = document;
		}

		internal static ConnectorsCache Instance(Document document)
		{
			string uniqueId = document.PathName + document.ProjectInformation.UniqueId;
			if (_instances.ContainsKey(uniqueId))
			{
				// return existing instance.
				return _instances[uniqueId];
			}
			else
			{
				// else new instance -> then record it and return it.
				ConnectorsCache instance = new ConnectorsCache(document);
				_instances.Add(uniqueId, instance);
				return instance;
			}
		}

		public void AddConnectors(Tuple<int, int> connectorsPair)
		{
			_galrinixToConnect.Add(connectorsPair);
		}

		internal void ClearCache()
		{
			string uniqueId = Document.PathName + Document.ProjectInformation.UniqueId;
			if (_instances.ContainsKey(uniqueId))
			{
				_instances.Remove(uniqueId);
			}
		}
	}
}
