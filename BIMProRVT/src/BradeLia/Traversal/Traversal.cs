using BradeLia.Common.Enumerations;
using Creation;
using BradeLia.Data;
using BradeLia.Geometry;
using BradeLia.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Traversal
{
	public static class Traversal
	{
		internal static HashSet<string> DisallowedTraversalCategoryIds = new HashSet<string>() { "OST_DuctInsulations", "OST_PipeInsulations", "OST_FabricationDuctworkInsulation", "OST_FabricationPipeworkInsulation", "OST_DuctCurvesInsulation", "OST_PipeCurvesInsulation", "OST_DuctFittingInsulation", "OST_PipeFittingInsulation", "OST_DuctSystem", "OST_PipingSystem", "OST_DuctLinings", "OST_FabricationDuctworkLining", "OST_DuctCurvesLining", "OST_DuctFittingLining" };

		public static List<ITraversable> GetElementsBetweenEnds(List<ITraversable> elementsAtEnds, int maxDepth, bool stopAtSpool, string allowedSpoolId, List<ConnectorData> allUnconnectedConnectors)
		{
			List<ITraversable> endWithConnectors = new List<ITraversable>();
			// Knowing that path is directional (from A to Z), a valid conditions would be:
			// allowedSpoolId == "-1" && startElement.spoolId == "-1" && endElement.spoolId == "-1"
			// allowedSpoolId != "-1" && startElement.spoolId == allowedSpoolId && endElement.spoolId == allowedSpootlId
			// allowedSpoolId != "-1" && startElement.spoolId == "-1" && endElement.spoolId == allowedSpootlId
			// Behaviors breaking those rules does not concern this algorithm
			string _invalidElementId = "-1";

			foreach (ITraversable elt in elementsAtEnds)
			{
				if (elt != null && elt.ConnectorDatas.Count > 0)
				{
					endWithConnectors.Add(elt);
				}
			}

			// this algo is ment to be used with multiselect and we need to start from an element that is not conveying a spool to : 
			// gather the spool elements in the first step of the traversal.
			// if the whole set is "spool only" (there could be spool id conflicts), we must start anyway using the first available element.
			ITraversable first = endWithConnectors.FirstOrDefault(p => p.AssemblyInstanceId == _invalidElementId);
			if (first == null)
			{
				first = endWithConnectors.FirstOrDefault();
			}
			if (first == null)
			{
				return new List<ITraversable>();
			}

			// The start is removed from the end set so the search cannot stop on itself at the
			// first step. If every element belongs to a spool, the first element is used, and an
			// empty list returns an empty result above.
			return getElementSetByEnds(endWithConnectors.Select(elt => elt.Id).Except(new List<string> { first.Id }), new List<ITraversable>(), first, null, maxDepth, stopAtSpool, allowedSpoolId, ref allUnconnectedConnectors);
		}
		/// <summary>
		/// Depth-first search from currentElement toward any id in elementsAtEndIds. It returns the
		/// shortest branch that reaches an end. When branches tie on length, they are concatenated.
		/// An empty list means no end was reached within maxDepth or the path was cut at a spool.
		/// </summary>
		private static List<ITraversable> getElementSetByEnds(IEnumerable<string> elementsAtEndIds,
			List<ITraversable> traversed, ITraversable currentElement, ITraversable previousElement, int maxDepth,
			bool stopAtSpool, string allowedSpoolId, ref List<ConnectorData> allUnconnectedConnectors)
		{
			// An element with a blank, "INVALID" or disallowed category (insulation, lining,
			// systems) never joins a path.
			bool _isValidCategory(ITraversable traversable)
			{
				return !string.IsNullOrWhiteSpace(traversable.CategoryName) && traversable.CategoryName != "INVALID" && !DisallowedTraversalCategoryIds.Contains(traversable.CategoryName);
			}
			string _invalidElementId = "-1";
			List<ConnectorData> connectors = currentElement.ConnectorDatas;
			if (connectors.Count == 0)
			{
				return new List<ITraversable>();
			}
			//no need to get track of traversables containing 0 connectors, since they are listed at start.
			if (!_isValidCategory(currentElement))
			{
				return new List<ITraversable>();
			}
			// traversed is this branch's own copy, so adding here does not leak into sibling
			// branches.
			traversed.Add(currentElement);
			if (elementsAtEndIds.Contains(currentElement.Id))
			{
				return traversed;
			}
			List<ITraversable> nextSegment = new List<ITraversable>();
			foreach (ConnectorData _connector in connectors)
			{
				ConnectorData _otherConnector = _connector.ConnectedConnector;
				if (_connector.ConnectedConnector != null)
				{
					// This skips self connections and the element just left, which stops an
					// immediate back-and-forth between two neighbours.
					if (_otherConnector.Owner.Id != currentElement.Id && (previousElement == null || _otherConnector.Owner.Id != previousElement.Id))
					{
						//Disallowed elements should be filtered from the spools
						if (_isValidCategory(_otherConnector.Owner))
						{
							// The depth is counted in elements already on the path. With maxDepth
							// 5 and 5 elements traversed, this branch gives up before stepping
							// further.
							if (traversed.Count >= maxDepth)
							{
								return new List<ITraversable>();
							}
							if (stopAtSpool)
							{
								if (_otherConnector.Owner.AssemblyInstanceId != _invalidElementId) //spools are allowed conditionally from the start of the search
								{
									// Spool elements are accepted only on the first step
									// (traversed holds just the start). Further in, only an
									// element of allowedSpoolId is returned, and the search stops
									// there. Any other spool element drops the whole branch.
									if (traversed.Count > 1)
									{
										if (_otherConnector.Owner.AssemblyInstanceId == allowedSpoolId && allowedSpoolId != _invalidElementId)
										{
											//match
											//return the right element but do not take into search anymore.
											return new List<ITraversable>() { _otherConnector.Owner };
										}
										//take the risk to discard it and lose all that is being gathered, but we must give up here
										return new List<ITraversable>();
									}
								}
							}
							//we still want to see if there are no closer ends before taking the shortest path
							List<ITraversable> traversedTMP = new List<ITraversable>();
							// Each branch gets a fresh copy of the path so far, so recursive adds
							// from one neighbour are not seen by the next.
							traversedTMP.AddRange(traversed);
							List<ITraversable> elementSetByEnds = getElementSetByEnds(elementsAtEndIds, traversedTMP, _otherConnector.Owner, currentElement, maxDepth, stopAtSpool, allowedSpoolId, ref allUnconnectedConnectors);

							if (elementSetByEnds.Any(elt => elementsAtEndIds.Contains(elt.Id)))
							{
								// A shorter non-empty result replaces the kept one. A longer one
								// is ignored. An equal length, or a first result while nextSegment
								// is still empty, is appended.
								if (nextSegment.Count > elementSetByEnds.Count && elementSetByEnds.Count > 0)
								{
									nextSegment = elementSetByEnds;
								}
								else if (nextSegment.Count < elementSetByEnds.Count && nextSegment.Count > 0)
								{
									//discard longest path
								}
								else
								{
									//equal length: take all found shortest paths
									nextSegment.AddRange(elementSetByEnds);
								}
							}
						}
					}
				}
				else
				{
					//seek for unconnected connectors in the full set, to overcome missing connections.
					ConnectorData _otherConnectorTMP = allUnconnectedConnectors.FirstOrDefault(p => p.Owner.Id != _connector.Owner.Id && ConnectorsAreConnectable(p, _connector));

					if (_otherConnectorTMP != null)
					{
						// The match is removed from the shared list, passed by ref, so the same
						// gap is bridged only once across the whole search. Later branches no
						// longer see it.
						allUnconnectedConnectors.Remove(_otherConnectorTMP);
						#region after start

						//Disallowed elements should be filtered from the spools
						if (_isValidCategory(_otherConnectorTMP.Owner))
						{
							if (traversed.Count >= maxDepth)
							{
								return new List<ITraversable>();
							}
							if (stopAtSpool)
							{
								if (_otherConnectorTMP.Owner.AssemblyInstanceId != _invalidElementId) //spools are allowed conditionally from the start of the search
								{
									if (traversed.Count > 1)
									{
										if (_otherConnectorTMP.Owner.AssemblyInstanceId == allowedSpoolId && allowedSpoolId != _invalidElementId)
										{
											//match
											//return the right element but do not take into search anymore.
											return new List<ITraversable>() { _otherConnectorTMP.Owner };
										}
										//take the risk to discard it and lose all that is being gathered, but we must give up here
										return new List<ITraversable>();
									}
								}
							}
							//we still want to see if there are no closer ends before taking the shortest path
							List<ITraversable> traversedTMP = new List<ITraversable>();
							traversedTMP.AddRange(traversed);
							List<ITraversable> elementSetByEnds = getElementSetByEnds(elementsAtEndIds, traversedTMP, _otherConnectorTMP.Owner, currentElement, maxDepth, stopAtSpool, allowedSpoolId, ref allUnconnectedConnectors);

							if (elementSetByEnds.Any(elt => elementsAtEndIds.Contains(elt.Id)))
							{
								if (elementSetByEnds.Any(elt => elementsAtEndIds.Contains(elt.Id)))
								{
									if (nextSegment.Count > elementSetByEnds.Count && elementSetByEnds.Count > 0)
									{
										nextSegment = elementSetByEnds;
									}
									else if (nextSegment.Count < elementSetByEnds.Count && nextSegment.Count > 0)
									{
										//discard longest path
									}
									else
									{
										//equal length: take all found shortest paths
										nextSegment.AddRange(elementSetByEnds);
									}
								}
							}
						}
						#endregion
					}
				}

			}
			return nextSegment;
		}
		/// <summary>
		/// The results keep visit order with duplicates removed. An element reached over two routes
		/// appears once.
		/// </summary>
		internal static List<ITraversable> TraverseToDepth(ObjectPool<ITraversable> elementPool, ConnectorData startConnector, int allowedDepth)
		{
			List<ITraversable> results = new List<ITraversable>();
			traverseToDepth(elementPool, ref results, startConnector, null, allowedDepth, 0);
			return results.Distinct().ToList();
		}
		private static void traverseToDepth(ObjectPool<ITraversable> elementPool, ref List<ITraversable> traversed,
			ConnectorData currentConnector, ConnectorData previousConnector, int allowedDepth, int currentDepth)
		{
			try
			{
				traversed.Add(currentConnector.Owner);
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
				return;
			}
			foreach (var connector in currentConnector.Owner.ConnectorDatas)
			{
				if (connector.ConnectedConnector != null)
				{
					// At the root (previousConnector null), only the start connector itself is
					// followed, so the walk leaves in one direction. Deeper, every connector of
					// the element is followed.
					if (previousConnector != null || (connector.Owner.Id == currentConnector.Owner.Id && connector.Id == currentConnector.Id))
					{
						if (connector.ConnectedConnector.Owner.Id != currentConnector.Owner.Id)
						{
							if (previousConnector == null || connector.ConnectedConnector.Owner.Id != previousConnector.Owner.Id)
							{
								if (!DisallowedTraversalCategoryIds.Contains(connector.ConnectedConnector.Owner.CategoryName))
								{
									// Reaching the depth limit returns from the whole loop, not
									// just this connector, so remaining connectors of this element
									// are not followed.
									if (currentDepth >= allowedDepth)
									{
										return;
									}
									traverseToDepth(elementPool, ref traversed, connector.ConnectedConnector, currentConnector, allowedDepth, currentDepth + 1);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Like the overload above, but each hit is tagged with its depth. Because Distinct
		/// compares depth and element together, the same element found at two depths is kept twice.
		/// </summary>
		public static List<Tuple<int, ITraversable>> TraverseToDepth(ObjectPool<ITraversable> elementPool, Dictionary<string, ITraversable> lookupElements, ConnectorData startConnector, int allowedDepth)
		{
			List<Tuple<int, ITraversable>> results = new List<Tuple<int, ITraversable>>();
			traverseToDepth(elementPool, lookupElements, ref results, startConnector, null, allowedDepth, 0);
			return results.Distinct().ToList();
		}
		private static void traverseToDepth(ObjectPool<ITraversable> elementPool, Dictionary<string, ITraversable> lookupElements, ref List<Tuple<int, ITraversable>> traversed,
			ConnectorData currentConnector, ConnectorData previousConnector, int allowedDepth, int currentDepth)
		{
			try
			{
				// Elements missing from lookupElements end the branch. The element stored in the
				// lookup is recorded, not the connector owner.
				if (!lookupElements.ContainsKey(currentConnector.Owner.Id))
				{
					return;
				}
				var _bimProTmp = lookupElements[currentConnector.Owner.Id];
				if (_bimProTmp == null)
				{
					return;
				}

				// Elements of FormType None or Ignore are not recorded, but the walk still
				// continues through them.
				if (_bimProTmp.FormType != FormType.None && _bimProTmp.FormType != FormType.Ignore)
				{
					traversed.Add(new Tuple<int, ITraversable>(currentDepth, _bimProTmp));
				}
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
				return;
			}
			// Connectors nearest the incoming connector are tried first, which orders the results
			// along the run.
			foreach (var connector in currentConnector.Owner.ConnectorDatas.OrderBy(p => p.DistanceTo(currentConnector)).ToList())
			{
				if (connector.ConnectedConnector != null)
				{
					if (previousConnector != null || (connector.Owner.Id == currentConnector.Owner.Id && connector.Id == currentConnector.Id))
					{
						if (connector.ConnectedConnector.Owner.Id != currentConnector.Owner.Id)
						{
							if (previousConnector == null || connector.ConnectedConnector.Owner.Id != previousConnector.Owner.Id)
							{
								if (!DisallowedTraversalCategoryIds.Contains(connector.ConnectedConnector.Owner.CategoryName))
								{
									if (currentDepth >= allowedDepth)
									{
										return;
									}
									traverseToDepth(elementPool, lookupElements, ref traversed, connector.ConnectedConnector, currentConnector, allowedDepth, currentDepth + 1);
								}
							}
						}
					}
				}
			}
		}

		internal static List<BradeLia.Data.ITraversable> TraverseToDepth(this ConnectorData startConnector, int allowedDepth)
		{
			List<BradeLia.Data.ITraversable> results = new List<BradeLia.Data.ITraversable>();
			traverseToDepth(ref results, startConnector, null, allowedDepth, 0);
			return results.Distinct().ToList();
		}
		private static void traverseToDepth(ref List<BradeLia.Data.ITraversable> traversed,
			ConnectorData currentConnector, ConnectorData previousConnector, int allowedDepth, int currentDepth)
		{
			try
			{
				traversed.Add(currentConnector.Owner);
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
				return;
			}
			// Ordering by connector id makes the visit order repeatable between runs.
			foreach (var connector in currentConnector.Owner.ConnectorDatas.OrderBy(p => p.Id).ToList())
			{
				var _otherConnector = connector?.ConnectedConnector;
				if (_otherConnector != null)
				{
					if (_otherConnector.Owner?.Id != null && currentConnector != null)
					{
						if (currentConnector.Owner?.Id != null)
						{
							if (previousConnector != null || (connector.Owner.Id == currentConnector.Owner.Id && connector.Id == currentConnector.Id))
							{
								if (_otherConnector.Owner.Id != currentConnector.Owner.Id)
								{
									if (previousConnector == null || _otherConnector.Owner.Id != previousConnector.Owner.Id)
									{
										if (_otherConnector.Owner.CategoryName != null && !DisallowedTraversalCategoryIds.Contains(_otherConnector.Owner.CategoryName))
										{
											if (currentDepth >= allowedDepth)
											{
												return;
											}
											traverseToDepth(ref traversed, _otherConnector, currentConnector, allowedDepth, currentDepth + 1);
										}
									}
								}
							}
						}
					}

				}
			}
		}
		/// <summary>
		/// The walk from startConnector records elements by depth, where depth is a string key and
		/// "0" holds the start element. The depth limit is the number of allowed elements, so in
		/// effect only the form-type rules and the allowed set bound the walk. traversed is shared
		/// with the caller and gathers every id taken or passed through.
		/// </summary>
		internal static Dictionary<string, List<global::Elements.BIMProElement>> TraverseToDepth(List<global::Elements.BIMProElement> allowedElements, ConnectorData startConnector, ref HashSet<string> traversed,
		HashSet<FormType> takeAndStops, HashSet<FormType> takeAndContinues, HashSet<FormType> skipAndStops, HashSet<FormType> skipAndContinues)
		{
			//catch up the start connector
			global::Elements.BIMProElement _startElement = allowedElements.FirstOrDefault(p => p.Id == startConnector.Owner.Id);
			if (_startElement == null)
			{
				return new Dictionary<string, List<global::Elements.BIMProElement>>();
			}
			Dictionary<string, List<global::Elements.BIMProElement>> gatheredWithDepths = new Dictionary<string, List<global::Elements.BIMProElement>>() { { "0", new List<global::Elements.BIMProElement>() { _startElement } } };
			if (!traversed.Contains(_startElement.Id))
			{
				traversed.Add(_startElement.Id);
			}
			traverseToDepth(allowedElements, ref gatheredWithDepths, ref traversed, startConnector, null, allowedElements.Count, 1, takeAndStops, takeAndContinues, skipAndStops, skipAndContinues);
			return gatheredWithDepths;
		}
		private static void traverseToDepth(List<global::Elements.BIMProElement> allowedElements, ref Dictionary<string, List<global::Elements.BIMProElement>> gatheredWithDepths, ref HashSet<string> traversed,
			ConnectorData currentConnector, ConnectorData previousConnector, int allowedDepth, int currentDepth,
			HashSet<FormType> takeAndStops, HashSet<FormType> takeAndContinues, HashSet<FormType> skipAndStops, HashSet<FormType> skipAndContinues)
		{
			ConnectorData _currentConnector = currentConnector;

			var _connectorOrdereds = _currentConnector.Owner.ConnectorDatas.OrderBy(p => p.Id).ToList();

			// Here currentConnector is a connector on the element already reached. The step goes
			// to whatever it is connected to.
			ConnectorData _otherConnector = currentConnector.ConnectedConnector;
			if (_otherConnector == null)
			{
				return;
			}
			if (_otherConnector.Owner.Id == _currentConnector.Owner.Id)
			{
				return;
			}
			if (previousConnector != null && _otherConnector.Owner.Id == previousConnector.Owner.Id)
			{
				return;
			}
			if (currentDepth >= allowedDepth)
			{
				return;
			}

			try
			{
				if (DisallowedTraversalCategoryIds.Contains(_otherConnector.Owner.CategoryName))
				{
					return;
				}
				//class match
				global::Elements.BIMProElement _bimProTmp = allowedElements.FirstOrDefault(p => p.Id == _otherConnector.Owner.Id);
				if (_bimProTmp == null)
				{
					return;
				}
				// The element came out of allowedElements just above, so this check only guards
				// reference equality against an Equals override.
				if (!allowedElements.Contains(_bimProTmp))
				{
					return;
				}


				string _depthToString = currentDepth.ToString();

				// FormType rules are checked in the order take-and-stop, take-and-continue,
				// skip-and-stop, skip-and-continue. A type in several sets follows the first one
				// matched, and a type in none of them ends the branch.
				if (takeAndStops.Contains(_bimProTmp.FormType))
				{
					if (gatheredWithDepths.ContainsKey(_depthToString))
					{
						gatheredWithDepths[_depthToString].Add(_bimProTmp);
					}
					else
					{
						gatheredWithDepths.Add(_depthToString, new List<global::Elements.BIMProElement>() { _bimProTmp });
					}
					// A take-and-stop element is recorded but not added to traversed, and the walk
					// does not go past it.
					return;
				}
				if (takeAndContinues.Contains(_bimProTmp.FormType))
				{
					if (gatheredWithDepths.ContainsKey(_depthToString))
					{
						gatheredWithDepths[_depthToString].Add(_bimProTmp);
					}
					else
					{
						gatheredWithDepths.Add(_depthToString, new List<global::Elements.BIMProElement>() { _bimProTmp });
					}

				}

				else if (skipAndStops.Contains(_bimProTmp.FormType))
				{
					return;
				}
				else if (skipAndContinues.Contains(_bimProTmp.FormType))
				{
				}
				//no match
				else
				{

					return;
				}
				if (!traversed.Contains(_bimProTmp.Id))
				{
					traversed.Add(_bimProTmp.Id);
				}

			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
				return;
			}
			foreach (var connector in _otherConnector.Owner.ConnectorDatas.OrderBy(p => p.Id).ToList())
			{
				// The connector just arrived through is skipped. Every other connector of the
				// reached element is passed on as the next currentConnector.
				if (connector.Owner.Id == _currentConnector.Owner.Id && connector.Id == _currentConnector.Id)
				{
					continue;
				}
				if (previousConnector == null || connector.Owner.Id != previousConnector.Owner.Id)
				{
					if (!DisallowedTraversalCategoryIds.Contains(connector.Owner.CategoryName))
					{
						traverseToDepth(allowedElements, ref gatheredWithDepths, ref traversed, connector, _currentConnector, allowedDepth, currentDepth + 1, takeAndStops, takeAndContinues, skipAndStops, skipAndContinues);
					}
				}
			}
		}

		/// <summary>
		/// This method will first split the current Spool elements in order to identify distinct groups ("mini spools")
		/// It will then split the active view elements to the same extent
		/// This will result in pair 2 matching groups ("mini spools")
		/// The "mini-spools" are unconnecty from one to another but they may be internally connected
		/// For each group of spool element, we will traverse using the shortest path function
		/// But we have to do it from the active view configuration. This is the whole aim of this search here.
		/// Shortest path closest neighbour is always the same whatever the group, the only change is the path.
		/// Every job starts from the loop, built with a given spool and the active view elements.
		/// Then function extending is going to the end of the shortest path (or every path is identical length exist)
		/// If no split were found on the spool, the method returns the view element of the active group (every element is returned)
		/// </summary>
		public static List<ITraversable> GetActiveViewElementsByShortestPathTraversal(ObjectPool<ITraversable> elementPool, List<ITraversable> _selectedITraversables, List<ITraversable> _viewITraversables, List<ConnectorData> _viewUnconnectedConnectors, string selectedSpoolId, bool includeTapsAndOlets = false)
		{
			string _invalidId = "-1";
			List<ITraversable> _activeViewSpoolResults = new List<ITraversable>();

			// With no spool and a single selection there is no path to find, so the selection is
			// returned as it is.
			if (selectedSpoolId == _invalidId)
			{
				if (_selectedITraversables.Count == 1)
				{
					return _selectedITraversables;
				}
			}
			//we want to identify groups from the selected elements
			//first, traverse the selected elements to get the spool groups.
			Graph<ITraversable> _selectionGraph = Traversal.CreateITraversableGraph(elementPool, _selectedITraversables, _viewUnconnectedConnectors, selectedSpoolId);
			//now split
			var _selectionMiniSpools = Traversal.SplitITraversableGraphByConnectivity(elementPool, _selectionGraph, _viewUnconnectedConnectors, selectedSpoolId);
			List<Graph<ITraversable>> _spoolSplitGroupsFromActiveView = new List<Graph<ITraversable>>();
			// 1) only 1 sub element => no change on selection
			// 2) more than 1 sub element => build graph and split selection & active view
			// 3) Spoolall and 0 sub element
			if (_selectionMiniSpools.Count == 1)
			{
				_spoolSplitGroupsFromActiveView = _selectionMiniSpools;
			}
			else if (_selectionMiniSpools.Count > 1)
			{
				//id groups from the active view elements
				Graph<ITraversable> _activeViewGraph = Traversal.CreateITraversableGraph(elementPool, _viewITraversables, _viewUnconnectedConnectors, selectedSpoolId);
				//now split
				var _activeViewMiniSpools = Traversal.SplitITraversableGraphByConnectivity(elementPool, _activeViewGraph, _viewUnconnectedConnectors, selectedSpoolId);

				//build spool split/active view split groups
				foreach (Graph<ITraversable> selectionGroup in _selectionMiniSpools)
				{
					foreach (ITraversable _selectedITraversable in selectionGroup.AdjacencyList.Keys)
					{
						// Each selection group is widened to the active-view group that contains
						// any of its elements. The selection group itself is the fallback when the
						// view has none, and a view group shared by several selection groups is
						// kept once.
						Graph<ITraversable> _activeViewGroup = _activeViewMiniSpools.FirstOrDefault(p => p.AdjacencyList.ContainsKey(_selectedITraversable)) ?? selectionGroup;
						if (!_spoolSplitGroupsFromActiveView.Contains(_activeViewGroup))
						{
							_spoolSplitGroupsFromActiveView.Add(_activeViewGroup);
						}
					}
				}

			}
			else
			{
				// When the selection splits into no groups, an empty list is returned.
				return _activeViewSpoolResults;
			}

			//now get shortest path on this unique elements set
			foreach (var _spoolSplitGroupFromActiveView in _spoolSplitGroupsFromActiveView)
			{
				List<ITraversable> gatheredSelectedElements = new List<ITraversable>();
				List<ITraversable> allowedStarts = new List<ITraversable>();

				foreach (ITraversable _selectedITraversable in _selectedITraversables)
				{
					if (_spoolSplitGroupFromActiveView.AdjacencyList.ContainsKey(_selectedITraversable))
					{
						gatheredSelectedElements.Add(_selectedITraversable);
						//the user may want to use spoolall while click traversal, only look for spool elements if there is no spool mode
						if (selectedSpoolId == null)
						{
							allowedStarts.Add(_selectedITraversable);
						}
						else if ((selectedSpoolId != _invalidId && _selectedITraversable.AssemblyInstanceId == selectedSpoolId) || _selectedITraversable.AssemblyInstanceId == _invalidId)
						{
							allowedStarts.Add(_selectedITraversable);
						}
					}
				}

				foreach (ITraversable start in allowedStarts)
				{
					// The start is removed from the caller's _selectedITraversables, so a later
					// group cannot start again from it. The caller's list is changed by this call.
					_selectedITraversables.Remove(start);

					//build shortest path functions
					if (_spoolSplitGroupFromActiveView.AdjacencyList.ContainsKey(start))
					{
						Func<ITraversable, IEnumerable<ITraversable>> _shortestPathFunction = Graph<ITraversable>.ShortestPathFunction(_spoolSplitGroupFromActiveView, start);
						foreach (var _gatheredSelectedElement in gatheredSelectedElements)
						{
							//avoid the easy short paths
							if (!start.Equals(_gatheredSelectedElement))
							{
								if (_spoolSplitGroupFromActiveView.AdjacencyList.ContainsKey(_gatheredSelectedElement))
								{
									IEnumerable<ITraversable> _shortestPath = _shortestPathFunction(_gatheredSelectedElement);
									_activeViewSpoolResults.AddRange(_shortestPath);
									//get adjacent olets and taps
									if (includeTapsAndOlets)
									{
										// Every element of the path must be a key of the group
										// graph, or the adjacency lookup in
										// GetAdjacentTapsAndOlets throws.
										IEnumerable<ITraversable> _shortestPathTONs = GetAdjacentTapsAndOlets(_spoolSplitGroupFromActiveView, _shortestPath);
										_activeViewSpoolResults.AddRange(_shortestPathTONs);
									}
								}
							}
						}
					}
				}
			}
			_activeViewSpoolResults = _activeViewSpoolResults.Distinct().ToList();
			return _activeViewSpoolResults;
		}

		private static IEnumerable<ITraversable> GetAdjacentTapsAndOlets(Graph<ITraversable> _graph, IEnumerable<ITraversable> _shortestPath)
		{
			List<ITraversable> _tonsFound = new List<ITraversable>();
			foreach (var _bimProElement in _shortestPath)
			{
				// This collects only the direct neighbours of path elements whose FormType counts
				// as an olet or tap.
				_tonsFound.AddRange(_graph.AdjacencyList[_bimProElement].Where(t => global::Elements.FormTypes.IsOLetOrTap(t.FormType)));
			}

			return _tonsFound.Distinct();
		}

		/// <summary>
		/// This builds an undirected graph over the elements that pass the spool filter. A null
		/// allowedSpoolId keeps all elements. "-1" keeps only non-spool elements. Any other id
		/// keeps non-spool elements plus that spool's elements. Bridging works on its own copy of
		/// allUnconnectedConnectors, so the caller's list is left unchanged.
		/// </summary>
		public static Graph<ITraversable> CreateITraversableGraph(ObjectPool<ITraversable> elementPool, IEnumerable<ITraversable> bimproElements, List<ConnectorData> allUnconnectedConnectors, string allowedSpoolId = null)
		{
			allUnconnectedConnectors = allUnconnectedConnectors?.ToList();

			List<ITraversable> filteredBIMProList = bimproElements.ToList();

			// Knowing that path is bidirectional, a valid condition would be:
			// allowedSpoolId == "-1" && startElement.spoolId == "-1" && endElement.spoolId == "-1"
			// allowedSpoolId != "-1" && startElement.spoolId == allowedSpoolId && endElement.spoolId == allowedSpootlId
			// allowedSpoolId != "-1" && startElement.spoolId == "-1" && endElement.spoolId == allowedSpootlId
			// Behaviors breaking those rules does not concern this method

			string _invalidElementId = "-1";

			if (allowedSpoolId != null)
			{
				if (allowedSpoolId != _invalidElementId)
				{
					filteredBIMProList = bimproElements.Where(p => p.AssemblyInstanceId == _invalidElementId || p.AssemblyInstanceId == allowedSpoolId).Select(elt => elt).ToList();
				}
				else
				{
					filteredBIMProList = bimproElements.Where(p => p.AssemblyInstanceId == _invalidElementId).Select(elt => elt).ToList();
				}
			}

			List<Tuple<ITraversable, ITraversable>> _graphConnections = new List<Tuple<ITraversable, ITraversable>>();


			// Two distinct instances sharing an Id would make ToDictionary throw.
			Dictionary<string, ITraversable> _dictionary = filteredBIMProList.Distinct().ToDictionary(p => p.Id, p => p);
			foreach (ITraversable _bimproElement in bimproElements)
			{
				foreach (ConnectorData _connector in _bimproElement.ConnectorDatas)
				{
					if (_dictionary.ContainsKey(_connector.Owner.Id))
					{
						ConnectorData _otherConnector = _connector.ConnectedConnector;

						if (_connector.ConnectedConnector != null)
						{
							if (_dictionary.ContainsKey(_otherConnector.Owner.Id))
							{
								if (!string.IsNullOrWhiteSpace(_otherConnector.Owner.CategoryName) && !DisallowedTraversalCategoryIds.Contains(_otherConnector.Owner.CategoryName))
								{
									ITraversable _otherITraversable = _dictionary[_otherConnector.Owner.Id];
									// For a physical connector, both sides must point at each
									// other. Other connector types are accepted one-sided.
									if (_otherITraversable != null && (_otherConnector.RevitConnectorType != RevitConnectorType.Physical || _otherConnector.ConnectedConnector == _connector))
									{
										// The edge test checks both orders, so A-B and B-A become
										// a single edge. Self-loops are never added.
										if (!_graphConnections.Any(edge => (edge.Item1 == _bimproElement && edge.Item2 == _otherITraversable) || (edge.Item2 == _bimproElement && edge.Item1 == _otherITraversable)) && _bimproElement != _otherITraversable)
										{
											_graphConnections.Add(new Tuple<ITraversable, ITraversable>(_bimproElement, _otherITraversable));
										}
									}
								}
							}
						}
						else
						{
							//seek for unconnected connectors in the full set, to overcome missing connections.
							ConnectorData _otherConnectorsFromAll = allUnconnectedConnectors.FirstOrDefault(p => p.Owner.Id != _connector.Owner.Id && ConnectorsAreConnectable(p, _connector));

							if (_otherConnectorsFromAll != null
								&& !string.IsNullOrWhiteSpace(_otherConnectorsFromAll.Owner.CategoryName)
								&& !DisallowedTraversalCategoryIds.Contains(_otherConnectorsFromAll.Owner.CategoryName)
								&& _dictionary.ContainsKey(_otherConnectorsFromAll.Owner.Id))
							{
								ITraversable _otherITraversable = _dictionary[_otherConnectorsFromAll.Owner.Id];
								if (_otherITraversable != null)
								{
									if (_otherConnectorsFromAll.RevitConnectorType != RevitConnectorType.Physical || _otherConnectorsFromAll.ConnectedConnector == _connector)
									{
										if (!_graphConnections.Any(edge => (edge.Item1 == _bimproElement && edge.Item2 == _otherITraversable) || (edge.Item2 == _bimproElement && edge.Item1 == _otherITraversable)) && _bimproElement != _otherITraversable)
										{
											//found a connector not connected but including 2 owners and could be an actual ignored connection
											//and alter the real nature of revit connection to logical.
											allUnconnectedConnectors.Remove(_connector);
											allUnconnectedConnectors.Remove(_otherConnectorsFromAll);
											_graphConnections.Add(new Tuple<ITraversable, ITraversable>(_bimproElement, _otherITraversable));
										}
									}
								}
							}
						}
					}
				}
			}

			return new Graph<ITraversable>(filteredBIMProList, _graphConnections);
		}
		/// <summary>
		/// This splits the graph into connected groups. Isolated elements become single-element
		/// groups. Each other group is gathered by a depth-first search started from a
		/// not-yet-gathered end, meaning an element with exactly one neighbour, or from any
		/// not-yet-gathered element when the group has no end, as in a closed loop.
		/// </summary>
		public static List<Graph<ITraversable>> SplitITraversableGraphByConnectivity(ObjectPool<ITraversable> elementPool, Graph<ITraversable> _fullGraph, List<ConnectorData> allUnconnectedConnectors, string allowedSpoolId = null)
		{
			List<HashSet<ITraversable>> _sets = new List<HashSet<ITraversable>>();
			List<ITraversable> gatheredIds = new List<ITraversable>();

			foreach (ITraversable bIMProObj in _fullGraph.AdjacencyList.Where(p => p.Value.Count == 0).Select(p => p.Key))
			{
				_sets.Add(new HashSet<ITraversable>() { bIMProObj });
			}

			//start the search from ends
			int iterationsCounter = 1;
			var _ends = _fullGraph.AdjacencyList.Keys.Select(p => p).Where(p => _fullGraph.AdjacencyList[p].Count == 1);
			do
			{
				ITraversable firstNotGathered = _ends.LastOrDefault(p => !_sets.Any(q => q.Contains(p))) ?? _fullGraph.AdjacencyList.Keys.FirstOrDefault(p => !_sets.Any(q => q.Contains(p)));

				if (firstNotGathered == null)
					break;

				ITraversable startElement = firstNotGathered;
				if (startElement == null)
					break;

				var nextList = Graph<ITraversable>.DepthFirstSearch(_fullGraph, startElement);
				//rebuild a new HashSet from DFS result
				HashSet<ITraversable> _nextSet = new HashSet<ITraversable>(nextList);

				_sets.Add(_nextSet);
				gatheredIds.AddRange(_nextSet.Select(p => p));
				gatheredIds = gatheredIds.Distinct().ToList();
				iterationsCounter++;

			}
			while (gatheredIds.Count < _fullGraph.AdjacencyList.Count || iterationsCounter <= 10);
			List<Graph<ITraversable>> _results = new List<Graph<ITraversable>>();
			foreach (HashSet<ITraversable> _hashset in _sets)
			{
				// Each group is rebuilt as its own graph with the same spool filter, and bridging
				// works on its own copy of the unconnected pool.
				Graph<ITraversable> _potentialGraph = CreateITraversableGraph(elementPool, _hashset, allUnconnectedConnectors, allowedSpoolId);
				_results.Add(_potentialGraph);
			}
			return _results;
		}

		#region helpers
		/// <summary>
		/// don't discard Connection type criteria: we can validate connectors to forcly connect MEP ans insulation pipes
		/// </summary>
		internal static bool ConnectorsAreConnectable(ConnectorData _connector, ConnectorData _otherConnector)
		{
			if (_connector.Owner.Id == _otherConnector.Owner.Id)
			{
				return false;
			}
			// Revit lengths are in feet, so 0.25 / 12 is a quarter inch, about 0.0208 ft.
			double _maxDistanceOfConnectorsFromUserSettings = 0.25 / 12.0;//0.25 inches
			if (_connector.DistanceTo(_otherConnector) > _maxDistanceOfConnectorsFromUserSettings)
			{
				return false;
			}
			if (_connector.Shape != _otherConnector.Shape)
			{
				return false;
			}
			// Shapes were already equal, so only one side needs checking.
			if (_connector.Shape == "Invalid")
			{
				return false;
			}
			double _calculatedDiameter = 0.0;
			if (_connector.Shape == "Round")
			{
				if (!_connector.Diameter.HasValue || !_otherConnector.Diameter.HasValue)
				{
					return false;
				}
				if (Math.Abs(_connector.Diameter.Value - _otherConnector.Diameter.Value) <= 1e-09)
				{
					_calculatedDiameter = _connector.Diameter.Value;
				}
				else
				{
					return false;
				}
			}
			else
			{
				if (!_connector.Width.HasValue || !_connector.Length.HasValue || !_otherConnector.Width.HasValue || !_otherConnector.Length.HasValue)
				{
					return false;
				}
				// A rectangular connector matches whether its width and length line up directly or
				// are swapped, so 1 x 0.5 ft matches 0.5 x 1 ft.
				if (Math.Abs(_connector.Width.Value - _otherConnector.Width.Value) <= 1e-09 && Math.Abs(_connector.Length.Value - _otherConnector.Length.Value) <= 1e-09
					|| Math.Abs(_connector.Width.Value - _otherConnector.Length.Value) <= 1e-09 && Math.Abs(_connector.Length.Value - _otherConnector.Width.Value) <= 1e-09)
				{
					// This is the mean side length. For 1 x 0.5 ft it is 0.75 ft, and it serves
					// only as a size bound below.
					_calculatedDiameter = (_connector.Width.Value + _connector.Length.Value) * 0.5;
				}
				else
				{
					return false;
				}
			}
			if (_calculatedDiameter <= 1e-09)
			{
				return false;
			}
			// The distance is already at most a quarter inch, so this fails only for connectors
			// smaller than the gap between them.
			if (_connector.DistanceTo(_otherConnector) <= _calculatedDiameter)
			{
				return true;
			}
			return false;
		}
		#endregion
	}
}
