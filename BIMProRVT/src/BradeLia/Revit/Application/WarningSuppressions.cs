/*
 * Silences chosen Revit failure messages for the span of a using block. Each public extension on
 * UIApplication returns a WarningSuppression, which subscribes a matching handler to
 * Application.FailuresProcessing when it is built and unsubscribes it on Dispose. While
 * subscribed, the handler walks the failure messages being processed and deletes those whose
 * definition id it lists. The spool sheet handler also resolves a further set of assembly failures
 * by detaching elements. Unlisted failures are left to Revit's usual handling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;

namespace BradeLia.Revit.Application
{
    internal static class WarningSuppressions
    {
        /// <summary>
        /// Inside this class the name also matches the private handler below. Overload resolution
        /// picks the handler because only its signature fits
        /// EventHandler&lt;FailuresProcessingEventArgs&gt;. The same holds for each factory that
        /// follows.
        /// </summary>
        public static WarningSuppression SuppressBreakSpoolWarning(this UIApplication uiApp)
        {
            return new WarningSuppression(SuppressBreakSpoolWarning, uiApp);
        }

        /// <summary>
        /// Checks each message against five ids written inline rather than held in a set, and
        /// deletes only those messages.
        /// </summary>
        private static void SuppressBreakSpoolWarning(object sender, FailuresProcessingEventArgs e)
        {
            FailuresAccessor fa = e.GetFailuresAccessor();

            foreach (var failure in fa.GetFailureMessages())
            {
                FailureDefinitionId id = failure.GetFailureDefinitionId();

                if (id == BuiltInFailures.AssemblyFailures.DeleteAssemblyInstWithViewsWarn
                    || id == BuiltInFailures.AssemblyFailures.AssemblyDeleteTypeWarn
                    || id == BuiltInFailures.AssemblyFailures.AssemblyDisassembleInstanceWarn
                    || id == BuiltInFailures.AssemblyFailures.AssemblyNewTypeWarn
                    || id == BuiltInFailures.GeneralFailures.DuplicateValue)
                {
                    fa.DeleteWarning(failure);
                }
            }
        }

        public static WarningSuppression SuppressCreateSpoolWarning(this UIApplication uiApp)
        {
            return new WarningSuppression(SuppressCreateSpoolWarning, uiApp);
        }

        /// <summary>
        /// Direct references from elsewhere draw the Obsolete warning, which points to the
        /// extension method; the factory above still passes this method to WarningSuppression.
        /// </summary>
        [Obsolete("Use the extension method in a using statement")]
        internal static void SuppressCreateSpoolWarning(object sender, FailuresProcessingEventArgs e)
        {
            // The set is rebuilt on each event, so Contains is one hash lookup per message.
            var FailureIdsToSuppress = new HashSet<FailureDefinitionId>() {
                BuiltInFailures.AssemblyFailures.AssemblyDeleteTypeWarn,
                BuiltInFailures.AssemblyFailures.AssemblyInvalidMember,
                BuiltInFailures.AssemblyFailures.AssemblyInheritTypeWarn,
                BuiltInFailures.AssemblyFailures.AssemblyNewTypeWarn,
                BuiltInFailures.AssemblyFailures.AssemblyRenameTypeWarn,
                BuiltInFailures.AssemblyFailures.ElementsNotAllowedAreNotAddedToAssembly,
                BuiltInFailures.GeneralFailures.DuplicateValue,
                BuiltInFailures.AssemblyFailures.IneligibleElementsInAssembly
            };

            FailuresAccessor fa = e.GetFailuresAccessor();
            foreach (var failure in fa.GetFailureMessages())
            {
                FailureDefinitionId id = failure.GetFailureDefinitionId();

                if (FailureIdsToSuppress.Contains(id))
                {
                    fa.DeleteWarning(failure);
                }
            }
        }

        public static WarningSuppression SuppressSetParametersWarning(this UIApplication uiApp)
        {
            return new WarningSuppression(SuppressSetParametersWarning, uiApp);
        }

        [Obsolete("Use the extension method in a using statement")]
        internal static void SuppressSetParametersWarning(object sender, FailuresProcessingEventArgs e)

        {
            var FailureIdsToSuppress = new HashSet<FailureDefinitionId>() {
                    BuiltInFailures.GeneralFailures.DuplicateValue};

            FailuresAccessor fa = e.GetFailuresAccessor();
            // For parameter edits only DuplicateValue messages are deleted.
            foreach (var failure in fa.GetFailureMessages())
            {
                FailureDefinitionId id = failure.GetFailureDefinitionId();

                if (FailureIdsToSuppress.Contains(id))
                {
                    fa.DeleteWarning(failure);
                }
            }
        }

        public static WarningSuppression SuppressCreateSpoolSheetWarning(this UIApplication uiApp)
        {
            return new WarningSuppression(SuppressCreateSpoolSheetWarning, uiApp);
        }

        [Obsolete("Use the extension method in a using statement")]
        internal static void SuppressCreateSpoolSheetWarning(object sender, FailuresProcessingEventArgs e)
        {
            // Failures in this set are deleted as warnings.
            var WarningIdsToSuppress = new HashSet<FailureDefinitionId>() {
                BuiltInFailures.AssemblyFailures.AssemblyDeleteTypeWarn,
                BuiltInFailures.AssemblyFailures.AssemblyInheritTypeWarn,
                BuiltInFailures.AssemblyFailures.AssemblyNewTypeWarn,
                BuiltInFailures.DimensionFailures.DimensionReferencesInvalid,
                BuiltInFailures.DimensionFailures.LinearDimensionReferenceNotOrthogonalToView,
                BuiltInFailures.GeneralFailures.DuplicateValue,
                BuiltInFailures.OverlapFailures.DuplicateInstances};

            // Failures in this set are resolved rather than deleted.
            var ErrorsToResolve = new HashSet<FailureDefinitionId>() {
                BuiltInFailures.AssemblyFailures.AddedElementsNotSamePhaseAsAssembly,
                BuiltInFailures.AssemblyFailures.AssemblyDeleteTypeWarn,
                BuiltInFailures.AssemblyFailures.AssemblyDidNotMatchRequestedTypeWarn,
                BuiltInFailures.AssemblyFailures.AssemblyDisassembleInstanceWarn,
                BuiltInFailures.AssemblyFailures.AssemblyInheritTypeWarn,
                BuiltInFailures.AssemblyFailures.AssemblyInvalidMember,
                BuiltInFailures.AssemblyFailures.AssemblyNewTypeWarn,
                BuiltInFailures.AssemblyFailures.AssemblyRenameTypeWarn,
                BuiltInFailures.AssemblyFailures.CouldNotAcquireAssemblyViews,
                BuiltInFailures.AssemblyFailures.CouldNotChangeTypeOfAssembly,
                BuiltInFailures.AssemblyFailures.DeleteAssemblyInstWithViewsWarn,
                BuiltInFailures.AssemblyFailures.DeleteShopDrawingsWarn,
                BuiltInFailures.AssemblyFailures.ElementsNotAllowedAreNotAddedToAssembly,
                BuiltInFailures.AssemblyFailures.IneligibleElementsInAssembly,
                BuiltInFailures.AssemblyFailures.MixedPhasesInAssembly,
                BuiltInFailures.AssemblyFailures.NoElementsAddedtoNewAssembly,
                BuiltInFailures.AssemblyFailures.NoElementsLeftInExistingAssembly,
                BuiltInFailures.AssemblyFailures.NoEligibleElementsInAssembly,
                BuiltInFailures.AssemblyFailures.SomeElementsPreventAssemblyTypeChange
            };

            FailuresAccessor fa = e.GetFailuresAccessor();
            foreach (var failure in fa.GetFailureMessages())
            {
                FailureDefinitionId id = failure.GetFailureDefinitionId();

                // The suppress set is checked first. AssemblyDeleteTypeWarn,
                // AssemblyInheritTypeWarn and AssemblyNewTypeWarn are in both sets, but the else
                // means they are only ever deleted.
                if (WarningIdsToSuppress.Contains(id))
                {
                    fa.DeleteWarning(failure);
                }
                else
                if (ErrorsToResolve.Contains(id))
                {
                    // The resolution type is set on the failure before ResolveFailure, which
                    // applies the failure's current resolution type.
                    failure.SetCurrentResolutionType(Autodesk.Revit.DB.FailureResolutionType.DetachElements);
                    fa.ResolveFailure(failure);
                }
            }
        }

        public static WarningSuppression SuppressQuickDimensionWarning(this UIApplication uiApp)
        {
            return new WarningSuppression(SuppressQuickDimensionWarning, uiApp);
        }

        /// <summary>
        /// Deletes only duplicate-instance overlap warnings.
        /// </summary>
        private static void SuppressQuickDimensionWarning(object sender, FailuresProcessingEventArgs e)
        {
            var FailureIdsToSuppress = new HashSet<FailureDefinitionId>() {
                BuiltInFailures.OverlapFailures.DuplicateInstances};

            FailuresAccessor fa = e.GetFailuresAccessor();
            foreach (var failure in fa.GetFailureMessages())
            {
                FailureDefinitionId id = failure.GetFailureDefinitionId();

                if (FailureIdsToSuppress.Contains(id))
                {
                    fa.DeleteWarning(failure);
                }
            }
        }

        public static WarningSuppression SuppressDuplicateValueWarning(this UIApplication uiApp)
        {
            return new WarningSuppression(SuppressDuplicateValueWarning, uiApp);
        }

        /// <summary>
        /// Same rule as the set-parameters handler: only DuplicateValue messages are deleted.
        /// </summary>
        [Obsolete("Use the extension method in a using statement")]
        internal static void SuppressDuplicateValueWarning(object sender, FailuresProcessingEventArgs e)
        {
            var FailureIdsToSuppress = new HashSet<FailureDefinitionId>() {
                BuiltInFailures.GeneralFailures.DuplicateValue};

            FailuresAccessor fa = e.GetFailuresAccessor();
            foreach (var failure in fa.GetFailureMessages())
            {
                FailureDefinitionId id = failure.GetFailureDefinitionId();

                if (FailureIdsToSuppress.Contains(id))
                {
                    fa.DeleteWarning(failure);
                }
            }
        }
    }

    /// <summary>
    /// Ties a subscription to an object's lifetime: the constructor subscribes and Dispose
    /// unsubscribes. Wrapping work in a using block therefore ends the suppression when the block
    /// exits, even if the work throws.
    /// </summary>
    internal class WarningSuppression : IDisposable
    {
        private UIApplication _uiApp;
        /// <summary>
        /// Kept so that Dispose removes the same delegate that was added.
        /// </summary>
        EventHandler<FailuresProcessingEventArgs> _suppresionMethod;

        public WarningSuppression(EventHandler<FailuresProcessingEventArgs> suppresionMethod, UIApplication uiApp)
        {
            _suppresionMethod = suppresionMethod;
            _uiApp = uiApp;
            // Takes effect at once: the handler runs for every FailuresProcessing event the
            // application raises until Dispose.
            _uiApp.Application.FailuresProcessing += _suppresionMethod;
        }

        /// <summary>
        /// Without this call the handler stays subscribed and keeps deleting these warnings in
        /// later operations.
        /// </summary>
        public void Dispose()
        {
            _uiApp.Application.FailuresProcessing -= _suppresionMethod;
        }
    }
}
