namespace BradeLia.Net.Extensions.System_Classes
{
    using BradeLia.Logging;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Extension methods related to validating strings, lists, and any other generic input.
    /// </summary>
    public static class ValidationExtensions
    {

        /// <summary>
        /// Throws an <see cref="ArgumentNullException"/> if the given <see cref="object"/>
        /// is <see langword="null" />.
        /// </summary>
        /// <typeparam name="T">Type of value being validated</typeparam>
        /// <param name="obj">The value being validated</param>
        /// <param name="memberName">(Optional) The value for <see cref="ArgumentNullException.ParamName"/>.</param>
        public static T ThrowIfNull<T>(this T obj, string memberName = "") where T : class
        {
            if (obj == null)
            {
                // A blank memberName yields an exception with an empty ParamName.
                throw new ArgumentNullException(memberName);
            }

            return obj;
        }

        /// <summary>
        /// <para>Ensures that the provided object is not null. Throws an exception if the object is null.</para>
        /// <example>
        /// For example:
        /// <code>this.SomeObject.ThrowNullReferenceIfNull();</code>
        /// </example>
        /// </summary>
        /// <typeparam name="T">The type of the object being checked.</typeparam>
        /// <param name="obj">The object being checked for nullity.</param>
        /// <param name="memberName">(Optional) The name of the calling class member.</param>
        /// <returns>
        /// The provided object.
        /// </returns>
        /// <exception cref="System.NullReferenceException"></exception>
        public static T ThrowNullReferenceIfNull<T>(this T obj, string memberName = "") where T : class
        {
            if (obj == null)
            {
                var message = "The value 'null' was found where an instance of an object was required.";
                // The member name is appended only when supplied.
                if (!string.IsNullOrEmpty(memberName))
                {
                    message += $" Member name: {memberName}.";
                }
                throw new NullReferenceException(message);
            }

            return obj;
        }

        /// <summary>
        /// Throws an <see cref="ArgumentException"/> if the given <see cref="string"/>
        /// is <see langword="null" />, empty, or contains only whitespace.
        /// </summary>
        /// <param name="str">The string to validate.</param>
        /// <param name="memberName">(Optional) The value for <see cref="ArgumentNullException.ParamName"/>.</param>
        public static string ThrowIfNullOrWhiteSpace(this string str, string memberName = "")
        {
            // Null is reported as ArgumentNullException, separately from the ArgumentException
            // thrown below for empty or blank text.
            _ = str.ThrowIfNull(memberName);

            if (string.IsNullOrWhiteSpace(str))
            {
                throw new ArgumentException("String is empty or whitespace.", memberName);
            }

            return str;
        }

        /// <summary>
        /// Throws an <see cref="ArgumentException"/> if the given collection
        /// is <see langword="null" /> or empty.
        /// </summary>
        /// <param name="collection">The collection to validate.</param>
        /// <param name="memberName">(Optional) The value for <see cref="ArgumentException.ParamName"/>.</param>
        public static void ThrowIfNullOrEmpty<T>(this IEnumerable<T> collection, string memberName = "")
        {
            // The null check passes the literal "collection" as the parameter name, not
            // memberName, so only the empty case reports the caller's name.
            _ = collection.ThrowIfNull(nameof(collection));

            // Any() starts enumeration, so a single-pass sequence loses its first element before
            // the caller reads it.
            if (!collection.Any())
            {
                throw new ArgumentException("Collection is empty.", memberName);
            }
        }

        /// <summary>
        /// Logs if the given <paramref name="obj"/> is null. 
        /// <param name="memberName">(Optional) The name of the object, used in the log message.</param>
        /// </summary>
        public static bool LogIfNull<T>(this T obj, string memberName = "",
            [CallerMemberName] string callerMemberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0) where T : class
        {
            if (obj == null)
            {
                // Only the file name is logged, not the full path the compiler supplied.
                Log.Instance.Warn($"Object {memberName} is null. " +
                    $"Trace: Method \"{callerMemberName}\" in file \"{System.IO.Path.GetFileName(sourceFilePath)}\"" +
                    $" on line {sourceLineNumber}");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Logs if the given <paramref name="collection"/> is
        /// <see langword="null" /> or empty.
        /// <param name="memberName">(Optional) The name of the collection, used in the log message.</param>
        /// </summary>
        public static bool LogIfNullOrEmpty<T>(this IEnumerable<T> collection, string memberName = "",
            [CallerMemberName] string callerMemberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0) where T : class
        {
            // The caller info is passed on explicitly; without it the log would name this method
            // and file instead of the real caller.
            if (collection.LogIfNull(memberName, callerMemberName, sourceFilePath, sourceLineNumber))
            {
                return true;
            }

            // A single-pass sequence is partly consumed by this check.
            if (!collection.Any())
            {
                Log.Instance.Warn($"Collection {memberName} is empty. " +
                    $"Trace: Method \"{callerMemberName}\" in file \"{System.IO.Path.GetFileName(sourceFilePath)}\"" +
                    $" on line {sourceLineNumber}");
                return true;
            }
            return false;
        }
    }
}
