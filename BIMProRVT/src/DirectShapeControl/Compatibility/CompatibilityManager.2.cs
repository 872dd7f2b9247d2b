/*
 * Checks whether the hangers in a Revit document carry a stored Version other than CurrentVersion,
 * and upgrades them by running a chain of MEF-exported updaters sorted by Order. CanBeUpdated
 * keeps the result of a full scan in a per-document cache. The icon methods and UpdateRibbonIcons
 * read that cached flag. The two update entry points run the upgrade inside a transaction and show
 * an error dialog when it rolls back or fails. While hangers are edited, the hanger settings cache
 * is cleared first and ApplyCache is called once at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using DirectShapeControl.DirectDockablePane.Logs;
using DirectShapeControl.Extensions;
using DirectShapeControl.Model.Composition;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Static;
using DirectShapeControl.Utils;
using DirectShapeControl.Utils.Cache;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;
using BradeLia.Revit.Utilities;

namespace DirectShapeControl.Compatibility
{
    internal class CompatibilityManager
    {
        private readonly Document _document;

        /// <summary>
        /// Sorted ascending by Order, this list is the upgrade chain. An upgrade starts at the
        /// updater whose FromVersion matches the hanger and runs that updater and every later one.
        /// </summary>
        private static readonly List<ICompatibilityUpdater> _compatibilityUpdaters;

        /// <summary>
        /// A hanger counts as out of date whenever its stored Version string is not exactly equal
        /// to this value.
        /// </summary>
        public static string CurrentVersion => "0.0.16";

        static CompatibilityManager()
        {
            _compatibilityUpdaters = Composition
                .CompositionContainer
                .GetExportedValues<ICompatibilityUpdater>()
                .OrderBy(cu => cu.Order)
                .ToList();
        }

        internal CompatibilityManager(Document document)
        {
            _document = document;
        }

        /// <summary>
        /// Picks the model maintenance icon for the theme and size, and a null document counts as
        /// up to date. Only the large icon switches to the notification variant when an update is
        /// possible; the small icon is the same in both states. The first call for a document may
        /// scan every hanger, and later calls read the cached flag.
        /// </summary>
        internal static IntPtr GetIcon(bool isLargeIcon, bool isDark, Document document)
        {
            var compatibilityManager = new CompatibilityManager(document);
            var isUpToDate = document == null || !compatibilityManager.CanBeUpdated();

            if (isDark)
            {
                if (!isUpToDate)
                {
                    return !isLargeIcon
                        ? EmbeddedResource.ModelMaintenance_16_Dark.IntPtr
                        : EmbeddedResource.ModelMaintenanceNotification_32_Dark.IntPtr;
                }
                else
                {
                    return !isLargeIcon
                         ? EmbeddedResource.ModelMaintenance_16_Dark.IntPtr
                         : EmbeddedResource.ModelMaintenance_32_Dark.IntPtr;
                }
            }
            else
            {
                if (!isUpToDate)
                {
                    return !isLargeIcon
                        ? EmbeddedResource.ModelMaintenance_16.IntPtr
                        : EmbeddedResource.ModelMaintenanceNotification_32.IntPtr;
                }
                else
                {
                    return !isLargeIcon
                        ? EmbeddedResource.ModelMaintenance_16.IntPtr
                        : EmbeddedResource.ModelMaintenance_32.IntPtr;
                }
            }
        }

        /// <summary>
        /// Makes the same decision as GetIcon, but for the hanger health check button, where both
        /// sizes switch to the notification variant when any hanger is out of date.
        /// </summary>
        internal static IntPtr GetHangerIcon(bool isLargeIcon, bool isDark, Document document)
        {
            var compatibilityManager = new CompatibilityManager(document);
            var isUpToDate = document == null || !compatibilityManager.CanBeUpdated();

            if (isDark)
            {
                if (!isUpToDate)
                {
                    return !isLargeIcon
                        ? EmbeddedResource.HangersHealthCheckerNotification_16_Dark.IntPtr
                        : EmbeddedResource.HangersHealthCheckerNotification_32_Dark.IntPtr;
                }
                else
                {
                    return !isLargeIcon
                        ? EmbeddedResource.HangersHealthChecker_16_Dark.IntPtr
                        : EmbeddedResource.HangersHealthChecker_32_Dark.IntPtr;
                }
            }
            else
            {
                if (!isUpToDate)
                {
                    return !isLargeIcon
                        ? EmbeddedResource.HangersHealthCheckerNotification_16.IntPtr
                        : EmbeddedResource.HangersHealthCheckerNotification_32.IntPtr;
                }
                else
                {
                    return !isLargeIcon
                        ? EmbeddedResource.HangersHealthChecker_16.IntPtr
                        : EmbeddedResource.HangersHealthChecker_32.IntPtr;
                }
            }
        }

        internal static void UpdateRibbonIcons(Document document)
        {
            // A null document makes the comparison null != false, so it returns here too. Only
            // project documents get their icon changed.
            if (document?.IsFamilyDocument != false) return;

            // The button is found by its panel text and button text. If either does not match,
            // nothing is changed.
            var updateRibbonButton = RibbonUtils.GetButton("New BRADELIA BIM Hangers", "Hanger Health Check");
            if (updateRibbonButton == null) return;

            var isDarkTheme = UIThemeManager.CurrentTheme == UITheme.Dark;
            // The large hanger icon is used for both the large and the small button image.
            var iconHBitmap = Imaging.CreateBitmapSourceFromHBitmap(
                CompatibilityManager.GetHangerIcon(true, isDarkTheme, document),
                IntPtr.Zero, Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions()
            );
            updateRibbonButton.LargeImage = iconHBitmap;
            updateRibbonButton.Image = iconHBitmap;
        }

        /// <summary>
        /// Returns true when at least one hanger has a Version other than CurrentVersion. The scan
        /// runs only while the per-document IsUpToDate is null. After that the cached value is
        /// returned until UpdateVersion sets it to true or UpdateVersionWithStatus resets it to
        /// null.
        /// </summary>
        internal bool CanBeUpdated()
        {
            var compatibilityCache = CompatibilityManagerCache.Instance(_document);
            if (!compatibilityCache.IsUpToDate.HasValue)
            {
                compatibilityCache.IsUpToDate = !requireUpdate(false);
            }

            return !compatibilityCache.IsUpToDate.Value;
        }

        /// <summary>
        /// Unlike CanBeUpdated, this result is never cached. It is true only if some out-of-date
        /// hanger has an important updater at or after its starting point in the chain.
        /// </summary>
        internal bool ShouldBeUpdated()
        {
            return requireUpdate(true);
        }

        internal void UpdateVersion()
        {
            // The cache flag is set to true inside the same lambda, after update returns without
            // throwing.
            var transactionStatus = TransactionUtils.WrapInTransaction(_document, () =>
            {
                update();
                CompatibilityManagerCache.Instance(_document).IsUpToDate = true;
            }, Constants.Transactions.UPDATE_TRANSACTION);

            // Rolled back and error statuses show the same error dialog, and any other status is
            // silent.
            if (transactionStatus == TransactionStatus.RolledBack ||
                transactionStatus == TransactionStatus.Error)
            {
                MessageBox.Show(Constants.UI.UPDATE_ERROR_MESSAGE, Constants.UI.UPDATE_ERROR_TITLE,
                             MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Upgrades only the given hangers. The counts from updateSilent are returned even when the
        /// transaction failed and the error dialog was shown.
        /// </summary>
        internal FixHangersInfo UpdateVersionWithStatus(IEnumerable<DirectShape> hangers)
        {
            FixHangersInfo result = new FixHangersInfo();
            var transactionStatus = TransactionUtils.WrapInTransaction(_document, () =>
            {
                result = updateSilent(hangers);
                // The cache is reset inside the transaction, so the next check scans all hangers
                // again, since some may have failed or not been given.
                CompatibilityManagerCache.Instance(_document).IsUpToDate = null;
            }, Constants.Transactions.UPDATE_TRANSACTION);

            if (transactionStatus == TransactionStatus.RolledBack ||
                transactionStatus == TransactionStatus.Error)
            {
                MessageBox.Show(Constants.UI.UPDATE_ERROR_MESSAGE, Constants.UI.UPDATE_ERROR_TITLE,
                             MessageBoxButton.OK, MessageBoxImage.Error);
            }

            return result;
        }

        /// <summary>
        /// Upgrades every hanger in the document, then repairs broken hangers, then refreshes the
        /// remaining ones.
        /// </summary>
        private void update()
        {
            var directShapeHangers = HangerUtils.GetAllDirectShapeHangers(_document);
            HangerSettingsCache.Instance(_document)?.ClearCache();

            var currentVersionedHangers = new List<DirectShape>();
            var updatedHangers = new List<Tuple<DirectShape, HangerSettings>>();
            var isNotCurrentVersion = false;
            foreach (var hanger in directShapeHangers)
            {
                var hangerSettings = HangerParametersUtils.GetHangerProperties(hanger);
                // An out-of-date hanger goes through the updater chain. That call throws
                // NotImplementedException when no updater starts at the stored version, which ends
                // the whole loop.
                if (!hangerSettings.Version.Equals(CurrentVersion))
                {
                    updateHangerVersion(hanger, hangerSettings);
                    updatedHangers.Add(new Tuple<DirectShape, HangerSettings>(hanger, hangerSettings.Clone()));
                    isNotCurrentVersion = true;
                }
                else
                {
                    currentVersionedHangers.Add(hanger);
                }
            }

            // fixedHangers holds the integer ids of hangers handled by FixOrRemoveBrokenHangers,
            // and those are left out of the refresh below.
            var fixedHangers = HangerUtils.FixOrRemoveBrokenHangers(_document, directShapeHangers, out var fixHangersInfo);
            // When nothing was out of date, every hanger is refreshed. Otherwise only the ones
            // already at CurrentVersion are refreshed, so upgraded hangers are not passed to
            // UpdateHangers here. IsValidObject skips elements that are no longer valid after the
            // repair step.
            if (!isNotCurrentVersion)
            {
                HangerUtils.UpdateHangers(directShapeHangers.
                    Where(hanger => hanger.IsValidObject && !fixedHangers.Contains(hanger.Id.GetValue_Integer())));
            }
            else if (currentVersionedHangers.Any())
            {
                HangerUtils.UpdateHangers(currentVersionedHangers.
                    Where(hanger => hanger.IsValidObject && !fixedHangers.Contains(hanger.Id.GetValue_Integer())));
            }

            HangerSettingsCache.Instance(_document)?.ApplyCache();
        }

        /// <summary>
        /// Upgrades only the given hangers, each in its own RunSafe call, so one failure does not
        /// stop the rest. Success counts hangers that were actually upgraded, while null, invalid
        /// or already current hangers count in neither field. For example, three hangers (one
        /// current, one old, one whose update throws) give Success 1 and Error 1.
        /// </summary>
        private FixHangersInfo updateSilent(IEnumerable<DirectShape> directShapeHangers)
        {
            HangerSettingsCache.Instance(_document)?.ClearCache();
            var result = new FixHangersInfo();
            foreach (var hanger in directShapeHangers)
            {
                Action a = () =>
                {
                    if (hanger?.IsValidObject ?? false)
                    {
                        var hangerSettings = HangerParametersUtils.GetHangerProperties(hanger);
                        if (!hangerSettings.Version.Equals(CurrentVersion))
                        {
                            updateHangerVersion(hanger, hangerSettings);
                            result.Success++;
                        }
                    }
                };
                // The log text uses the hanger id only while the element is still valid, and the
                // word null otherwise.
                ExceptionsExtensions.RunSafe(a, $"Compatibility Manger: update was failed for hanger {((hanger?.IsValidObject ?? false) ? hanger.Id.GetValue_Integer().ToString() : "null")}.", () => { result.Error++; });
            }
            HangerSettingsCache.Instance(_document)?.ApplyCache();
            return result;
        }

        /// <summary>
        /// The given version is written into each stored settings object first, because
        /// rollbackHangerVersion finds the start of the chain by that Version.
        /// </summary>
        private void rollback(Dictionary<DirectShape, HangerSettings> updatedHangers, string version)
        {
            foreach (var updatedHanger in updatedHangers)
            {
                updatedHanger.Value.Version = version;
                rollbackHangerVersion(updatedHanger.Key, updatedHanger.Value);
            }
        }

        /// <summary>
        /// Returns at the first hanger that qualifies. With checkImportance false any Version
        /// mismatch qualifies; with it true, only mismatches that shouldBeVersionUpdated accepts.
        /// The settings cache is cleared on both return paths.
        /// </summary>
        private bool requireUpdate(bool checkImportance)
        {
            var directShapeHangers = HangerUtils.GetAllDirectShapeHangers(_document);
            var hangerSettingsCache = HangerSettingsCache.Instance(_document);
            foreach (var hanger in directShapeHangers)
            {
                var hangerSettings = HangerParametersUtils.GetHangerProperties(hanger);
                if (!hangerSettings.Version.Equals(CurrentVersion))
                {
                    if (!checkImportance || shouldBeVersionUpdated(hangerSettings.Version))
                    {
                        hangerSettingsCache?.ClearCache();
                        return true;
                    }
                }
            }

            hangerSettingsCache?.ClearCache();
            return false;
        }

        private bool shouldBeVersionUpdated(string version)
        {
            // When no updater starts at this version, there is no upgrade path to check.
            var currentNonImportantUpdater = _compatibilityUpdaters.FirstOrDefault(cu => cu.FromVersion.Equals(version));
            if (currentNonImportantUpdater == null)
            {
                return false;
            }
            // Searches from the starting updater to the end of the ordered list, so an important
            // updater anywhere later in the chain makes the upgrade required. Example: updaters
            // starting at X then Y with only Y important give true for a hanger at X or at Y. If
            // only X were important, a hanger at Y would give false.
            for (int i = _compatibilityUpdaters.IndexOf(currentNonImportantUpdater); i < _compatibilityUpdaters.Count; i++)
            {
                if (_compatibilityUpdaters[i].IsImportant)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Applies the starting updater and every later one in order, each working on the same
        /// hangerSettings object. A hanger several versions behind therefore passes through every
        /// step in sequence.
        /// </summary>
        private void updateHangerVersion(DirectShape hanger, HangerSettings hangerSettings)
        {
            var compatibilityUpdater = _compatibilityUpdaters.FirstOrDefault(cu => cu.FromVersion.Equals(hangerSettings.Version));
            if (compatibilityUpdater == null)
            {
                throw new NotImplementedException($"Version {hangerSettings.Version} is out of support.");
            }

            for (int i = _compatibilityUpdaters.IndexOf(compatibilityUpdater); i < _compatibilityUpdaters.Count; i++)
            {
                _compatibilityUpdaters[i].Update(hanger, hangerSettings);
            }
        }

        /// <summary>
        /// Walks the chain backwards, from the last updater down to the one whose FromVersion
        /// equals the stored Version, and calls Rollback on each. This is the reverse of the order
        /// used by updateHangerVersion.
        /// </summary>
        private void rollbackHangerVersion(DirectShape hanger, HangerSettings oldHangerSettings)
        {
            var compatibilityUpdater = _compatibilityUpdaters.FirstOrDefault(cu => cu.FromVersion.Equals(oldHangerSettings.Version));
            for (int i = _compatibilityUpdaters.Count - 1; i >= _compatibilityUpdaters.IndexOf(compatibilityUpdater); i--)
            {
                _compatibilityUpdaters[i].Rollback(hanger, oldHangerSettings);
            }
        }
    }
}
