/*
 * Picks a hanger placer from the runtime type of a hanger definition and gives every placer one
 * entry point. The factory keeps the document and passes it to the placer it builds. Callers can
 * pass a run and its insertion points either as two arguments or as one tuple.
 */
using Autodesk.Revit.DB;
using HangerWorksPro.RunSplitting;
using System.Collections.Generic;

namespace HangerWorksPro_Revit.HangerPlacement
{
    internal class HangerPlacerFactory
    {
        public Document Doc { get; }

        internal HangerPlacerFactory(Document doc)
        {
            Doc = doc;
        }
        /// <summary>
        /// Types are tested in order. Any other object, null included, yields null, so callers must
        /// check the result.
        /// </summary>
        internal virtual HangerPlacer_Base GetHangerPlacementFactory(object hangerType)
        {
            if (hangerType is FabricationServiceButton fabHanger)
            {
                return new HangerPlacer_FabHanger(fabHanger, Doc);
            }
            if (hangerType is BradeLia.Revit.Families.RevitContent_Base familyHanger)
            {
                return new HangerPlacer_FamilyHanger(familyHanger, Doc);
            }

            return null;
        }
    }

    internal abstract class HangerPlacer_Base
    {

        protected Document doc;

        internal abstract List<IPlacedHanger> PlaceHangers(IHangerRun run, List<XYZ> points);

        /// <summary>
        /// Unpacks the tuple and forwards to the abstract overload, so subclasses implement
        /// placement only once.
        /// </summary>
        internal List<IPlacedHanger> PlaceHangers((IHangerRun Run, List<XYZ> Points) runAndInsertionPoints)
        {
            return PlaceHangers(runAndInsertionPoints.Run, runAndInsertionPoints.Points);
        }
    }

}
