/*
 * Declares one call that returns a Revit UI Result value.
 */
using Autodesk.Revit.UI;

namespace Revit_Core.Commands
{
    internal interface IGetsRevitResult
    {
        Result GetResult();
    }
}
