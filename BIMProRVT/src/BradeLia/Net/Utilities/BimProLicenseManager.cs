using System;
using System.Collections.Generic;
using BradeLia.Logging;


namespace BradeLia.Net.Utilities
{
    /// <summary>
    /// A key that will be used for licensing purposes.
    /// </summary>
    public abstract class IKey
    {
        /// <summary>
        /// Name of the key.
        /// </summary>
        public string KeyName { get; set; }

        /// <summary>
        /// Value of the key.
        /// </summary>
        public string KeyValue { get; set; }


        /// <summary>
        /// A command that registers the key to the application.
        /// </summary>
        /// <returns>Returns true upon successful registration, false otherwise.</returns>
        public abstract bool RegisterKey();
    }

    /// <summary>
    /// A class used to validate a string.
    /// </summary>
    public abstract class IStringValidator
    {
        /// <summary>
        /// Characters that are defined as invalid.
        /// </summary>
        private protected abstract HashSet<char> InvalidCharacters { get; }

        /// <summary>
        /// Validates if the given string is considered invalid
        /// </summary>
        /// <param name="value">String value</param>
        /// <returns>Returns true when the string is marked as invalid</returns>
        public abstract bool IsInvalid(string value);

        /// <summary>
        /// List of defined invalid characters that matches the given string.
        /// </summary>
        /// <param name="value">String value</param>
        /// <returns>Returns a list of defined invalid characters</returns>
        public abstract char[] GetInvalidChars(string value);
    }

    public class LicenseManager
    {
        /// <summary>
        /// Goes through a list of keys, logging if the registration of each key was successful or not
        /// </summary>
        /// <param name="Keys">List of keys to be registered</param>
        public static void RegisterKeys(List<IKey> Keys)
        {
            // One try around the whole loop means an exception from any key stops the remaining
            // keys from being registered.
            try
            {
                foreach (IKey key in Keys)
                {
                    // A key with no value is logged and skipped; RegisterKey is not called for it.
                    if (string.IsNullOrEmpty(key.KeyValue))
                    {
                        Log.Instance.Error("Failed to retrieve key value for " + key.KeyName);
                        continue;
                    }

                    // A value wrapped in #{ and }# is replaced by the environment variable named
                    // after KeyName, which may be null.
                    if (key.KeyValue.StartsWith("#{") && key.KeyValue.EndsWith("}#"))
                    {
                        key.KeyValue = Environment.GetEnvironmentVariable(key.KeyName);
                    }
                
                    // RegisterKey runs even when the environment lookup returned null.
                    if(!key.RegisterKey())
                    {
                        Log.Instance.Error("Registering " + key.KeyName + " was not successful.");
                    }
                    else
                    {
                        Log.Instance.Info("Registering " + key.KeyName + " was successful.");
                    }
                }

            }
            catch (Exception ex)
            {
                Log.Instance.Error("Issue Occurred Registering Keys\n" + ex);
            }

        }
    }
}
