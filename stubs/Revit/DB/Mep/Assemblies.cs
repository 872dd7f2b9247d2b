// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>3 is the top view (callers pass it as a number for the plan).</summary>
    public enum AssemblyDetailViewOrientation { DetailSectionA, DetailSectionB, HorizontalDetail, ElevationTop, ElevationBack, ElevationOrientedBack, ElevationOrientedFront, ElevationOrientedLeft, ElevationOrientedRight }

    /// <summary>An assembly: keeps its members, whose AssemblyInstanceId points back at it.</summary>
    public class AssemblyInstance : Element
    {
        private readonly List<ElementId> memberIds = new List<ElementId>();

        public string AssemblyTypeName { get; set; } = string.Empty;

        /// <summary>Adds an assembly of the elements to the document.</summary>
        public static AssemblyInstance Create(Document document, ICollection<ElementId> assemblyMemberIds, ElementId namingCategoryId)
        {
            var assembly = document.AddElement(new AssemblyInstance());
            assembly.AddMemberIds(assemblyMemberIds);
            return assembly;
        }

        public static bool IsValidNamingCategory(Document document, ElementId namingCategoryId, ICollection<ElementId> assemblyMemberIds) =>
            assemblyMemberIds.Any(id => document.GetElement(id)?.Category?.Id == namingCategoryId);

        public ICollection<ElementId> GetMemberIds() => memberIds.ToList();

        public void AddMemberIds(ICollection<ElementId> memberIdsToAdd)
        {
            foreach (ElementId id in memberIdsToAdd.Where(id => !memberIds.Contains(id)))
            {
                memberIds.Add(id);
                if (Document?.GetElement(id) is Element member)
                    member.AssemblyInstanceId = Id;
            }
        }

        public void RemoveMemberIds(ICollection<ElementId> memberIdsToRemove)
        {
            foreach (ElementId id in memberIdsToRemove.Where(memberIds.Remove))
            {
                if (Document?.GetElement(id) is Element member)
                    member.AssemblyInstanceId = ElementId.InvalidElementId;
            }
        }

        /// <summary>Frees the members and deletes the assembly; returns the freed member ids.</summary>
        public ICollection<ElementId> Disassemble()
        {
            var members = GetMemberIds();
            RemoveMemberIds(members);
            Document?.Delete(Id);
            return members;
        }
    }

    /// <summary>Makes the views of an assembly: each is added to the document and tied to the assembly.</summary>
    public static class AssemblyViewUtils
    {
        public static View3D Create3DOrthographic(Document document, ElementId assemblyInstanceId) =>
            document.AddElement(new View3D { AssociatedAssemblyInstanceId = assemblyInstanceId });

        /// <summary>The top view looks down (its view direction is +Z); the others look along the horizontal.</summary>
        public static ViewSection CreateDetailSection(Document document, ElementId assemblyInstanceId, AssemblyDetailViewOrientation direction) =>
            document.AddElement(direction == AssemblyDetailViewOrientation.ElevationTop
                ? new ViewSection { AssociatedAssemblyInstanceId = assemblyInstanceId, ViewDirection = XYZ.BasisZ, UpDirection = XYZ.BasisY, RightDirection = XYZ.BasisX }
                : new ViewSection { AssociatedAssemblyInstanceId = assemblyInstanceId, ViewDirection = XYZ.BasisY.Negate(), UpDirection = XYZ.BasisZ, RightDirection = XYZ.BasisX });

        public static ViewSheet CreateSheet(Document document, ElementId assemblyInstanceId, ElementId titleBlockId) =>
            document.AddElement(new ViewSheet { AssociatedAssemblyInstanceId = assemblyInstanceId });

        public static ViewSchedule CreatePartList(Document document, ElementId assemblyInstanceId) =>
            CreatePartList(document, assemblyInstanceId, ElementId.InvalidElementId, false);

        public static ViewSchedule CreatePartList(Document document, ElementId assemblyInstanceId, ElementId viewTemplateId, bool isAssigned) =>
            ViewSchedule.Add(document, new ViewSchedule { AssociatedAssemblyInstanceId = assemblyInstanceId, ViewTemplateId = isAssigned ? viewTemplateId : ElementId.InvalidElementId });

        public static ViewSchedule CreateSingleCategorySchedule(Document document, ElementId assemblyInstanceId, ElementId scheduleCategoryId) =>
            CreateSingleCategorySchedule(document, assemblyInstanceId, scheduleCategoryId, ElementId.InvalidElementId, false);

        public static ViewSchedule CreateSingleCategorySchedule(Document document, ElementId assemblyInstanceId, ElementId scheduleCategoryId, ElementId viewTemplateId, bool isAssigned) =>
            ViewSchedule.Add(document, new ViewSchedule { AssociatedAssemblyInstanceId = assemblyInstanceId, ViewTemplateId = isAssigned ? viewTemplateId : ElementId.InvalidElementId });
    }
}
