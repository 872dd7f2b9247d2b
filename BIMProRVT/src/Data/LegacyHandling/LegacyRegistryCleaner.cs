/*
 * Clears stored settings from the current user's registry. PurgeRegistry deletes the whole tree
 * under RootPath when it exists. PurgeStoredLogin opens or creates the given key and deletes each
 * value named by a string constant of DeprecatedKeys.
 */
using Microsoft.Win32;
using System.Collections.Generic;
using System.Linq;

namespace Data.LegacyHandling
{
    internal class LegacyRegistryCleaner
    {
        public const string RootPath = @"Software\FabPro";

        /// <summary>
        /// Reflection reads every public string constant of DeprecatedKeys, so a newly added
        /// constant is purged with no other change.
        /// </summary>
        public static List<string> DeprecatedKeyCollection => typeof(DeprecatedKeys).GetFields().Select(x => x.GetValue(null)).OfType<string>().ToList();

        public static void PurgeRegistry(string registryPathOverride = null)
        {
            if (Registry.CurrentUser.OpenSubKey(RootPath) == null) return;
            Registry.CurrentUser.DeleteSubKeyTree(RootPath);
        }

        public class DeprecatedKeys
        {
            public const string Username = "Username";

            public const string Password = "Password";

            public const string LastLogin = "Last Login";

            public const string RegUserPdfDirectory = "User PDF Directory";
            public const string RegModelPdfDirectory = "Model PDF Directory";
        }

        public static void PurgeStoredLogin(string registryPath)
        {
            var _dataKey = Registry.CurrentUser.CreateSubKey(registryPath);

            DeprecatedKeyCollection.ForEach(x => deleteValue(_dataKey, x));
        }

        private static void deleteValue(RegistryKey _dataKey, string valueKey)
        {
            // DeleteValue throws for a missing value, so absent values are skipped.
            if (_dataKey.GetValue(valueKey) == null) return;

            _dataKey.DeleteValue(valueKey);
        }


    }
}
