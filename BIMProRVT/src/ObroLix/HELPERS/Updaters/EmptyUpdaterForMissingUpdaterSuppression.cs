/*
 * An updater whose Execute returns at once, built from a caller-supplied name, add-in id and GUID,
 * so registering it makes that updater id present without changing the model.
 */
using System;
using Autodesk.Revit.DB;

namespace ObroLix.HELPERS.Updaters
{
    internal class EmptyUpdaterForMissingUpdaterSuppression : IUpdater
    {
        public UpdaterId Id;
        public string Name;
        public EmptyUpdaterForMissingUpdaterSuppression(String name,AddInId appId,Guid guid)
        {
            Id = new UpdaterId(appId, guid);
            Name = name;
        }

        public UpdaterId GetUpdaterId()
        {
            return Id;
        }

        public string GetUpdaterName()
        {
            return Name;
        }

        public void Execute(UpdaterData data)
        {
            return;
        }

        public string GetAdditionalInformation()
        {
            return "";
        }

        public ChangePriority GetChangePriority()
        {
            return ChangePriority.MEPSystems;
        }
    }
}
