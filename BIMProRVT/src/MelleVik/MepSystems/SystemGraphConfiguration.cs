
/*
 * Bundles one connectable factory per run kind (cable tray, conduit, duct and pipe) plus a
 * wire-works conduit factory. All are fixed at construction because every setter is private.
 * SystemGraphCollection.AddConnectables hands the whole bundle to
 * SystemGraphHelper.GetSystemGraphs.
 */
namespace MelleVik.MepSystems
{
    public class SystemGraphConfiguration
    {
        /// <summary>
        /// Each factory builds connectables for one kind of run; the wire-works factory may be
        /// passed as null.
        /// </summary>
        public SystemGraphConfiguration(IConnectableFactory cableTrayConnectableFactory, 
            IConnectableFactory conduitConnectableFactory, 
            IConnectableFactory ductConnectableFactory, IConnectableFactory pipeConnectableFactory, 
            IWireWorksConnectableFactory wireWorksConduitConnectableFactory)
        {
            // No argument is checked, so a null factory is stored as given; SystemGraphCollection
            // passes null only in the wire-works slot.
            CableTrayConnectableFactory = cableTrayConnectableFactory;
            ConduitConnectableFactory = conduitConnectableFactory;
            DuctConnectableFactory = ductConnectableFactory;
            PipeConnectableFactory = pipeConnectableFactory;
            WireWorksConduitConnectableFactory = wireWorksConduitConnectableFactory;
        }

        public IConnectableFactory CableTrayConnectableFactory { get; private set; }

        public IConnectableFactory ConduitConnectableFactory { get; private set; }

        public IConnectableFactory DuctConnectableFactory { get; private set; }

        public IConnectableFactory PipeConnectableFactory { get; private set; }

        public IWireWorksConnectableFactory WireWorksConduitConnectableFactory { get; private set; }
    }
}
