using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using BradeLia.Logging;
using CalviRex.Helpers.Enums;
using Newtonsoft.Json;

namespace CalviRex
{
    internal static class FailedOperationsCache
    {
        /// <summary>
        /// Keys are "batchGuid-packageId", built by GetKey. Deserialization replaces this whole
        /// dictionary.
        /// </summary>
        private static ConcurrentDictionary<string, PackageData> _failedOperations = new();
        /// <summary>
        /// Shows a message to the user; the desktop window shows it in a message box. Replaceable,
        /// so that a run without a window (or a test) can take the message instead.
        /// </summary>
        internal static Action<string> ShowError { get; set; } = message => System.Windows.MessageBox.Show(message);

        /// <summary>
        /// Uploads a failed package of a batch again, from the step it failed at.
        /// <paramref name="onPackageProcessingFinished"/> (the package row of the window, for
        /// instance) is told when the package is done.
        /// </summary>
        public static async Task Reupload(Guid batchGuid, int packageId, string packageName, EventHandler<EventArgs> onPackageProcessingFinished = null)
        {
            var keyValue = GetKey(batchGuid, packageId);
            if (_failedOperations.TryGetValue(keyValue, out var package))
            {
                // Checks that the package still exists on the server before retrying, so a package
                // deleted in the meantime is reported instead of uploaded.
                if (!packageExists(package))
                {
                    handleAbscentPackage(packageId, packageName);
                    return;
                }
                if (onPackageProcessingFinished != null)
                {
                    package.ServicePackageProcessingFinished += onPackageProcessingFinished;
                }
                await PipesCache.StartTask(batchGuid, packageId, package, async () =>
                {
                    var uploadResult = new IxviDex.Entities.Responses.BatchResponse();
                    await package.UploadData(uploadResult);
                });
                // The entry stays cached unless the retry succeeds, so a failed retry can be
                // attempted again.
                if (package.Status == PackageUploadStatus.Success)
                {
                    _failedOperations.Remove(keyValue, out _);
                }
            }
        }

        private static bool packageExists(PackageData package)
        {
            var existingPackage = RestRequests.GetPackage(package.ApiUrl, package.Package.PackageId.Value);
            return existingPackage != null;
        }

        private static void handleAbscentPackage(int packageId, string packageName)
        {
            var errorMsg = $"Package \"{packageName}\", with id \"{packageId}\", was not found within a chosen batch";
            Log.Instance.Error(errorMsg);
            ShowError?.Invoke(errorMsg);
        }

        public static void Add(PackageData packageData)
        {
            var key = GetKey(packageData.BatchGuid, packageData.Package.PackageId);
            // The indexer overwrites an entry with the same key, so a package keeps only its
            // latest failure.
            _failedOperations[key] = packageData;
        }

        public static string SerializeToJson()
        {
            return JsonConvert.SerializeObject(_failedOperations);
        }

        public static void DeserializeFromJson(string json)
        {
            _failedOperations = JsonConvert.DeserializeObject<ConcurrentDictionary<string, PackageData>>(json);
        }

        /// <summary>
        /// Hands every cached package to <paramref name="reattachEvents"/> (the main window's
        /// handler wiring).
        /// </summary>
        public static void RegisterMainEvents(Action<PackageData> reattachEvents)
        {
            foreach (var failedOperation in _failedOperations)
            {
                // Event handlers are not part of the JSON, so after loading, each package must be
                // wired to the main view model again.
                reattachEvents(failedOperation.Value);
            }
        }

        public static void RemoveOperationsFromBatch(Guid batchGuid)
        {
            // The pattern has no anchor, so a key matches wherever "guid-" appears in it. Keys
            // produced by GetKey start with the batch guid.
            var pattern = $"{batchGuid}-";
            // ConcurrentDictionary allows removal while it is being enumerated, so entries can be
            // removed inside this loop.
            foreach (var keyValuePair in _failedOperations.Where(pairs => Regex.IsMatch(pairs.Key, pattern)))
            {
                _failedOperations.Remove(keyValuePair.Key, out _);
            }
        }
        
        private static string GetKey(Guid batchGuid, int? packageId)
        {
            // A null package id yields a key ending in "-", for example "guid-".
            return string.Join('-', batchGuid, packageId);
        }
    }
}
