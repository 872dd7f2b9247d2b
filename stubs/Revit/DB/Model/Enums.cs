// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
namespace Autodesk.Revit.DB
{
    public enum CategoryType { Invalid, Model, Annotation, Internal, AnalyticalModel }

    public enum ChangePriority { Annotations, Casework, DirectShapes, FabricationPart, MEPAccessoriesFittingsSegmentsWires, MEPSystems, Structure, Views }

    public enum DisplayUnit { IMPERIAL, METRIC }

    public enum FailureProcessingResult { Continue, ProceedWithCommit, ProceedWithRollBack, WaitForUserInput }

    public enum FailureResolutionType { Invalid, DeleteElements, DetachElements, SkipElements }

    public enum FailureSeverity { None, Warning, Error, DocumentCorruption }

    public enum GraphicsStyleType { Projection, Cut }

    public enum StorageType { None, Integer, Double, String, ElementId }

    public enum TransactionStatus { Uninitialized, Started, RolledBack, Committed, Pending, Error, Proceed }

    public enum WorksetKind { OtherWorkset, UserWorkset, ViewWorkset }

    public enum WorksetVisibility { Visible, Hidden, UseGlobalSetting }
}
