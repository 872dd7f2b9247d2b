/*
 * Keeps one Revit assembly's member elements with no repeats, checking each element's integer id
 * against _componentIds before adding it. OwnerId is taken from the assembly's id. Each add copies
 * SpoolMembers to a list, appends any new members, then wraps the list in a fresh read-only
 * collection. ViewSheet and SpoolSheet can be set after construction.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using BradeLia.Revit.Extensions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ViewFrames_Revit.Sheets;

namespace ObroLix.Spools
{
    // An AssemblyGroup holds the members of one assembly,
    // but does not contain any node or branch information.
    internal class AssemblyGroup : ElementGroup
    {
        internal ViewSheet ViewSheet
        { get; private set; }
        internal SpoolSheet SpoolSheet
        { get; private set; }
        internal AssemblyInstance Assembly
        { get; private set; }
        internal ReadOnlyCollection<Element> SpoolMembers
        { get; private set; }
        private AssemblyGroup()
        {
            // Starts SpoolMembers as an empty collection rather than null, while Assembly and the
            // sheets stay unset.
            SpoolMembers = new ReadOnlyCollection<Element>(new List<Element>());
        }
        internal AssemblyGroup(AssemblyInstance assembly, ViewSheet viewSheet, List<Element> spoolMembers)
        {
            Assembly = assembly;
            OwnerId = Assembly.Id.GetValue_Integer();
            ViewSheet = viewSheet;
            List<Element> uniqueSpoolMembers = new List<Element>();
            foreach (Element spoolMember in spoolMembers)
            {
                // Members are matched by id, so an input of A, B, A yields SpoolMembers A, B.
                if (!_componentIds.Contains(spoolMember.Id.GetValue_Integer()))
                {
                    uniqueSpoolMembers.Add(spoolMember);
                    _componentIds.Add(spoolMember.Id.GetValue_Integer());
                }
            }
            SpoolMembers = new ReadOnlyCollection<Element>(uniqueSpoolMembers);
        }
        internal bool ContainsSpoolMember(Element spoolMember)
        {
            // A null element counts as not contained rather than throwing.
            if (spoolMember is null)
                return false;

            return _componentIds.Contains(spoolMember.Id.GetValue_Integer());

        }
        internal void AddSpoolMember(Element spoolMember)
        {
            List<Element> spoolMembers = SpoolMembers.ToList();

            // A duplicate leaves the list unchanged, but SpoolMembers is still rewrapped.
            if (!ContainsSpoolMember(spoolMember))
            {
                spoolMembers.Add(spoolMember);
                _componentIds.Add(spoolMember.Id.GetValue_Integer());
            }

            SpoolMembers = new ReadOnlyCollection<Element>(spoolMembers);
        }
        internal void AddSpoolMembers(List<Element> spoolMembers) 
        {
            List<Element> memberList = SpoolMembers.ToList();
            foreach (Element member in spoolMembers)
            {
                // Each added id goes into _componentIds before the next check, so repeats within
                // the same input list are also skipped.
                if (!ContainsSpoolMember(member))
                {
                    memberList.Add(member);
                    _componentIds.Add(member.Id.GetValue_Integer());
                }
            }
            SpoolMembers = new ReadOnlyCollection<Element>(memberList);
        }

        internal void SetViewSheet(ViewSheet viewSheet)
        {
            ViewSheet = viewSheet;
        }
        internal void SetSpoolSheet(SpoolSheet spoolSheet)
        {
            SpoolSheet = spoolSheet;
        }
    }
}
