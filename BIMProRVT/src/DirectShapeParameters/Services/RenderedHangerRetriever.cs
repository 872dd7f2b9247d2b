/*
 * Looks up the embedded resource for a hanger type by its display name in a fixed registry. The
 * registry's last key comes from the default cable multi-tier hanger type's description.
 */
using System.Collections.Generic;
using DirectShapeModel.Enums;
using BradeLia.Net.Extensions.Primitives;
using EvteRex;
using BradeLia.UI.Extensions;

namespace DirectShapeParameters.Services
{
    public static class RenderedHangerRetriever
    {
        /// <summary>
        /// Keys compare case-sensitively. A duplicate key, including one produced by the enum
        /// description, makes the static initialization throw.
        /// </summary>
        private static readonly Dictionary<string, EmbeddedResource> RenderedHangersRegistry = new Dictionary<string, EmbeddedResource>
        {
            { "Adjustable Swivel Ring", EmbeddedResource.AdjustableSwivelRing },
            { "Band", EmbeddedResource.Band },
            { "Clevis", EmbeddedResource.Clevis },
            { "Clevis Shield", EmbeddedResource.ClevisSheild },
            { "Clevis Insulated Saddle", EmbeddedResource.ClevisInsulatedSaddle },
            { "AS 270 Conduit Clamp", EmbeddedResource.PipeConduitClamp },
            { "J-Hanger", EmbeddedResource.J },
            { "Pipe Roller", EmbeddedResource.PipeRoller },
            { "Round Strap", EmbeddedResource.RoundStrap },
            { "Full Strap", EmbeddedResource.FullStrap },
            { "Half Strap", EmbeddedResource.HalfStrap},
            { CableMultiTierHangerTypes.DEFAULT.GetDescription(), EmbeddedResource.Unistrut },
        };

        /// <summary>
        /// Unregistered names return false, with the resource left at its default value.
        /// </summary>
        public static bool TryGetResource(string hangerType, out EmbeddedResource embeddedResource) => RenderedHangersRegistry.TryGetValue(hangerType, out embeddedResource);
    }
}
