/*
 * Base for the run updaters, each bound to one PlacementMode and given a HangerManager before use;
 * subclasses implement UpdateHangerRun and call createHangerRun to add hangers at insertion points
 * no existing hanger claimed.
 */
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Utils;
using DirectShapeControl.Utils.Updaters.Managers;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.Utils.HangerRunUpdate
{
    internal abstract class HangerRunUpdater : IHangerRunUpdate
    {
        public abstract PlacementMode PlacementMode { get; }

        public abstract HangerManager HangerManager { get; set; }

        public abstract HangerUpdateResult UpdateHangerRun(
            IEnumerable<Autodesk.Revit.DB.DirectShape> hangersRun,
            List<Autodesk.Revit.DB.XYZ> insertionPoints,
            IEnumerable<Autodesk.Revit.DB.Element> galrinix,
            List<int> hangersRunUpdated,
            Dictionary<int, Autodesk.Revit.DB.XYZ> oldHangersPositions);

        /// <summary>
        /// After this, HangerManager must be assigned again before an update;
        /// HangerRunUpdateManager does so in its constructor.
        /// </summary>
        public virtual void CleanCache()
        {
            HangerManager = null;
        }

        protected void createHangerRun(
            Autodesk.Revit.DB.Document document,
            IEnumerable<HangerSettings> hangersRunSettings,
            List<Autodesk.Revit.DB.XYZ> insertionPoints,
            IEnumerable<Autodesk.Revit.DB.Element> galrinix)
        {
            // Prefers the first non-single-hanger settings, else the first entry, and clones it so
            // the existing hanger's settings stay unchanged; e.g. [single, multi] picks multi,
            // [single, single] the first.
            var firstHangerSettings = (hangersRunSettings.FirstOrDefault(hs => !HangerModelUtils
                .IsSingleHangerType(hs.ClassHangerType)) ?? hangersRunSettings.FirstOrDefault())
                .Clone();

            // An empty MEP id list lets the new hangers take their GalriNix from the given elements.
            firstHangerSettings.MepIds = new List<string>();

            HangerManager.CreateHangerRun(
                document,
                insertionPoints,
                galrinix,
                firstHangerSettings);
        }
    }
}
