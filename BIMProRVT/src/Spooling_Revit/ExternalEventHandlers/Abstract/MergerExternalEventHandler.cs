/*
 * Base class for Revit external event handlers that act on one shared spool merger data model,
 * which each subclass receives through its constructor and keeps read-only.
 */
using Autodesk.Revit.UI;
using Spooling_Revit.ExternalEventHandlers.Abstract;

namespace Spooling_Revit.ExternalEventHandlers.Abstract
{
    public abstract class MergerExternalEventHandler : IExternalEventHandler
    {
        protected readonly SpoolMergerDataModel_Revit dataModel;
        public MergerExternalEventHandler(SpoolMergerDataModel_Revit dataModel)
        {
            this.dataModel = dataModel;
        }

        public abstract void Execute(UIApplication app);
        public abstract string GetName();
    }
}
