/*
 * Takes a Revit document and the ids of changed parts, and returns four out lists: conduits,
 * conduit fittings, conduit runs and flex pipes for those ids.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace MelleVik.MepSystems
{
   public interface IConduitHelper
   {
      void GetAllConduitsFittingsAndRunsFor
      (
         Document document,
         List<ElementId> changedPartIds,
         out List<Element> conduitList,
         out List<Element> conduitFittingList,
         out List<Element> conduitRunList,
         out List<Element> flexPipeList
      );
   }
}
