// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Autodesk.Revit.DB
{
    /// <summary>Compares by its GUID.</summary>
    public class FailureDefinitionId : IEquatable<FailureDefinitionId>
    {
        /// <summary>
        /// Registers failure definitions under ids compared by GUID, posts failure messages on a
        /// document, and lets handlers read, delete or resolve those messages through accessors.
        /// </summary>
        public FailureDefinitionId(Guid guid)
        {
            Guid = guid;
        }

        public Guid Guid { get; }

        public bool Equals(FailureDefinitionId other) => other is not null && other.Guid == Guid;

        public override bool Equals(object obj) => Equals(obj as FailureDefinitionId);

        public override int GetHashCode() => Guid.GetHashCode();

        public static bool operator ==(FailureDefinitionId a, FailureDefinitionId b) => a is null ? b is null : a.Equals(b);

        public static bool operator !=(FailureDefinitionId a, FailureDefinitionId b) => !(a == b);
    }

    /// <summary>Failure definitions created in the session, by id.</summary>
    public class FailureDefinition : IDisposable
    {
        private static readonly Dictionary<FailureDefinitionId, FailureDefinition> _definitions = new Dictionary<FailureDefinitionId, FailureDefinition>();
        private readonly List<FailureResolutionType> _resolutionTypes = new List<FailureResolutionType>();

        private FailureDefinition(FailureSeverity severity)
        {
            Severity = severity;
        }

        internal FailureSeverity Severity { get; }

        public static FailureDefinition CreateFailureDefinition(FailureDefinitionId id, FailureSeverity severity, string messageString)
        {
            var definition = new FailureDefinition(severity);
            // messageString is dropped here, while Revit keeps it as the failure's description,
            // and an id registered twice keeps only its last definition.
            _definitions[id] = definition;
            return definition;
        }

        internal static FailureSeverity SeverityOf(FailureDefinitionId id) =>
            id != null && _definitions.TryGetValue(id, out var definition) ? definition.Severity : FailureSeverity.Warning;

        /// <summary>
        /// caption and resolutionClass are ignored and only the type is kept, while Revit records
        /// them with the type.
        /// </summary>
        public void AddResolutionType(FailureResolutionType type, string caption, Type resolutionClass) => _resolutionTypes.Add(type);

        /// <summary>
        /// Empty here, while Revit makes that type the default resolution.
        /// </summary>
        public void SetDefaultResolutionType(FailureResolutionType type)
        {
        }

        public void Dispose()
        {
        }
    }

    /// <summary>The resolution that deletes the failing elements.</summary>
    public class DeleteElements
    {
    }

    /// <summary>A failure to post on a document (Document.PostFailure).</summary>
    public class FailureMessage : IDisposable
    {
        private readonly ICollection<ElementId> _failingElements = new List<ElementId>();

        public FailureMessage(FailureDefinitionId id)
        {
            Id = id;
        }

        internal FailureDefinitionId Id { get; }

        public FailureDefinitionId GetFailureDefinitionId() => Id;

        /// <summary>
        /// Always empty here, since nothing adds failing elements, while Revit's messages carry the
        /// elements set on them.
        /// </summary>
        public ICollection<ElementId> GetFailingElements() => _failingElements.ToList();

        public void Dispose()
        {
        }
    }

    public class FailureMessageAccessor
    {
        internal FailureMessageAccessor(FailureMessage message)
        {
            Message = message;
        }

        internal FailureMessage Message { get; }

        public FailureDefinitionId GetFailureDefinitionId() => Message.Id;

        public FailureSeverity GetSeverity() => FailureDefinition.SeverityOf(Message.Id);

        /// <summary>
        /// Empty here, while Revit sets the resolution that ResolveFailure applies.
        /// </summary>
        public void SetCurrentResolutionType(FailureResolutionType type)
        {
        }
    }

    /// <summary>The failures posted on a document; deleting or resolving one removes it.</summary>
    public class FailuresAccessor
    {
        private readonly Document _document;

        internal FailuresAccessor(Document document)
        {
            _document = document;
        }

        public IList<FailureMessageAccessor> GetFailureMessages() => _document.PostedFailures.Select(m => new FailureMessageAccessor(m)).ToList();

        public void DeleteWarning(FailureMessageAccessor failure) => _document.PostedFailures.Remove(failure.Message);

        /// <summary>
        /// Only removes the message, while Revit also applies the current resolution, such as
        /// deleting the failing elements.
        /// </summary>
        public void ResolveFailure(FailureMessageAccessor failure) => _document.PostedFailures.Remove(failure.Message);
    }

    /// <summary>Ids of the failures the callers name; the GUIDs are the stand-in's own, made from the names.</summary>
    public static class BuiltInFailures
    {
        public static class AssemblyFailures
        {
            public static FailureDefinitionId AddedElementsNotSamePhaseAsAssembly { get; } = Id("AssemblyFailures.AddedElementsNotSamePhaseAsAssembly");

            public static FailureDefinitionId AssemblyDeleteTypeWarn { get; } = Id("AssemblyFailures.AssemblyDeleteTypeWarn");

            public static FailureDefinitionId AssemblyDidNotMatchRequestedTypeWarn { get; } = Id("AssemblyFailures.AssemblyDidNotMatchRequestedTypeWarn");

            public static FailureDefinitionId AssemblyDisassembleInstanceWarn { get; } = Id("AssemblyFailures.AssemblyDisassembleInstanceWarn");

            public static FailureDefinitionId AssemblyInheritTypeWarn { get; } = Id("AssemblyFailures.AssemblyInheritTypeWarn");

            public static FailureDefinitionId AssemblyInvalidMember { get; } = Id("AssemblyFailures.AssemblyInvalidMember");

            public static FailureDefinitionId AssemblyNewTypeWarn { get; } = Id("AssemblyFailures.AssemblyNewTypeWarn");

            public static FailureDefinitionId AssemblyRenameTypeWarn { get; } = Id("AssemblyFailures.AssemblyRenameTypeWarn");

            public static FailureDefinitionId CouldNotAcquireAssemblyViews { get; } = Id("AssemblyFailures.CouldNotAcquireAssemblyViews");

            public static FailureDefinitionId CouldNotChangeTypeOfAssembly { get; } = Id("AssemblyFailures.CouldNotChangeTypeOfAssembly");

            public static FailureDefinitionId DeleteAssemblyInstWithViewsWarn { get; } = Id("AssemblyFailures.DeleteAssemblyInstWithViewsWarn");

            public static FailureDefinitionId DeleteShopDrawingsWarn { get; } = Id("AssemblyFailures.DeleteShopDrawingsWarn");

            public static FailureDefinitionId ElementsNotAllowedAreNotAddedToAssembly { get; } = Id("AssemblyFailures.ElementsNotAllowedAreNotAddedToAssembly");

            public static FailureDefinitionId IneligibleElementsInAssembly { get; } = Id("AssemblyFailures.IneligibleElementsInAssembly");

            public static FailureDefinitionId MixedPhasesInAssembly { get; } = Id("AssemblyFailures.MixedPhasesInAssembly");

            public static FailureDefinitionId NoElementsAddedtoNewAssembly { get; } = Id("AssemblyFailures.NoElementsAddedtoNewAssembly");

            public static FailureDefinitionId NoElementsLeftInExistingAssembly { get; } = Id("AssemblyFailures.NoElementsLeftInExistingAssembly");

            public static FailureDefinitionId NoEligibleElementsInAssembly { get; } = Id("AssemblyFailures.NoEligibleElementsInAssembly");

            public static FailureDefinitionId SomeElementsPreventAssemblyTypeChange { get; } = Id("AssemblyFailures.SomeElementsPreventAssemblyTypeChange");
        }

        public static class DimensionFailures
        {
            public static FailureDefinitionId DimensionReferencesInvalid { get; } = Id("DimensionFailures.DimensionReferencesInvalid");

            public static FailureDefinitionId LinearDimensionReferenceNotOrthogonalToView { get; } = Id("DimensionFailures.LinearDimensionReferenceNotOrthogonalToView");
        }

        public static class GeneralFailures
        {
            public static FailureDefinitionId DuplicateValue { get; } = Id("GeneralFailures.DuplicateValue");
        }

        public static class MEPFabricationFailures
        {
            public static FailureDefinitionId FabricationPartOptimizeInvalidConnection { get; } = Id("MEPFabricationFailures.FabricationPartOptimizeInvalidConnection");
        }

        public static class OverlapFailures
        {
            public static FailureDefinitionId DuplicateInstances { get; } = Id("OverlapFailures.DuplicateInstances");
        }

        private static FailureDefinitionId Id(string name)
        {
            using (var md5 = MD5.Create())
                return new FailureDefinitionId(new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(name))));
        }
    }
}
