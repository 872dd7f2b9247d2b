/*
 * Chooses, for one placement mode, the hanger run updater to apply and forwards a run update to
 * it. All IHangerRunUpdate exports are loaded once into a static list shared by every manager, so
 * each updater instance, and the HangerManager assigned to it, is reused across managers. A static
 * creation-mode flag kept here is read by the prompt updater, and CleanCache clears cached state
 * in every loaded updater.
 */
using DirectShapeControl.Model.Composition;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Utils.Updaters.Managers;
using BradeLia.Net.Extensions.System_Classes;
using System.Collections.Generic;
using System.Linq;
using System;

namespace DirectShapeControl.Utils.HangerRunUpdate
{
    internal class HangerRunUpdateManager
    {
        private static readonly IEnumerable<IHangerRunUpdate> _hangerRunUpdaters;
        internal static bool IsInCreationMode { get; private set; }

        static HangerRunUpdateManager()
        {
            _hangerRunUpdaters = Composition.CompositionContainer
                .GetExportedValues<IHangerRunUpdate>()
                .ToList();
        }

        private IHangerRunUpdate hangerRunUpdater;

        public HangerRunUpdateManager(
            HangerManager hangerManager,
            PlacementMode placementMode)
        {
            hangerRunUpdater = _hangerRunUpdaters
                .FirstOrDefault(updater => updater.PlacementMode == placementMode);

            // Assigns the HangerManager on the shared updater for this mode, overwriting any
            // earlier one; a non-HangerRunUpdater match, or no match, throws here.
            if (hangerRunUpdater is HangerRunUpdater)
                (hangerRunUpdater as HangerRunUpdater).HangerManager = hangerManager;
            else
                throw new NotImplementedException("HangerManager setter is not implemented");

            if (hangerRunUpdater == null)
                throw new NotImplementedException("This option is not implemented");
        }

        public HangerUpdateResult UpdateHangerRun(
            IEnumerable<Autodesk.Revit.DB.DirectShape> hangersRun,
            List<Autodesk.Revit.DB.XYZ> insertionPoints,
            IEnumerable<Autodesk.Revit.DB.Element> galrinix,
            List<int> hangersRunUpdated,
            Dictionary<int, Autodesk.Revit.DB.XYZ> oldHangersPositions)
        {
            return hangerRunUpdater.UpdateHangerRun(
                hangersRun,
                insertionPoints,
                galrinix,
                hangersRunUpdated,
                oldHangersPositions);
        }

        internal static void CleanCache()
        {
            _hangerRunUpdaters
                .ForEach(updater => updater.CleanCache());
        }

        /// <summary>
        /// Set while hangers are being created so the prompt updater skips its moved-hanger check;
        /// EnableUpdateMode clears it.
        /// </summary>
        internal static void EnableCreationMode()
        {
            IsInCreationMode = true;
        }
        internal static void EnableUpdateMode()
        {
            IsInCreationMode = false;
        }
    }
}
