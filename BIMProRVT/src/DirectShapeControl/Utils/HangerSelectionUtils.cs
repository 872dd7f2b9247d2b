/*
 * Drives automatic hanger group selection and the ribbon toggle that shows whether it is on. When
 * IsAuto is set and the user picks a single hanger DirectShape, RunGroupSelection gathers every
 * hanger aligned with that hanger's MEP elements. It stores their ids in the per-document
 * HangerSelectionCache and raises an external event whose handler replaces the active selection
 * with the cached ids. Any selection that differs from the cache clears it first. GetIcon and
 * UpdateRibbonIcons pick the button image from IsAuto and the UI theme.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DirectShapeControl.Model;
using DirectShapeControl.Utils.Cache;
using BradeLia.UI.Extensions;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Windows;
using BradeLia.Revit.Ribbon;

namespace DirectShapeControl.Utils
{
    internal static class HangerSelectionUtils
    {
        /// <summary>
        /// Created once by Initialize and reused for every raise.
        /// </summary>
        private static ExternalEvent externalEvent;
        /// <summary>
        /// Switches group selection on or off and decides between checked and unchecked icons in
        /// GetIcon.
        /// </summary>
        internal static bool IsAuto { get; set; }

        /// <summary>
        /// Returns true only when IsAuto is on, exactly one hanger was selected and its group was
        /// gathered. Otherwise it returns false, clearing the cache when the single element is not
        /// a hanger.
        /// </summary>
        internal static bool RunGroupSelection(UIDocument uIDocument, List<ElementId> elementIds)
        {
            Document document = uIDocument.Document;

            var selectedHangersCache = HangerSelectionCache.Instance(document);
            var selectedHangersIds = selectedHangersCache.HangersIds;

            // Example: cache {1, 2, 3} and selection {3, 1, 2} have equal counts and full
            // containment, so the cache is kept; selection {1, 2} counts as new and clears it.
            bool isNewSelection = elementIds.Count != selectedHangersIds.Count || !elementIds.All(selectedHangersIds.Contains);

            if (isNewSelection)
                selectedHangersCache.HangersIds = new List<ElementId>();

            // The cache check runs before this guard, so the cache stays current even when auto
            // mode is off or several elements are picked.
            if (!IsAuto || elementIds.Count != 1)
                return false;

            if (!(document.GetElement(elementIds[0]) is DirectShape hanger) || !HangerUtils.IsHanger(hanger))
            {
                selectedHangersCache.HangersIds = new List<ElementId>();
                return false;
            }

            var hangerSettings = HangerParametersUtils.GetHangerProperties(hanger);
            var documentInfo = HangerUtils.GetDocumentInfo(hanger, hangerSettings);

            // MEP ids are resolved in the MEP document and the aligned unique ids in the hanger
            // document named by documentInfo; ids that no longer resolve are skipped.
            List<ElementId> allGroupedHangers = hangerSettings.MepIds.Select(mepId => documentInfo.MepDocument.GetElement(mepId))
                .Where(mep => mep != null)
                .SelectMany(mep => HangerParametersUtils.GetAlignedProperties(mep, documentInfo).AlignedDirectShapesUniqueId)
                .Distinct()
                .Select(hangerId => documentInfo.HangerDocument.GetElement(hangerId) as DirectShape)
                .Where(groupedHanger => groupedHanger != null)
                .Select(groupedHanger => groupedHanger.Id)
                .ToList();

            // The current cached group is merged in; it was already cleared above when the
            // selection is new.
            allGroupedHangers.AddRange(selectedHangersCache.HangersIds);
            selectedHangersCache.HangersIds = allGroupedHangers.Distinct().ToList();

            // The handler checks the cache again and leaves the selection alone when it holds
            // exactly one id.
            if (allGroupedHangers.Count != 1)
            {
                Initialize();
                externalEvent.Raise();
            }

            return true;
        }

        internal static void Initialize()
        {
            if (externalEvent != null)
                return;

            externalEvent = ExternalEvent.Create(new SelectHangersGroupEvent());
        }

        /// <summary>
        /// Example: isDark true, IsAuto true and isLargeIcon true return
        /// SelectHangersChecked_32_Dark.
        /// </summary>
        internal static IntPtr GetIcon(bool isLargeIcon, bool isDark)
        {
            if (isDark)
            {
                if (!IsAuto)
                {
                    return !isLargeIcon
                            ? EmbeddedResource.SelectHangersUnchecked_16_Dark.IntPtr
                            : EmbeddedResource.SelectHangersUnchecked_32_Dark.IntPtr;
                }
                else
                {
                    return !isLargeIcon
                            ? EmbeddedResource.SelectHangersChecked_16_Dark.IntPtr
                            : EmbeddedResource.SelectHangersChecked_32_Dark.IntPtr;
                }
            }
            else
            {
                if (!IsAuto)
                {
                    return !isLargeIcon
                            ? EmbeddedResource.SelectHangersUnchecked_16.IntPtr
                            : EmbeddedResource.SelectHangersUnchecked_32.IntPtr;
                }
                else
                {
                    return !isLargeIcon
                            ? EmbeddedResource.SelectHangersChecked_16.IntPtr
                            : EmbeddedResource.SelectHangersChecked_32.IntPtr;
                }
            }
        }

        internal static void UpdateRibbonIcons()
        {
            // Returns quietly when the button is not on the ribbon.
            Autodesk.Windows.RibbonItem button = RibbonUtils.GetButton("New BRADELIA BIM Hangers", "Select Hangers");

            if (button == null)
                return;

            bool isDark = UIThemeManager.CurrentTheme == UITheme.Dark;
            // The large icon is used for both the large and the small image slot.
            var bitmapSource = Imaging.CreateBitmapSourceFromHBitmap(GetIcon(true, isDark), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            button.LargeImage = bitmapSource;
            button.Image = bitmapSource;
        }

        /// <summary>
        /// Reads the cache of whichever document is active when the event runs.
        /// </summary>
        private class SelectHangersGroupEvent : IExternalEventHandler
        {
            public void Execute(UIApplication app)
            {
                var cachedHangers = HangerSelectionCache.Instance(app.ActiveUIDocument.Document).HangersIds;

                if (cachedHangers.Count != 1)
                    app.ActiveUIDocument.Selection.SetElementIds(cachedHangers);
            }

            public string GetName() => "Select Hanger Group";
        }
    }
}
