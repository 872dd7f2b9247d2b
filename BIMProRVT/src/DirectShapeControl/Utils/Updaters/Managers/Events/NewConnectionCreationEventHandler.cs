/*
 * Queues pairs of elements to be connected and joins them when raised as an external event.
 * AddToQueue stores the owner element ids in the ConnectorsCache for that document. Execute reads
 * that list for the active document and picks a connector pair for each element pair: first end
 * connectors that nearly coincide, otherwise the nearest end connectors within a wider tolerance.
 * Each connection is made in its own transaction inside one transaction group, and the queue is
 * dropped after every run, whether it was committed or rolled back.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using DirectShapeControl.Static;
using DirectShapeControl.Utils.Updaters.Managers.Events.Cache;
using BradeLia.Revit;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using System;

namespace DirectShapeControl.Utils.Updaters.Managers.Events
{
	class NewConnectionCreationEventHandler : IExternalEventHandler
	{
		public void Execute(UIApplication app)
		{
			Document document = app.ActiveUIDocument.Document;

			using (TransactionGroup tg = new TransactionGroup(document, Constants.Transactions.CONNECTION_CREATION_GROUP))
			{
				tg.Start();
				try
				{
					createConnections(document);
					// Assimilate merges the per-connection transactions into a single undo step,
					// while an exception rolls all of them back.
					tg.Assimilate();
				}
				catch (Exception)
				{
					tg.RollBack();
				}
			}

			// This sits outside the try block, so the queue is cleared even after a rollback.
			ConnectorsCache.Instance(document).ClearCache();
		}

		public void AddToQueue(Connector connector1, Connector connector2)
		{
			string connector1DocUniqueId = connector1.Owner.Document.PathName + connector1.Owner.Document.ProjectInformation.UniqueId;
			string connector2DocUniqueId = connector2.Owner.Document.PathName + connector2.Owner.Document.ProjectInformation.UniqueId;

			// Pairs whose connectors belong to different documents are ignored, because one cache
			// holds ids for a single document.
			if (connector1DocUniqueId.Equals(connector2DocUniqueId))
			{
				// Only element ids are stored, and the connectors are looked up again when the
				// event runs.
				ConnectorsCache.Instance(connector1.Owner.Document).AddConnectors(new Tuple<int, int>(connector1.Owner.Id.GetValue_Integer(), connector2.Owner.Id.GetValue_Integer()));
			}
		}

		public void ClearQueue(Document document)
		{
			ConnectorsCache.Instance(document).ClearCache();
		}

		private void createConnections(Document document)
		{
			foreach (Tuple<int, int> pair in ConnectorsCache.Instance(document).GalrinixToConnect)
			{
				Element fromPart = document.GetElement(ElementIdUtils.New(pair.Item1));
				Element toPart = document.GetElement(ElementIdUtils.New(pair.Item2));

				// Elements deleted since they were queued come back null and are skipped.
				if (fromPart != null && toPart != null)
				{
					(Connector fromConnector, Connector toConnector) = getConnectorsForConnection(fromPart, toPart);

					if (fromConnector != null && toConnector != null)
					{
						createConnection(fromConnector, toConnector);
					}
				}
			}
		}

		private (Connector, Connector) getConnectorsForConnection(Element fromPart, Element toPart)
		{
			ConnectorManager connectorManagerFrom = Connectors.GetConnectorManager(fromPart);
			ConnectorManager connectorManagerTo = Connectors.GetConnectorManager(toPart);
			// This tolerance is wider than the one getIntersectedConnectors uses.
			double increasedTolerance = 0.08333333333333333;

			(Connector fromConnector, Connector toConnector) = getIntersectedConnectors(connectorManagerFrom, connectorManagerTo);

			// The nearest-connector search runs only when the close-match search found no pair.
			if (fromConnector == null || toConnector == null)
			{
				(fromConnector, toConnector) = getNearestConnectors(connectorManagerFrom, connectorManagerTo, increasedTolerance);
			}

			return (fromConnector, toConnector);
		}

		private (Connector, Connector) getIntersectedConnectors(ConnectorManager connectorManagerFrom, ConnectorManager connectorManagerTo)
		{
			Connector connectorFrom = null;
			Connector connectorTo = null;
			double intersectTolerance = 0.0026041666666666665; // Tolerance for intersection in feet

			foreach (Connector fromConnector in connectorManagerFrom?.Connectors)
			{
				foreach (Connector toConnector in connectorManagerTo?.Connectors)
				{
					// Only End connectors count, and if several pairs fall within tolerance, the
					// last one visited is kept.
					if (fromConnector.ConnectorType == ConnectorType.End && toConnector.ConnectorType == ConnectorType.End &&
						fromConnector.Origin.DistanceTo(toConnector.Origin) <= intersectTolerance)
					{
						connectorFrom = fromConnector;
						connectorTo = toConnector;
					}
				}
			}

			return (connectorFrom, connectorTo);
		}

		private (Connector, Connector) getNearestConnectors(ConnectorManager connectorManagerFrom, ConnectorManager connectorManagerTo, double tolerance = 0.08333333333333333)
		{
			Connector connectorFrom = null;
			Connector connectorTo = null;
			double minDistance = double.MaxValue;

			foreach (Connector fromConnector in connectorManagerFrom?.Connectors)
			{
				foreach (Connector toConnector in connectorManagerTo?.Connectors)
				{
					double distance = double.MaxValue;
					if (fromConnector.ConnectorType == ConnectorType.End && toConnector.ConnectorType == ConnectorType.End)
					{
						double currentDistance = fromConnector.Origin.DistanceTo(toConnector.Origin);
						distance = currentDistance;
						// The strict less-than keeps the first pair found at the smallest
						// distance. Pairs beyond the tolerance are never chosen, so both results
						// stay null when none qualify.
						if (currentDistance < minDistance && distance <= tolerance)
						{
							minDistance = distance;
							connectorFrom = fromConnector;
							connectorTo = toConnector;
						}
					}
				}
			}

			return (connectorFrom, connectorTo);
		}

		private void createConnection(Connector from, Connector to)
		{
			from.Owner.Document.WrapInTransaction(() =>
			{
				// Two fabrication parts are joined with ConnectAndCouple, and any other mix uses a
				// plain ConnectTo.
				if (from.Owner is FabricationPart && to.Owner is FabricationPart)
					FabricationPart.ConnectAndCouple(from.Owner.Document, from, to);
				else
					from.ConnectTo(to);

			}, Constants.Transactions.CONNECTION_CREATION);
		}

		public string GetName()
		{
			return "DALRONO BradeLia MEP new connection";
		}
	}
}
