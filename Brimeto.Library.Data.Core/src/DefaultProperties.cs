/*
 * Holds fixed default identifiers and names for the quick view, section view and layer.
 */
using System;
namespace Brimeto.Library.Data.Core
{
    public static class DefaultProperties
    {
        /// <summary>
        /// Unlike the layer constants, this and the name fields are static fields, not constants,
        /// so they can be reassigned at run time.
        /// </summary>
        public static string DefaultQuickViewId = "2423f698-3a48-431c-84ba-40b10b9f5b4f";
        /// <summary>
        /// Parsed once into a Guid, whereas the other identifiers stay strings.
        /// </summary>
        public static Guid DefaultSectionViewId { get; } = Guid.Parse("727c9a45-7aca-4ee5-9492-1e23d24cadbb");
        public const string DefaultLayerID = "8715bb57-27ed-4cd9-85df-c45d86004f5a";
        public const string DefaultLayerName = "0";

        public static string DefaultQuickViewName = "Default";
        public static string DefaultSectionVewName = "Default";
    }
}
