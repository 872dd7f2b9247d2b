// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType { NonStructural }
}
