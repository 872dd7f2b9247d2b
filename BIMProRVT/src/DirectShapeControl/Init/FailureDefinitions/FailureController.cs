/*
 * Registers Revit failure definitions for hanger warnings and uses a dialog to decide whether to
 * post them to a document. Each subclass is a singleton whose constructor creates a
 * FailureDefinition under its own Guid, with a default Delete Elements resolution, and keeps a
 * FailureMessage for it. Initialize must run first, because it fills the static map from
 * FailureTypes to those singletons and both lookup methods check that map for null. Callers fetch
 * a controller by type, can override its dialog text, and then call ProcessFailure.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Enums;
using BRADELIA.WPF.Dialogs;
using BradeLia.Net.Extensions.System_Classes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using static BradeLia.Net.Extensions.System_Classes.ValidationExtensions;

namespace DirectShapeControl.Init.FailureDefinitions
{
    internal abstract class FailureController
    {
        protected FailureMessage _failureMessage;
        private static Dictionary<FailureTypes, FailureController> _failureControllers;

        protected FailureMessage FailureMessage => _failureMessage;

        protected virtual string WarningSecondaryMessage { get; set; }

        protected abstract string WarningPrimaryMessage { get; set; }
        protected abstract string IgnoreButton { get; }
        protected abstract Guid FailureDefinitionGuid { get; }

        /// <summary>
        /// FailureDefinitionGuid is read here, inside the base constructor, so a subclass's Guid
        /// cannot depend on anything its own constructor body sets. DeleteElements is both added
        /// and made the default, so a posted failure offers 'Skip Elements'.
        /// </summary>
        protected FailureController(string message, FailureSeverity severity)
        {
            var failId = new FailureDefinitionId(FailureDefinitionGuid);
            var failDef = FailureDefinition.CreateFailureDefinition(failId, severity, message);

            failDef.AddResolutionType(FailureResolutionType.DeleteElements, "Skip Elements", typeof(DeleteElements));
            failDef.SetDefaultResolutionType(FailureResolutionType.DeleteElements);

            _failureMessage = new FailureMessage(failId);
        }

        internal static void Initialize()
        {
            _failureControllers = new Dictionary<FailureTypes, FailureController>
            {
                { FailureTypes.INSTALLED_FIELD_POINTS , InstalledFieldPointsFailure.Initialize() },
                { FailureTypes.MEP_SIZE_CHANGED,InvalidMepSizeFailure.Initialize() },
                { FailureTypes.HANGER_TYPE_CHANGED,UpdateHangerTypeFailure.Initialize() }
            };
        }

        internal static bool FailureControllerExists(Guid guid)
        {
            _failureControllers.ThrowNullReferenceIfNull(nameof(_failureControllers));
            return _failureControllers.Values.Any(fc => fc.FailureDefinitionGuid == guid);
        }

        internal static FailureController GetFailureController(FailureTypes failureType)
        {
            _failureControllers.ThrowNullReferenceIfNull(nameof(_failureControllers));
            // An enum value with no entry throws NotImplementedException instead of returning
            // null.
            if (_failureControllers.TryGetValue(failureType, out var failureController))
            {
                return failureController;
            }

            throw new NotImplementedException($"{failureType.GetType().Name} is not implemented.");
        }

        /// <summary>
        /// The dialog offers IgnoreButton and 'OK', and a false or null result counts as ignore. On
        /// ignore, the stored FailureMessage is posted and true is returned, or false is returned
        /// if there is no message. Otherwise the optional action runs and false is returned, so
        /// true means a failure was posted.
        /// </summary>
        internal virtual bool ProcessFailure(Document document, Action action = null)
        {
            var ignore = !BradeLiaMessageDlg.Show("DALRONO BRADELIA", WarningPrimaryMessage, "Warning", WarningSecondaryMessage, IgnoreButton, "OK", TextAlignment.Center).GetValueOrDefault();
            if (ignore)
            {
                if (FailureMessage is not null)
                {
                    document.PostFailure(FailureMessage);
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if (action is not null) { action.Invoke(); }
            }

            return ignore;
        }

        /// <summary>
        /// Null or empty arguments keep the current text, so passing one message leaves the other
        /// unchanged. Because the controllers are singletons, an override stays in place until it
        /// is set again.
        /// </summary>
        internal virtual void SetCustomMessages(string warningPrimaryMessage = null, string warningSecondaryMessage = null)
        {
            if (!string.IsNullOrEmpty(warningPrimaryMessage))
            {
                WarningPrimaryMessage = warningPrimaryMessage;
            }

            if (!string.IsNullOrEmpty(warningSecondaryMessage))
            {
                WarningSecondaryMessage = warningSecondaryMessage;
            }
        }
    }
}
