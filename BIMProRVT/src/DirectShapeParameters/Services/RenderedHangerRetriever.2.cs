using System.Collections.Generic;
using DirectShapeModel.Enums;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.UI.Extensions;

namespace DirectShapeParameters.Services;

/// <summary>
/// Maps hanger type names to their embedded preview images; the lookup is by exact, case-sensitive
/// name.
/// </summary>
public static class RenderedHangerRetriever
{
    private static readonly Dictionary<string, EmbeddedResource> RenderedHangersRegistry = new()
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
        { "Half Strap", EmbeddedResource.HalfStrap },
        // Below are used as Custom as a filler for Custom Hangers. This can be updated for Custom Hangers when we decide on a Hanger Type of Custom or Ice Rings
        { CableMultiTierHangerTypes.DEFAULT.GetDescription(), EmbeddedResource.Unistrut }
    };

    /// <summary>
    /// Returns false for any type name that is not registered; callers must cope with having no
    /// image.
    /// </summary>
    public static bool TryGetResource(string hangerType, out EmbeddedResource embeddedResource)
    {
        return RenderedHangersRegistry.TryGetValue(hangerType, out embeddedResource);
    }
}
