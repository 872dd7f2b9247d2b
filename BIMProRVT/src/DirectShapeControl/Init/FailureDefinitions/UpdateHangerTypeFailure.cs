/*
 * Reuses the MEP size failure's dialog loop and message building for a hanger type that has no
 * matching rule. It registers its own definition under a separate Guid and message.
 */
using Autodesk.Revit.DB;
using System;

namespace DirectShapeControl.Init.FailureDefinitions
{
    internal class UpdateHangerTypeFailure : InvalidMepSizeFailure
    {
        private static UpdateHangerTypeFailure _instance;

        protected override Guid FailureDefinitionGuid => new Guid("823E3420-7A47-4728-A7F8-C6B396BED7A1");

        private UpdateHangerTypeFailure() : base("Hangers do not contain new MEP's type condition(s).", FailureSeverity.Warning) { }

        /// <summary>
        /// The first argument is a hanger type name, not a full message, and it is wrapped into the
        /// standard sentence. When it is empty, the current primary message stays.
        /// </summary>
        internal override void SetCustomMessages(string hangerType = null, string warningSecondaryMessage = null)
        {
            if (!string.IsNullOrEmpty(hangerType))
            {
                hangerType = $"No hanger rule exists for the selected hanger type - '{hangerType}'.\n Please update your Hanger Rules to include this type for required MEP size before placing hangers.";
            }

            base.SetCustomMessages(hangerType, warningSecondaryMessage);
        }

        /// <summary>
        /// Hides the base Initialize so that this type keeps its own singleton.
        /// </summary>
        internal new static UpdateHangerTypeFailure Initialize()
        {
            if (_instance == null)
            {
                _instance = new UpdateHangerTypeFailure();
            }

            return _instance;
        }
    }
}
