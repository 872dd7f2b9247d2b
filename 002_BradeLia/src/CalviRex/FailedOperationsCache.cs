using System.Collections.Concurrent;
using System.Text.RegularExpressions;
using BradeLia.DesktopApp.HttpManagers.Exceptions;
using BradeLia.Logging;
using MitaVel.UI.Dialogs.ViewModels;
using MitaVel.UI.UserControls.ViewModels;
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
        public static async Task Reupload(PackageViewModel packageViewModel)
        {
            var batchGuid = packageViewModel.BatchGuid;
            var packageId = packageViewModel.PackageId.Value;
            var packageName = packageViewModel.Name;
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
                package.ServicePackageProcessingFinished += packageViewModel.OnServicePackageProcessingFinished;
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
            MessageBox.Show(errorMsg);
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

        public static void RegisterMainEvents(MainViewModel mainViewModel)
        {
            foreach (var failedOperation in _failedOperations)
            {
                // Event handlers are not part of the JSON, so after loading, each package must be
                // wired to the main view model again.
                mainViewModel.ReatachEventsToPackageData(failedOperation.Value);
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
