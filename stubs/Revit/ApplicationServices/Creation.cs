// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
namespace Autodesk.Revit.Creation
{
    /// <summary>Makes the application-level objects the plug-in asks for (Application.Create).</summary>
    public class Application
    {
    }
}
