// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
namespace Autodesk.Revit.DB
{
    public enum CategoryType { Model }

    public enum ChangePriority { Annotations, Casework, DirectShapes, FabricationPart, MEPAccessoriesFittingsSegmentsWires, MEPSystems, Structure, Views }

    public enum DisplayUnit { IMPERIAL, METRIC }

    public enum FailureProcessingResult { Continue, ProceedWithCommit }

    public enum FailureResolutionType { Invalid, DeleteElements, DetachElements, SkipElements }

    /// <summary>
    /// Only Warning exists here; Revit's severity enum also has None, Error and DocumentCorruption.
    /// </summary>
    public enum FailureSeverity { Warning }

    public enum GraphicsStyleType { Projection }

    public enum StorageType { None, Integer, Double, String, ElementId }

    public enum TransactionStatus { Uninitialized, Started, RolledBack, Committed, Error }

    public enum WorksetKind { UserWorkset, ViewWorkset }

    public enum WorksetVisibility { Visible }
}
