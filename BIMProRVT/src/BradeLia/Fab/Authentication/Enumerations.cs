using System.ComponentModel;

namespace BradeLia.Fab.Authentication
{
    /// <summary>
    /// Any FeatureLock defined here should match a FeatureLock ID from the User Portal.
    /// When a new feature is created, the updated BIM Pro User Portal must be uploaded.
    /// </summary>
    public enum FeatureLocks
    {
        /// <summary>
        /// Reserved for any situation where no Feature ID is needed.
        /// </summary>
        None = 0,

        ForgeDimensionsV2 = 29,
        MovedRevitVerticesUpdateDimensions = 31,
        SimplifiedPreSpoolingGraphingEdges = 32,

        SendConduitBendsWithRevitItems = 37,
        SendConduitBendsWithPreSpoolingData = 38, 

        CustomColumns = 53,

        /// <summary>
        /// Modeled Hangers feature lock (DirectShapes) 
        /// </summary>
        DirectShapesHangers = 56,

        /// <summary>
        /// BIM Pro Classic feature lock (version 9.1.0.10 and below)
        /// </summary>
        BimProClassic = 57
    }

    /// <summary>
    /// Identifies the host application at login. The FabricationCADmep description uses the same
    /// text as DrawingCreationSource.FabCADmep.
    /// </summary>
    public enum LoginApplication
    {
        [Description("<None>")]
        None,

        [Description("Default")]
        Default,

        [Description("Revit")]
        Revit,

        [Description("fabcadmep")]
        FabricationCADmep
    }
}

namespace BradeLia.Fab.Authentication
{
    public delegate void BradeLiaAuthEventHandler(object sender, BradeLiaAuthArgs e);
}
