/*
 * Repairs connections on MEP elements that a Revit updater reports as modified. For each modified
 * element that still exists and has a connector manager, it walks every connector's references and
 * collects the pairs that haveDisconnection flags. Only after that scan does it hand each pair to
 * the inherited processDisconnection. The whole loop runs through ExceptionsExtensions.RunSafe,
 * together with an error message and a second action that clears the document's queue on
 * newConnectionCreationEventHandler.
 */
namespace DirectShapeControl.Utils.Updaters.Managers.HangerManagers
{
    using Autodesk.Revit.ApplicationServices;
    using Autodesk.Revit.DB;
    using DirectShapeControl.Extensions;
    using static DirectShapeControl.Static.Constants.Geometry;
    using BradeLia.Revit.ElementDistillation;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;

    /// <summary>
    /// MEF exports this class under the HangerManager contract, so it is found through composition
    /// rather than constructed directly.
    /// </summary>
    [Export(typeof(HangerManager))]
    internal class MepDisconnectHandleManager : MepDisconnectManager
    {
        public override int Order
        {
            get
            {
                return 1;
            }
        }

        public override void Handle(UpdaterData data)
        {
            Document document = data.GetDocument();
            ICollection<ElementId> modifiedIds = data.GetModifiedElementIds();

            // The first delegate does the work; the message and the queue-clearing delegate are
            // the other two arguments RunSafe receives.
            ExceptionsExtensions.RunSafe(
                () =>
                {
                    foreach (ElementId modifiedId in modifiedIds)
                    {
                        Element mep = document.GetElement(modifiedId);
                        // GetElement can return null for an id that no longer resolves, so such
                        // ids are skipped.
                        if (mep != null)
                        {
                            checkDisconnect(mep);
                        }
                    }
                }, "Updater MDHM: it is unable to fix broken connections.",
                () =>
                {
                    newConnectionCreationEventHandler.ClearQueue(document);
                });
        }

        private void checkDisconnect(Element mep)
        {
            ConnectorManager connectorManager = Connectors.GetConnectorManager(mep);
            if (connectorManager != null)
            {
                parseConnectorsToCheckDisconnect(connectorManager);
            }
        }

        private void parseConnectorsToCheckDisconnect(ConnectorManager connectorManager)
        {
            // Pairs are gathered first, so processDisconnection never runs while Connectors or
            // AllRefs is still being enumerated.
            List<Tuple<Connector, Connector>> brokenPairToHandle = new List<Tuple<Connector, Connector>>();

            foreach (Connector connector in connectorManager.Connectors)
            {
                foreach (Connector connectedConnector in connector.AllRefs)
                {
                    if (haveDisconnection(connector, connectedConnector))
                    {
                        brokenPairToHandle.Add(new Tuple<Connector, Connector>(connector, connectedConnector));
                    }
                }
            }

            foreach (Tuple<Connector, Connector> connectorPair in brokenPairToHandle)
            {
                // The validity check is repeated because handling an earlier pair may leave a
                // later pair's connector invalid.
                if (connectorPair.Item1.IsValidObject && connectorPair.Item2.IsValidObject)
                {
                    processDisconnection(connectorPair.Item1, connectorPair.Item2);
                }
            }
        }

        private bool haveDisconnection(Connector connector, Connector connectedConnector)
        {
            // All three must hold: the referenced connector is an End connector, the two are still
            // connected, and their Z axes are at most ten degrees apart. Example: Z axes angled at
            // 0 radians qualify, while opposite axes at π radians do not.
            return connectedConnector.ConnectorType == ConnectorType.End &&
                   connector.IsConnectedTo(connectedConnector) &&
                   connector.CoordinateSystem.BasisZ.AngleTo(connectedConnector.CoordinateSystem.BasisZ) <= Angles.TEN_DEGREES;
        }
    }
}
