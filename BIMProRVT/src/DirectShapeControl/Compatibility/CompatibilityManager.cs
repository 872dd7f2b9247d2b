/*
 * Tracks which version each DirectShape hanger in a document was written with and brings stale
 * hangers up to CurrentVersion. The static constructor loads the exported ICompatibilityUpdater
 * chain sorted by Order. Each instance is bound to one document. CanBeUpdated and ShouldBeUpdated
 * scan the hangers' stored versions, and the icon methods use that state to pick plain or
 * notification ribbon images. UpdateVersion and UpdateVersionWithStatus run the updater chain
 * inside a named transaction and show an error box when the transaction ends in Error or
 * RolledBack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DirectShapeControl.Extensions;
using DirectShapeControl.Model.Composition;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Static;
using DirectShapeControl.Utils;
using DirectShapeControl.Utils.Cache;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Ribbon;
using BradeLia.Revit.Utilities;
using BradeLia.UI.Extensions;
using Constants = DirectShapeControl.Static.Constants;

namespace DirectShapeControl.Compatibility
{
    /// <summary>
    /// Provides functionality to work with version of an <see cref="Autodesk.Revit.UI.UIApplication"/> control components.
    /// </summary>
    internal class CompatibilityManager
    {
        #region Constructor

        /// <summary>
        /// Runs once per process. It sorts the updaters by Order so that the loops below can walk
        /// the chain by list index, starting from the updater whose FromVersion matches a hanger's
        /// version.
        /// </summary>
        static CompatibilityManager()
        {
            _compatibilityUpdaters = Composition.CompositionContainer.GetExportedValues<ICompatibilityUpdater>()
                .OrderBy(cu => cu.Order)
                .ToList();
        }

        /// <summary>
        /// Every scan and update below reads hangers and cache entries of this one document.
        /// </summary>
        internal CompatibilityManager(Document document)
        {
            _document = document;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets current version of the BradeLia version control components.
        /// Update all hangers to this version with CompatibilityManager UpdateVersion method. <seealso cref="UpdateVersion"/>
        /// </summary>
        public static string CurrentVersion { get; } = "0.0.18";

        #endregion

        #region Public methods

        /// <summary>
        /// Returns a handle of the icon that corresponds to the incoming parameters.
        /// </summary>
        /// <param name="isLargeIcon">parameter that determine which icon should be return.</param>
        /// <param name="isDark">parameter that determine which icon should be return.</param>
        /// <param name="document">parameter that determine which icon should be return by documents need to update.</param>
        internal static IntPtr GetIcon(bool isLargeIcon, bool isDark, Document document)
        {
            var manager = new CompatibilityManager(document);
            // With no document the state counts as up to date. Otherwise CanBeUpdated decides, and
            // it may answer from the per-document cache instead of rescanning.
            var isUpToDate = document == null || !manager.CanBeUpdated();

            if (isDark)
            {
                if (!isUpToDate)
                {
                    // Only the 32 px image has a notification variant here. The 16 px image is the
                    // same whether or not hangers need an update.
                    return !isLargeIcon
                        ? EmbeddedResource.ModelMaintenance_16_Dark.IntPtr
                        : EmbeddedResource.ModelMaintenanceNotification_32_Dark.IntPtr;
                }

                return !isLargeIcon
                    ? EmbeddedResource.ModelMaintenance_16_Dark.IntPtr
                    : EmbeddedResource.ModelMaintenance_32_Dark.IntPtr;
            }

            if (!isUpToDate)
            {
                return !isLargeIcon
                    ? EmbeddedResource.ModelMaintenance_16.IntPtr
                    : EmbeddedResource.ModelMaintenanceNotification_32.IntPtr;
            }

            return !isLargeIcon
                ? EmbeddedResource.ModelMaintenance_16.IntPtr
                : EmbeddedResource.ModelMaintenance_32.IntPtr;
        }

        /// <summary>
        /// Uses the same selection logic as GetIcon, except that both sizes switch to a
        /// notification image when hangers can be updated.
        /// </summary>
        internal static IntPtr GetHangerIcon(bool isLargeIcon, bool isDark, Document document)
        {
            var manager = new CompatibilityManager(document);
            var isUpToDate = document == null || !manager.CanBeUpdated();

            if (isDark)
            {
                if (!isUpToDate)
                {
                    return !isLargeIcon
                        ? EmbeddedResource.HangersHealthCheckerNotification_16_Dark.IntPtr
                        : EmbeddedResource.HangersHealthCheckerNotification_32_Dark.IntPtr;
                }

                return !isLargeIcon
                    ? EmbeddedResource.HangersHealthChecker_16_Dark.IntPtr
                    : EmbeddedResource.HangersHealthChecker_32_Dark.IntPtr;
            }

            if (!isUpToDate)
            {
                return !isLargeIcon
                    ? EmbeddedResource.HangersHealthCheckerNotification_16.IntPtr
                    : EmbeddedResource.HangersHealthCheckerNotification_32.IntPtr;
            }

            return !isLargeIcon
                ? EmbeddedResource.HangersHealthChecker_16.IntPtr
                : EmbeddedResource.HangersHealthChecker_32.IntPtr;
        }

        internal static void UpdateRibbonIcons(Document document)
        {
            // A null document makes the null-conditional yield null, which the ?? turns into true,
            // so null documents return here just like family documents.
            if (document?.IsFamilyDocument ?? true) return;

            var hangerButton = RibbonUtils.GetButton("Hangers", "Hanger Health Check");
            if (hangerButton == null) return;

            var isDarkTheme = UIThemeManager.CurrentTheme == global::Autodesk.Revit.UI.UITheme.Dark;
            // Converts the native bitmap handle into a WPF BitmapSource. Both the large and small
            // button images receive this same 32 px source.
            var src = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(GetHangerIcon(true, isDarkTheme, document), IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

            hangerButton.LargeImage = src;
            hangerButton.Image = src;
        }

        /// <summary>
        /// Check if any hangers can be update to a current hanger version.
        /// </summary>
        internal bool CanBeUpdated()
        {
            // IsUpToDate is nullable. Null means not yet known, so only the first call after a
            // reset scans all hangers; later calls return the stored answer.
            var hangersCache = CompatibilityManagerCache.Instance(_document);
            if (!hangersCache.IsUpToDate.HasValue)
            {
                // Passing false counts any version mismatch, whether or not an important updater
                // is involved.
                hangersCache.IsUpToDate = !requireUpdate(false);
            }

            return !hangersCache.IsUpToDate.Value;
        }

        /// <summary>
        /// Never cached. It is true only when some out-of-date hanger still has an updater marked
        /// IsImportant ahead of it in the chain.
        /// </summary>
        internal bool ShouldBeUpdated()
        {
            return requireUpdate(true);
        }

        /// <summary>
        /// Update all hangers to a current hanger version.
        /// All hanger will be updated even if they cannot be update or did not require update. If any hanger will be update with some error, transaction will be rolling back.
        /// </summary>
        internal void UpdateVersion()
        {

            var status = _document.WrapInTransaction(() =>
            {
                update();
                // Marks the document as current inside the same transaction body, right after all
                // hangers have been processed.
                CompatibilityManagerCache.Instance(_document).IsUpToDate = true;
            }, Constants.Transactions.UPDATE_TRANSACTION);
            if (status == TransactionStatus.Error || status == TransactionStatus.RolledBack)
            {
                MessageBox.Show(Constants.UI.UPDATE_ERROR_MESSAGE, Constants.UI.UPDATE_ERROR_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        internal DirectShapeControl.DirectDockablePane.Logs.FixHangersInfo UpdateVersionWithStatus(IEnumerable<DirectShape> hangers)
        {
            // Created before the transaction so that a caller still gets an info object, with no
            // counts, if the transaction body never runs.
            var fixHangersInfo = new DirectShapeControl.DirectDockablePane.Logs.FixHangersInfo();

            var status = _document.WrapInTransaction(() =>
            {
                fixHangersInfo = updateSilent(hangers);
                // Resets the flag to unknown rather than true, because only the given hangers were
                // processed. The next CanBeUpdated call therefore rescans the whole document.
                CompatibilityManagerCache.Instance(_document).IsUpToDate = null;
            }, Constants.Transactions.UPDATE_TRANSACTION);
            if (status == TransactionStatus.Error || status == TransactionStatus.RolledBack)
            {
                MessageBox.Show(Constants.UI.UPDATE_ERROR_MESSAGE, Constants.UI.UPDATE_ERROR_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
            }

            return fixHangersInfo;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The HangerSettingsCache is cleared before the run and applied after it. Stale hangers
        /// run through the updater chain; hangers already at CurrentVersion are collected. After
        /// FixOrRemoveBrokenHangers, UpdateHangers runs on still-valid hangers whose ids are not in
        /// the fixed set.
        /// </summary>
        private void update()
        {
            var hangerInstances = _document.GetAllDirectShapeHangers();

            HangerSettingsCache.Instance(_document)?.ClearCache();

            var hangerWasntUpdated = new List<DirectShape>();
            var hangerWasUpdated = new List<Tuple<DirectShape, HangerSettings>>();

            var anyHangerWasUpdated = false;
            HangerSettings setting;
            foreach (var hanger in hangerInstances)
            {
                setting = hanger.GetHangerProperties();

                if (!setting.Version.Equals(CurrentVersion))
                {
                    updateHangerVersion(hanger, setting);
                    hangerWasUpdated.Add(new Tuple<DirectShape, HangerSettings>(hanger, setting.Clone()));
                    anyHangerWasUpdated = true;
                }
                else
                {
                    hangerWasntUpdated.Add(hanger);
                }
            }

            var fixedHangers = _document.FixOrRemoveBrokenHangers(hangerInstances, out var fixHangersInfo);

            // When no hanger changed version, every remaining valid hanger is passed to
            // UpdateHangers. Otherwise only the hangers that were already current are passed.
            if (!anyHangerWasUpdated)
            {
                hangerInstances.Where(hanger => hanger.IsValidObject && !fixedHangers.Contains(hanger.Id.GetValue_Integer())).UpdateHangers();
            }
            else
            {
                var needToUpdateHangers = hangerWasntUpdated;
                if (needToUpdateHangers.Any())
                {
                    needToUpdateHangers.Where(hanger => hanger.IsValidObject && !fixedHangers.Contains(hanger.Id.GetValue_Integer())).UpdateHangers();
                }
            }

            HangerSettingsCache.Instance(_document)?.ApplyCache();
        }

        /// <summary>
        /// Each hanger runs in its own RunSafe call, and the failure callback adds to Error. Null
        /// or invalid hangers are skipped uncounted, and so are hangers already at CurrentVersion.
        /// For example, three hangers where one is current, one upgrades and one throws give
        /// Success 1 and Error 1.
        /// </summary>
        private DirectShapeControl.DirectDockablePane.Logs.FixHangersInfo updateSilent(IEnumerable<DirectShape> directShapeHangers)
        {
            HangerSettingsCache.Instance(_document)?.ClearCache();

            var fixHangersInfo = new DirectShapeControl.DirectDockablePane.Logs.FixHangersInfo();

            foreach (var hanger in directShapeHangers)
                ExceptionsExtensions.RunSafe(() =>
                {
                    if (hanger?.IsValidObject ?? false)
                    {
                        var setting = hanger.GetHangerProperties();

                        if (!setting.Version.Equals(CurrentVersion))
                        {
                            updateHangerVersion(hanger, setting);
                            fixHangersInfo.Success++;
                        }
                    }
                }, $"Compatibility Manger: update was failed for hanger {((hanger?.IsValidObject ?? false) ? hanger.Id.GetValue_Integer().ToString() : "null")}.", () =>
                    {
                        fixHangersInfo.Error++;
                    });

            HangerSettingsCache.Instance(_document)?.ApplyCache();

            return fixHangersInfo;
        }

        private void rollback(Dictionary<DirectShape, HangerSettings> updatedHangers, string version)
        {
            foreach (var updatedHanger in updatedHangers)
            {
                updatedHanger.Value.Version = version;
                rollbackHangerVersion(updatedHanger.Key, updatedHanger.Value);
            }
        }

        /// <summary>
        /// Returns true at the first hanger whose version differs and, when checkImportance is set,
        /// still has an important updater ahead. Both exits clear the HangerSettingsCache, so the
        /// scan ends with that cache empty.
        /// </summary>
        private bool requireUpdate(bool checkImportance)
        {
            var directShapeHangers = _document.GetAllDirectShapeHangers();

            var cache = HangerSettingsCache.Instance(_document);

            foreach (var directShapeHanger in directShapeHangers)
            {
                var hangerSettings = directShapeHanger.GetHangerProperties();

                //	If still not up-to-date check that all hangers is up-to-date

                if (!hangerSettings.Version.Equals(CurrentVersion) && (!checkImportance || shouldBeVersionUpdated(hangerSettings.Version)))
                {
                    cache?.ClearCache();

                    return true;
                }
            }

            cache?.ClearCache();
            return false;
        }

        /// <summary>
        /// A version that no updater lists as FromVersion yields false. For example, a hanger at
        /// "0.0.1" starts at the Order 1 updater, which is marked important, so the result is true.
        /// </summary>
        private bool shouldBeVersionUpdated(string version)
        {
            var firstUpdater = _compatibilityUpdaters.FirstOrDefault(cu => cu.FromVersion.Equals(version));

            if (firstUpdater == null)
            {
                return false;
            }

            var index = _compatibilityUpdaters.IndexOf(firstUpdater);

            for (var i = index; i < _compatibilityUpdaters.Count; i++)
            {
                if (_compatibilityUpdaters[i].IsImportant)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Calls Update on every updater from the matching one to the end of the list in Order.
        /// Each updater is expected to advance Version to its ToVersion, as the 0.0.1 updater does.
        /// </summary>
        private void updateHangerVersion(DirectShape hanger, HangerSettings hangerSettings)
        {
            var firstUpdater = _compatibilityUpdaters.FirstOrDefault(cu => cu.FromVersion.Equals(hangerSettings.Version));
            if (firstUpdater != null)
            {
                var index = _compatibilityUpdaters.IndexOf(firstUpdater);
                for (var i = index; i < _compatibilityUpdaters.Count; i++)
                    _compatibilityUpdaters[i].Update(hanger, hangerSettings);
            }

            // Covers versions that have no matching updater or where the chain stops short. For
            // example, a hanger at "0.0.17" with no updater is only restamped to "0.0.18" and
            // saved.
            if (!hangerSettings.Version.Equals(CurrentVersion))
            {
                hangerSettings.Version = CurrentVersion;
                hanger.SetHangerProperties(hangerSettings);
            }
        }

        /// <summary>
        /// Walks the chain backwards, from the last updater down to the one matching the old
        /// version, undoing steps in the reverse of the order Update applied them.
        /// </summary>
        private void rollbackHangerVersion(DirectShape hanger, HangerSettings oldHangerSettings)
        {
            var firstUpdater = _compatibilityUpdaters.FirstOrDefault(cu => cu.FromVersion.Equals(oldHangerSettings.Version));
            for (var i = _compatibilityUpdaters.Count - 1; i >= _compatibilityUpdaters.IndexOf(firstUpdater); i--)
                _compatibilityUpdaters[i].Rollback(hanger, oldHangerSettings);
        }

        #endregion

        #region Variables

        /// <summary>
        /// Shared by all instances and documents. It is filled once by the static constructor and
        /// kept sorted by Order.
        /// </summary>
        private static readonly List<ICompatibilityUpdater> _compatibilityUpdaters;

        #endregion

        private Document _document;
    }
}
