/*
 * Pipe runs, with all sizing inherited from the RoundMepSystem base class.
 */
using Galrinix.Static;
using BradeLia.Revit.ElementDistillation;
using Autodesk.Revit.DB;

namespace Galrinix.Revit.Systems
{
    class SystemPipeworkSystem : RoundMepSystem
    {
        public SystemPipeworkSystem(Element element) : base(element) { }
    }
}
