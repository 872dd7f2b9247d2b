/*
 * Feature lock identifiers with explicit, sparse integer values, so each member is matched by its
 * number rather than its position; None is 0.
 */
namespace BradeLia.Fab.Authentication
{
    public enum FeatureLocks
    {
        None = 0,
        ForgeDimensionsV2 = 29,
        MovedRevitVerticesUpdateDimensions = 31,
        SimplifiedPreSpoolingGraphingEdges = 32,
        SendConduitBendsWithRevitItems = 37,
        SendConduitBendsWithPreSpoolingData = 38,
        CustomColumns = 53,
        DirectShapesHangers = 56,
        BimProClassic = 57,
    }
}
