using System;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Traversal
{
	/// <summary>
	/// Traversal.Graph class
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public class Graph<T>
	{
		/// <summary>
		/// A adjacency list represents a map of each vertices of lists of other vertices that are directly adjacent to it
		/// </summary>
		public Dictionary<T, HashSet<T>> AdjacencyList { get; } = new Dictionary<T, HashSet<T>>();

		/// <summary>
		/// The initializer on AdjacencyList already made a dictionary; it is replaced here. Each
		/// graph gets a new Guid, so equality is by instance identity and not by content.
		/// </summary>
		public Graph() { _id = Guid.NewGuid(); AdjacencyList = new Dictionary<T, HashSet<T>>(); }
		/// <summary>
		/// initializes an undirected graph
		/// </summary>
		/// <param name="vertices"></param>
		/// <param name="edges"></param>
		public Graph(IEnumerable<T> vertices, IEnumerable<Tuple<T, T>> edges) : this()
		{
			foreach (var vertex in vertices)
			{
				AddVertex(vertex);
			}
			foreach (var edge in edges)
			{
				AddEdge(edge);
			}
		}
		/// <summary>
		/// adds an edge to an undirected graph
		/// </summary>
		/// <param name="edge"></param>
		public void AddEdge(Tuple<T, T> edge)
		{
			// An edge whose ends were not both added as vertices is ignored silently. Adding it in
			// both directions keeps the graph undirected.
			if (AdjacencyList.ContainsKey(edge.Item1) && AdjacencyList.ContainsKey(edge.Item2))
			{
				AdjacencyList[edge.Item1].Add(edge.Item2);
				AdjacencyList[edge.Item2].Add(edge.Item1);
			}
		}
		/// <summary>
		/// adds a vertex to an undirected graph
		/// </summary>
		/// <param name="vertex"></param>
		public void AddVertex(T vertex)
		{
			// This replaces an existing vertex's neighbour set, so re-adding a vertex drops its
			// edges on this side only, while its neighbours still list it.
			AdjacencyList[vertex] = new HashSet<T>();
		}
		public static HashSet<T0> BreadthFirstSearch<T0>(Graph<T0> graph, T0 start)
		{
			var visited = new HashSet<T0>();
			if (!graph.AdjacencyList.ContainsKey(start))
			{
				return visited;
			}
			var queue = new Queue<T0>();
			queue.Enqueue(start);
			while (queue.Count > 0)
			{
				var vertex = queue.Dequeue();
				// A vertex can be queued more than once before it is visited; this check makes
				// sure it is processed only once.
				if (!visited.Contains(vertex))//We do not want to visit the same vertex 
				{
					visited.Add(vertex);
					foreach (var neighbor in graph.AdjacencyList[vertex])
					{
						if (!visited.Contains(neighbor))
						{
							queue.Enqueue(neighbor);
						}
					}
				}
			}
			return visited;
		}
		/// <summary>
		/// performs a BFS on this graph and runs the pre-visit action
		/// </summary>
		/// <typeparam name="T0"></typeparam>
		/// <param name="graph"></param>
		/// <param name="start"></param>
		/// <param name="preVisit">given a node, performs an action</param>
		/// <returns>a set of all visited vertices</returns>
		public static HashSet<T0> BreadthFirstSearch<T0>(Graph<T0> graph, T0 start, Action<T0> preVisit)
		{
			var visited = new HashSet<T0>();
			if (!graph.AdjacencyList.ContainsKey(start))
			{
				return visited;
			}
			var queue = new Queue<T0>();
			queue.Enqueue(start);
			while (queue.Count > 0)
			{
				var vertex = queue.Dequeue();
				if (!visited.Contains(vertex))
				{
					preVisit?.Invoke(vertex);
					visited.Add(vertex);
					foreach (var neighbor in graph.AdjacencyList[vertex])
					{
						if (!visited.Contains(neighbor))
						{
							queue.Enqueue(neighbor);
						}
					}
				}
			}
			return visited;
		}
		public static HashSet<T0> DepthFirstSearch<T0>(Graph<T0> graph, T0 start)
		{
			var visited = new HashSet<T0>();
			if (!graph.AdjacencyList.ContainsKey(start))
			{
				return visited;
			}
			var stack = new Stack<T0>();
			stack.Push(start);
			while (stack.Count > 0)
			{
				// The stack gives last-pushed-first order, so neighbours are explored in the
				// reverse of the HashSet's order.
				var vertex = stack.Pop();
				if (!visited.Contains(vertex))
				{
					visited.Add(vertex);
					foreach (var neighbor in graph.AdjacencyList[vertex])
					{
						if (!visited.Contains(neighbor))
						{
							stack.Push(neighbor);
						}
					}
				}
			}
			return visited;
		}
		public static HashSet<T0> DepthFirstSearch<T0>(Graph<T0> graph, T0 start, Action<T0> preVisit)
		{
			var visited = new HashSet<T0>();
			if (!graph.AdjacencyList.ContainsKey(start))
			{
				return visited;
			}
			var stack = new Stack<T0>();
			stack.Push(start);
			while (stack.Count > 0)
			{
				var vertex = stack.Pop();
				if (!visited.Contains(vertex))
				{
					preVisit?.Invoke(vertex);
					visited.Add(vertex);
					foreach (var neighbor in graph.AdjacencyList[vertex])
					{
						if (!visited.Contains(neighbor))
						{
							stack.Push(neighbor);
						}
					}
				}
			}
			return visited;
		}
		/// <summary>
		/// A BFS runs once and records each vertex's parent; the returned function then builds
		/// paths from that map. Start can get a parent entry through a neighbour, but the walk
		/// stops at start before using it.
		/// </summary>
		public static Func<T0, IEnumerable<T0>> ShortestPathFunction<T0>(Graph<T0> graph, T0 start)
		{
			var _previous = new Dictionary<T0, T0>();
			var queue = new Queue<T0>();
			if (graph.AdjacencyList.ContainsKey(start))
			{
				queue.Enqueue(start);
			}
			while (queue.Count > 0)
			{
				var vertex = queue.Dequeue();
				foreach (var neighbor in graph.AdjacencyList[vertex])
				{
					if (!_previous.ContainsKey(neighbor))
					{
						_previous[neighbor] = vertex;
						queue.Enqueue(neighbor);
					}
				}
			}
			return v =>
			{
				var path = new List<T0>();
				// If start is missing or isolated, _previous is empty and every query gets an
				// empty path.
				if (_previous.Count == 0)
				{
					return path;
				}
				var node = v;
				while (!node.Equals(start))
				{
					path.Add(node);
					// An unreachable vertex has no path from start, so the result is an empty path.
					if (!_previous.ContainsKey(node))
					{
						return new List<T0>();
					}
					node = _previous[node];
				}
				path.Add(start);
				path.Reverse();
				return path;
			};
		}
		//Needed something unique to represent a hashcode for any generic type T
		private Guid _id;

		public override bool Equals(object obj)
		{
			return obj is Graph<T> gT && gT._id == this._id;
		}

		public override int GetHashCode()
		{
			// The hash depends only on the Guid, which matches Equals.
			return 2108858624 + EqualityComparer<Guid>.Default.GetHashCode(_id);
		}
	}
}
