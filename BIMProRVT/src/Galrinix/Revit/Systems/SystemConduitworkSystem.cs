/*
 * Conduit runs, sized entirely by the RoundMepSystem base class.
 */
using Autodesk.Revit.DB;

namespace Galrinix.Revit.Systems
{
    class SystemConduitworkSystem : RoundMepSystem
    {
        public SystemConduitworkSystem(Element element) : base(element) { }
    }
}
