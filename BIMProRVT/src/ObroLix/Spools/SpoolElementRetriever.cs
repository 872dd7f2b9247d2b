/*
 * Gathers the elements for a spool (an assembly) from a user's selection and the spool settings.
 * The constructor rejects selections it cannot use and adds nested family instances as the
 * settings ask. It decides whether to create a new spool or extend one existing spool. It then
 * splits the elements into MEP traversable parts and other connections, and can optionally route
 * between them by shortest-path traversal. After an early return the member lists and data pool
 * stay null and InvalidElementSelection is true.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using static BradeLia.Revit.Traversal.Selections;
using BradeLia.Data;

namespace ObroLix.Spools
{
    internal class SpoolElementRetriever
    {
        internal ElementDataPool ElementDataPool { get; private set; }

        /// <summary>
        /// Assigned only after the "already spooled" check passes, so it is null if that check
        /// rejects the selection.
        /// </summary>
        internal BIMProElementPool BimProElementPool { get; private set; }

        /// <summary>
        /// After a successful construction this holds zero or one assembly. With two or more,
        /// InvalidElementSelection is set instead.
        /// </summary>
        internal List<AssemblyInstance> SelectedAssemblies { get; } = new List<AssemblyInstance>();

        /// <summary>
        /// All potentially valid elements to add to the spool
        /// </summary>
        internal List<ITraversable_Revit> AllPotentialMembers { get; }

        /// <summary>
        /// All valid elements to add to the spool
        /// </summary>
        internal List<Element> AllValidMembers { get; }

        /// <summary>
        /// Ids of all valid elements to add to the spool
        /// </summary>
        internal List<ElementId> AllValidMemberIds { get; }

        /// <summary>
        /// Ids of the valid elements that are not yet part of an assembly
        /// </summary>
        internal List<ElementId> NewValidMemberIds { get; }

        /// <summary>
        /// Whether or not to create a new assembly
        /// </summary>
        internal bool IsNewSpool { get; }

        /// <summary>
        /// Whether or not the user selected a bad set of elements
        /// </summary>
        internal bool InvalidElementSelection { get; }

        /// <summary>
        /// Constructor for retrieving all elements for activating spool editing, recalculating, or creation
        /// </summary>
        internal SpoolElementRetriever(Document doc, List<Element> elements, CreateSpoolSettings settings)
        {
            // All returns true on an empty sequence, so a selection made only of assemblies, or an
            // empty selection, also gets the "already spooled" message.
            if (elements.Where(x => !(x is AssemblyInstance)).All(x => x.AssemblyInstanceId != ElementId.InvalidElementId))
            {
                TaskDialog.Show("Invalid Element Selection", "All selected elements are already spooled.");
                this.InvalidElementSelection = true;
                return;
            }

            // The cast selects the constructor overload that takes a list of elements.
            BimProElementPool = new BIMProElementPool(doc, (List<Element>)null);

            var nestedFamilyOption = settings.NestedFamilyOption;

            // With NoNestedFamilies this is still the caller's list, so members added below also
            // appear in it.
            elements = FilterOutFromNestedOption(elements, nestedFamilyOption, doc);

            var selectedSpoolIds = new List<ElementId>();

            // Collects spool ids both from assemblies picked directly and from the assemblies that
            // own the picked members.
            foreach (var element in elements)
            {
                if (element is AssemblyInstance)
                {
                    selectedSpoolIds.Add(element.Id);
                }
                else
                {
                    if (element.AssemblyInstanceId != ElementId.InvalidElementId)
                    {
                        selectedSpoolIds.Add(element.AssemblyInstanceId);
                    }
                }
            }

            // Picking three members of one spool yields one id here, so it counts as a single
            // selected spool.
            selectedSpoolIds = selectedSpoolIds.Distinct().ToList();

            this.SelectedAssemblies = new List<AssemblyInstance>();

            foreach (var selectedSpoolId in selectedSpoolIds)
            {
                if (doc.GetElement(selectedSpoolId) is AssemblyInstance assembly)
                {
                    SelectedAssemblies.Add(assembly);
                }
            }

            var assemblyId = ElementId.InvalidElementId;

            // Zero spools means a new spool, one means extending it, and two or more is rejected.
            if (this.SelectedAssemblies.Count == 0)
            {
                this.IsNewSpool = true;
            }
            else if (this.SelectedAssemblies.Count == 1)
            {
                // Appends the existing spool's members so that traversal and validation cover the
                // whole spool. Elements that were both selected and members appear twice.
                foreach (var elementId in this.SelectedAssemblies.First().GetMemberIds())
                {
                    var element = doc.GetElement(elementId);
                    elements.Add(element);
                }

                this.IsNewSpool = false;
                assemblyId = this.SelectedAssemblies.First().Id;
            }
            else
            {
                TaskDialog.Show("Too Many Spools Selected", "Please select 1 spool to add elements to an existing spool, or 0 spools to create a new spool.");
                this.InvalidElementSelection = true;
                return;
            }

            var connections = new List<Element>();

            // Keeps only pooled entries that are traversable and whose category is in the MEP
            // traversable set. Elements with no category are excluded.
            var allValidConnectionPotentials = elements.Select(p => BimProElementPool[p.Id]).OfType<ITraversable_Revit>().Where(p => p.Element.Category != null && CategoryHelpers.MEPTraversableCategories.Contains((BuiltInCategory)p.Element.Category.Id.GetValue_Integer())).ToList();

            // Except also removes repeated ids, so each non-traversable element is checked once
            // against a null assembly.
            foreach (var element in elements.Select(p => p.Id).Except(allValidConnectionPotentials.Select(p => p.Element.Id)))
            {
                var validPotential = doc.GetElement(element);

                if (SpoolHelpers_Revit.IsValidForAssembly(validPotential, null))
                {
                    connections.Add(validPotential);
                }
            }

            // In point-to-point mode, the traversal fills in the path between the selected parts.
            // It receives assemblyId, which is invalid for a new spool, and the taps option.
            // Otherwise the traversable set is used as it is.
            var toBeSelected = settings.UsePointToPointSpooling ? ObroLix.HELPERS.Selections.GetActiveViewElementsByShortestPathTraversal(BimProElementPool, doc
                , allValidConnectionPotentials.Select(p => p.Element).ToList(), assemblyId, settings.IncludeTapsAndOlets).ToList() : allValidConnectionPotentials.ToList();

            var allEles = toBeSelected.Select(p => BimProElementPool[p.Element.Id]).ToList();

            this.AllPotentialMembers = allEles.OfType<ITraversable_Revit>().ToList();

            // Traversable members are validated against the single selected spool, or null for a
            // new one. Connections are appended without a second check because they passed one
            // above.
            this.AllValidMembers = AllPotentialMembers.Select(p => p.Element)
                .Where(p => SpoolHelpers_Revit.IsValidForAssembly(p, this.SelectedAssemblies.FirstOrDefault()))
                .Concat(connections).ToList();

            this.AllValidMemberIds = AllValidMembers.Select(p => p.Id).ToList();

            // Members already in an assembly are left out, so these ids are only the elements the
            // spool still has to take in.
            this.NewValidMemberIds = AllValidMembers.Where(p => p.AssemblyInstanceId == ElementId.InvalidElementId).Select(p => p.Id).ToList();

            // Built last so that it covers exactly the final valid members.
            this.ElementDataPool = new ElementDataPool(doc, AllValidMembers);
        }


        /// <summary>
        /// Returns the input list unchanged for NoNestedFamilies. Otherwise it works on a copy and
        /// appends nested instances of each selected family instance.
        /// </summary>
        private List<Element> FilterOutFromNestedOption(List<Element> elements, NestedFamilyOption option, Document doc)
        {
            if (option == NestedFamilyOption.NoNestedFamilies) return elements;

            var newElesToAdd = new List<Element>();
            newElesToAdd.AddRange(elements);
            foreach (var selectedElementId in elements)
            {
                if (selectedElementId is FamilyInstance)
                {
                    var selectedElement = selectedElementId as FamilyInstance;

                    if (option == NestedFamilyOption.TopLevelNestedFamilies)
                    {
                        // Top-level mode adds only the direct subcomponents, not their own
                        // children.
                        newElesToAdd.AddRange(selectedElement.GetSubComponentIds().Select(x => doc.GetElement(x)).ToList());
                    }
                    else if (option == NestedFamilyOption.LowestLevelNestedFamilies)
                    {
                        var fiFilter = new ElementClassFilter(typeof(FamilyInstance));
                        // Dependent elements are limited to family instances by the class filter,
                        // then the deepest nested ones are chosen below.
                        var nestedelements = selectedElement.GetDependentElements(fiFilter).Select(x => doc.GetElement(x)).ToList();
                        foreach (var nestedelement in nestedelements)
                        {
                            var fi = nestedelement as FamilyInstance;
                            // Keeps only nested instances that have no subcomponents of their own,
                            // so the deepest components are added and not the parents that hold
                            // them.
                            if (fi.SuperComponent != null && fi.GetSubComponentIds().Count == 0)
                            {
                                newElesToAdd.Add(nestedelement);
                            }
                        }
                    }
                }
            }

            // Distinct removes nested instances reached from more than one selected parent, and
            // ones that were selected directly.
            return newElesToAdd.Distinct().ToList();
        }
    }
}
