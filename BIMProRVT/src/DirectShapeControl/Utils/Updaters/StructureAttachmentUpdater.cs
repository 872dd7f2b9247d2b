/*
 * Handles changes passed in UpdaterData by running every exported StructureAttachmentManager in
 * ascending Order, then applying the per-document hanger settings cache. Unlike
 * DirectShapeHangerUpdater it has no enable switch, so the managers run on every call.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Composition;
using DirectShapeControl.Static;
using DirectShapeControl.UI.Bars;
using DirectShapeControl.Utils.Updaters.Managers;
using ObroLix.HELPERS.Updaters;
using BradeLia.Logging;
using BradeLia.Net.Extensions.System_Classes;
using System;
using System.Linq;
using DirectShapeControl.Utils.Cache;

namespace DirectShapeControl.Utils.Updaters
{
    internal class StructureAttachmentUpdater : DirectShapeFeatureUpdater
    {
        #region Fields

        /// <summary>
        /// The managers are taken from the composition container once and sorted by Order. If one
        /// throws, the rest do not run.
        /// </summary>
        private static readonly System.Collections.Generic.IEnumerable<StructureAttachmentManager> _structureAttachmentManagers = Composition.CompositionContainer
            .GetExportedValues<StructureAttachmentManager>()
            .OrderBy(hm => hm.Order)
            .ToList();

        #endregion

        #region Constructors

        internal StructureAttachmentUpdater(AddInId appId)
            : base(
                  appId,
                  new Guid("5DA87AF9-FC96-400B-B84D-B473D4939A91"))
        { }

        #endregion

        #region Methods

        public override string GetAdditionalInformation() => "DALRONO BradeLia Hanger Snap";

        public override ChangePriority GetChangePriority() => ChangePriority.DirectShapes;

        public override string GetUpdaterName() => "DALRONO BradeLia Hanger Snap";

        protected override void Run(UpdaterData data)
        {
            try
            {
                _structureAttachmentManagers.ForEach(fm => fm.Handle(data));
            }
            catch (Exception exc)
            {
                Log.Instance.Error(exc);
                // The exception is rethrown after logging, and the finally block still applies the
                // cache, including whatever the managers that ran before the failure left in it.
                throw;
            }
            finally
            {
                // Apply changes and clear hanger settings cache for updater
                HangerSettingsCache.Instance(data.GetDocument()).ApplyCache();
            }
        }
        #endregion

    }
}
