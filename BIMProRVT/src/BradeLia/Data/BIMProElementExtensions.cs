/*
 * Builds a connection graph over a list of elements and flattens its adjacency list into upload
 * records. Both methods pass the elements and the shared element pool to the traversal graph
 * builder with an empty connector list, then skip nodes that have no neighbours. The first method
 * emits one record per source-destination pair. The second emits one record per source, listing
 * all its destinations and stamped with the job id and model name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BradeLia.Traversal;

using Elements;

using Creation;
using BradeLia.Geometry;
using PriraFen.Controllers_2_5;

namespace BradeLia.Data
{
    public static class BIMProElementExtensions
    {
        internal static List<PreSpoolingGraphingDataEdge> AsPreSpoolingGraphingDataEdge<T>(this List<BIMProElement> bimproElements, ObjectPool<ITraversable> elementPool)
        {
            // A set, so repeated pairs collapse. This depends on the edge type's Equals and
            // GetHashCode, and the returned list follows set enumeration order, which is
            // unspecified.
            var edges = new HashSet<PreSpoolingGraphingDataEdge>();

            var graph = Traversal.Traversal.CreateITraversableGraph(elementPool, bimproElements, new List<ConnectorData>());

            foreach (var _edge in graph.AdjacencyList)
            {
                if (_edge.Value.Count != 0)
                {
                    foreach (var _destination in _edge.Value)
                    {
                        // Each record carries both the ReadGuid value and the UniqueId for each
                        // end of the edge.
                        var _newEdge = new PreSpoolingGraphingDataEdge()
                        {
                            FromGloballyUniqueId = _edge.Key.ReadGuid(),
                            FromUniqueId = _edge.Key.UniqueId,
                            ToGloballyUniqueId = _destination.ReadGuid(),
                            ToUniqueId = _destination.UniqueId
                        };

                        if (!edges.Contains(_newEdge))
                        {
                            edges.Add(_newEdge);
                        }
                    }
                }
            }

            return edges.ToList();
        }


        //SF - 32

        internal static PreSpoolingGraphingData AsPreSpoolingGraphingData_SF32<T>(this List<BIMProElement> bimproElements, ObjectPool<ITraversable> elementPool, int jobId, string modelName)
        {
            // Unlike the method above, this does no de-duplication. A source with three neighbours
            // yields one entry with three Tos.
            var result = new PreSpoolingGraphingData() { JobId = jobId, ModelName = modelName };

            var graph = Traversal.Traversal.CreateITraversableGraph(elementPool, bimproElements, new List<ConnectorData>());

            result.GraphEdges = new List<PreSpoolingGraphingDataEdge_Simple>();

            foreach (var _edge in graph.AdjacencyList)
            {
                if (_edge.Value.Count != 0)
                {
                    var _graphEdge = new PreSpoolingGraphingDataEdge_Simple()
                    {
                        From = _edge.Key.ReadGuid(),
                        FromUniqueId = _edge.Key.UniqueId,
                        Tos = _edge.Value.Select(to => new PreSpoolingGraphingDataEdge_Simple_To { To = to.ReadGuid(), ToUniqueId = to.UniqueId }).ToList()
                    };

                    result.GraphEdges.Add(_graphEdge);
                }
            }

            return result;
        }

    }
}
