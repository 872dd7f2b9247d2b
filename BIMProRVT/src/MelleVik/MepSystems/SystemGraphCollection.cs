/*
 * Keeps the system graphs built from element ids together with the dictionaries that connectable
 * factories share through it. Factories look up cached connectables in ConnectableDict and
 * register branch pieces in BranchConnectableDict. AddConnectables drops ids already present and
 * builds graphs for the rest through SystemGraphHelper.GetSystemGraphs. It then rebuilds
 * AllConnectableLists for every graph and relinks branch connectables to the graph ends.
 * GetSystemElementIdList reads everything back as one list of distinct ids covering run members,
 * hangers, their seismic supports and branches.
 */
using Autodesk.Revit.DB;
using SydeNor.MepSystems.Model;
using System.Collections.Generic;
using System.Linq;

namespace MelleVik.MepSystems
{
    public class SystemGraphCollection
    {
        /// <summary>
        /// The document, mapping manager and settings are held only to be passed on to
        /// SystemGraphHelper.GetSystemGraphs.
        /// </summary>
        private Document document;
        private ISystemMappingManager systemMappingManager;
        private IProjectSettings projectSettings;

        /// <summary>
        /// Holds one list per graph, in the same order as SystemGraphList after each
        /// AddConnectables call; unlike the other collections it has a public setter.
        /// </summary>
        public List<List<ConnectableBase>> AllConnectableLists { get; set; }
        public Dictionary<string, IAttachment> AttachmentDict { get; private set; }
        public Dictionary<string, ConnectableBase> ConnectableDict { get; private set; }
        public Dictionary<string, ConnectableBase> BranchConnectableDict { get; private set; }
        public List<SystemGraph> SystemGraphList { get; private set; }

        //----------------------------------------------------------------------

        internal SystemGraphCollection(Document document, ISystemMappingManager systemMappingManager, IProjectSettings projectSettingsInstance)
        {
            // Every collection starts empty rather than null, so the first AddConnectables call
            // and the factories can use them directly.
            AllConnectableLists = new List<List<ConnectableBase>>();
            AttachmentDict = new Dictionary<string, IAttachment>();
            BranchConnectableDict = new Dictionary<string, ConnectableBase>();
            ConnectableDict = new Dictionary<string, ConnectableBase>();
            this.document = document;
            SystemGraphList = new List<SystemGraph>();
            this.systemMappingManager = systemMappingManager;
            projectSettings = projectSettingsInstance;
        }

        //----------------------------------------------------------------------

        public void AddConnectables(IEnumerable<ElementId> elementIds)
        {
            // Ids already in any existing graph are skipped so elements are not added twice.
            List<ElementId> newIds = new List<ElementId>();
            // Each id is compared against every connectable of every graph, so the cost grows with
            // ids times existing members; an id repeated within elementIds is kept each time it
            // appears.
            foreach (ElementId id in elementIds)
            {
                bool found = false;
                foreach (SystemGraph systemGraph in SystemGraphList)
                {
                    foreach (ConnectableBase conn in systemGraph.GetAllConnectablesInOrder())
                    {
                        if (id == conn.Element.Id)
                        {
                            // This break ends the member scan, and the outer break stops scanning
                            // further graphs once the id is found.
                            found = true;
                            break;
                        }
                    }
                    if (found)
                    {
                        break;
                    }
                }
                if (!found)
                {
                    newIds.Add(id);
                }
            }
            // When every id is already known, nothing is rebuilt and AllConnectableLists keeps its
            // previous content.
            if (newIds.Count > 0)
            {
                // The same collection is passed in so factories can register branches and reuse
                // cached connectables.
                List<SystemGraph> systemGraphs = SystemGraphHelper.GetSystemGraphs(document, new SystemGraphConfiguration(new CableTrayConnectableFactory(),
                    new ConduitConnectableFactory(), 
                    new DuctConnectableFactory(), new PipeConnectableFactory(), null),
                    newIds, this, systemMappingManager, projectSettings);
                // New graphs are appended after the existing ones, so earlier graph positions stay
                // the same.
                SystemGraphList.AddRange(systemGraphs);
                // The per-graph lists are rebuilt for all graphs, old and new, since branch links
                // may now reach the new ones.
                AllConnectableLists.Clear();
                foreach (SystemGraph systemGraph in SystemGraphList)
                {
                    // Keyed by UniqueId and filled through the indexer, so a repeated connectable
                    // overwrites the earlier entry rather than throwing.
                    Dictionary<string, ConnectableBase> connectableDict = new Dictionary<string, ConnectableBase>();
                    List<ConnectableBase> connectableList = new List<ConnectableBase>();
                    foreach (ConnectableBase conn in systemGraph.GetAllConnectablesInOrder())
                    {
                        connectableList.Add(conn);
                        connectableDict[conn.UniqueId] = conn;
                    }

                    // Every branch in the collection is visited for every graph, including
                    // branches registered while earlier graphs were built.
                    foreach (ConnectableBase connectable in BranchConnectableDict.Values)
                    {
                        // Each branch is relinked to this graph's connectables. When the branch
                        // touches the first or last member, that end is linked back so both sides
                        // hold the connection. A graph with no connectables would make First and
                        // Last throw.
                        connectable.UpdateConnections(connectableDict);
                        // The first end is tested before the last, so a branch touching both ends
                        // is linked back only to the first. Example: for members A, B, C and a
                        // branch connected to C, C gets an UpdateConnections call with a
                        // dictionary holding just that branch.
                        if (connectable.Connections.Select(c => c.Connectable2.UniqueId).Contains(connectableList.First().UniqueId))
                        {
                            Dictionary<string, ConnectableBase> newDict = new Dictionary<string, ConnectableBase>();
                            newDict[connectable.UniqueId] = connectable;
                            connectableList.First().UpdateConnections(newDict);
                        }
                        else if (connectable.Connections.Select(c => c.Connectable2.UniqueId).Contains(connectableList.Last().UniqueId))
                        {
                            Dictionary<string, ConnectableBase> newDict = new Dictionary<string, ConnectableBase>();
                            newDict[connectable.UniqueId] = connectable;
                            connectableList.Last().UpdateConnections(newDict);
                        }
                    }

                    // Added only after relinking, so AllConnectableLists[i] matches
                    // SystemGraphList[i].
                    AllConnectableLists.Add(connectableList);
                }
            }
        }

        //----------------------------------------------------------------------

        public List<ElementId> GetSystemElementIdList()
        {
            // The result keeps first-seen order. It uses GetAllConnectables rather than the
            // ordered listing, and each Contains is a linear scan of the growing list.
            List<ElementId> ids = new List<ElementId>();
            foreach (SystemGraph systemGraph in SystemGraphList)
            {
                foreach (ConnectableBase connectable in systemGraph.GetAllConnectables())
                {
                    if (!ids.Contains(connectable.Element.Id))
                    {
                        ids.Add(connectable.Element.Id);
                    }
                    // Collects hangers and their braces as well as run elements; the Contains
                    // checks keep the list free of duplicates.
                    foreach (HangerAttachment hangerAttachment in connectable.Attachments)
                    {
                        // The foreach casts each attachment to HangerAttachment, so every
                        // attachment reached here must be one.
                        if (!ids.Contains(hangerAttachment.Element.Id))
                        {
                            ids.Add(hangerAttachment.Element.Id);
                        }
                        foreach (SeismicSupport seismicSupport in hangerAttachment.LongitudinalSeismicSupports)
                        {
                            if (!ids.Contains(seismicSupport.Element.Id))
                            {
                                ids.Add(seismicSupport.Element.Id);
                            }
                        }
                        foreach (SeismicSupport seismicSupport in hangerAttachment.TransverseSeismicSupports)
                        {
                            if (!ids.Contains(seismicSupport.Element.Id))
                            {
                                ids.Add(seismicSupport.Element.Id);
                            }
                        }
                        foreach (SeismicSupport seismicSupport in hangerAttachment.SplayedSeismicSupports)
                        {
                            if (!ids.Contains(seismicSupport.Element.Id))
                            {
                                ids.Add(seismicSupport.Element.Id);
                            }
                        }
                    }
                }
            }
            // Branch connectables are not run members, so they are added separately.
            foreach (ConnectableBase connectable in BranchConnectableDict.Values)
            {
                // A branch whose element already appeared as a run member or attachment is not
                // listed a second time.
                if (!ids.Contains(connectable.Element.Id))
                {
                    ids.Add(connectable.Element.Id);
                }
            }
            return ids;
        }

        //----------------------------------------------------------------------

        public override string ToString()
        {
            // Reports counts only; the null-conditional operator turns a null collection into
            // empty text, e.g. "AllConnectableLists = ;".
            return "name: " + GetType().FullName + "; " + "List<List<ConnectableBase>> AllConnectableLists = " + AllConnectableLists?.Count + "; " + "Dictionary<string, IAttachment> AttachmentDict = " + AttachmentDict?.Count + "; " + "Dictionary<string, ConnectableBase> ConnectableDict = " + ConnectableDict?.Count + "; " + "Dictionary<string, ConnectableBase> BranchConnectableDict = " + BranchConnectableDict?.Count + "; " + "List<SystemGraph> SystemGraphList = " + SystemGraphList?.Count;
        }
    }
}
