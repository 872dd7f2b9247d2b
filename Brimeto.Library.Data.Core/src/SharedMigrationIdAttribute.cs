/*
 * Attribute carrying a migration identifier and optional description; a class may carry several,
 * and derived classes inherit them.
 */
using System;
namespace Brimeto.Library.Data.Core
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class SharedMigrationIdAttribute : Attribute
    {
        /// <summary>
        /// Description defaults to empty, and both values are fixed after construction because
        /// their setters are private.
        /// </summary>
        public SharedMigrationIdAttribute(string migrationId, string description = "")
        {
            MigrationId = migrationId;
            Description = description;
        }

        public string MigrationId { get; private set; }

        public string Description { get; private set; }
    }
}
