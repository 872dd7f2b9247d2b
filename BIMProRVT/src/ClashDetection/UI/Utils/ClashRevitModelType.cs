/*
 * Which Revit model a clash source comes from, the current one or a discipline model.
 */
namespace ClashDetection.UI.Utils
{
    public enum ClashRevitModelType
    {
        CurrentModel = 0,
        ArchitecturalModel = 1,
        StructuralModel = 2,
        MepModel = 3
    }
}
