using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BradeLia.Net.Extensions.System_Classes
{
    /// <summary>
    /// Contains null and emptiness checks for objects, strings and collections
    /// </summary>
    public static class ValidationExtensions
    {
        /// <summary>
        /// Returns the underlying instance, if it's not null.
        /// Otherwise it throws an <see cref="ArgumentNullException"/> for the provided member name.
        /// </summary>
        public static T ThrowIfNull<T>(this T obj, string memberName = "") where T : class
        {
            if(obj is null)
            {
                throw new ArgumentNullException(memberName);
            }

            return obj;
        }

        /// <summary>
        /// Returns the underlying instance, if it's not null.
        /// Otherwise it throws a null reference exception, appending the provided message.
        /// </summary>
        public static T ThrowNullReferenceIfNull<T>(this T obj, string memberName = "") where T : class
        {
            if (obj is null)
            {
                var message = "The value 'null' was found where an instance of an object was required.";
                if(!string.IsNullOrEmpty(memberName))
                {
                    message += " Member name: " + memberName + '.';
                }
                throw new NullReferenceException(message);
            }

            return obj;
        }

        /// <summary>
        /// Returns the underlying instance, if it's not null or whitespace. 
        /// Otherwise it throws an <see cref="ArgumentException"/> with the provided message.
        /// If the instance is null, it throws an <see cref="ArgumentNullException"/> with the provided message.
        /// </summary>
        public static string ThrowIfNullOrWhiteSpace(this string str, string memberName = "")
        {
            // The null check comes first, so null raises ArgumentNullException while blank text
            // raises ArgumentException.
            str.ThrowIfNull(memberName);
            if(string.IsNullOrWhiteSpace(str))
            {
                throw new ArgumentException("String is empty or whitespace.", memberName);
            }

            return str;
        }

        /// <summary>
        /// Throws an <see cref="ArgumentException"/> with the provided message if the collection is empty.
        /// If the collection is null, it throws an <see cref="ArgumentNullException"/>.
        /// </summary>
        public static void ThrowIfNullOrEmpty<T>(this IEnumerable<T> collection, string memberName = "")
        {
            // The parameter name "collection" is always passed here, not memberName.
            collection.ThrowIfNull(nameof(collection));
            if(!collection.Any())
            {
                throw new ArgumentException("Collection is empty.", memberName);
            }
       }

        /// <summary>
        /// Returns true if the instance is null and logs the issue as a warning.
        /// Otherwise it returns false.
        /// </summary>
        public static bool LogIfNull<T>(
            this T obj,
            string memberName = "",
            [System.Runtime.CompilerServices.CallerMemberName] string callerMemberName = "",
            [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
            [System.Runtime.CompilerServices.CallerLineNumber] int sourceLineNumber = 0)
            where T : class
        {
            if(obj is null)
            {
                // Only the file name is logged, not the full path, so the log entry stays short.
                Logging.Log.Instance.Warn($"Object {memberName} is null. Trace: Method \"{callerMemberName}\" in file \"{Path.GetFileName(sourceFilePath)}\" on line {sourceLineNumber}");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true if the collection is null or empty and logs the issue as a warning.
        /// Otherwise it returns false.
        /// </summary>
        public static bool LogIfNullOrEmpty<T>(
            this IEnumerable<T> collection,
            string memberName = "",
            [System.Runtime.CompilerServices.CallerMemberName] string callerMemberName = "",
            [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
            [System.Runtime.CompilerServices.CallerLineNumber] int sourceLineNumber = 0)
            where T : class
        {
           // The caller details are passed on explicitly. Otherwise the trace would point at this
           // method instead of the original caller.
           if(collection.LogIfNull(memberName, callerMemberName, sourceFilePath, sourceLineNumber))
            {
                return true;
            }

            // Any() enumerates the collection once, so a sequence that can only be enumerated once
            // is used up here.
            if(!collection.Any())
            {
                Logging.Log.Instance.Warn($"Collection {memberName} is empty. Trace: Method \"{callerMemberName}\" in file \"{Path.GetFileName(sourceFilePath)}\" on line {sourceLineNumber}");
                return true;
            }

            return false;
        }
    }
}
