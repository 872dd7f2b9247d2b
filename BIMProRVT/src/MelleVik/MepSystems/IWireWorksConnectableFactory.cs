/*
 * Turns Revit elements into connectables, and exposes its conduit helper and whether flex pipes
 * are included.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace MelleVik.MepSystems
{
   public interface IWireWorksConnectableFactory
   {
      IConduitHelper ConduitHelper { get; }
      List<ConnectableBase> CreateConnectables(List<Element> elements);
      bool IncludeFlexPipe { get; }
   }
}
