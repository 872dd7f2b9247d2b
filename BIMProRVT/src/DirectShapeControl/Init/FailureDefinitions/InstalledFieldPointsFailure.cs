/*
 * Supplies the field-installed-points warning: its dialog text, an 'Override and Move' button and
 * a fixed Guid. The base constructor registers the definition with Warning severity.
 */
using Autodesk.Revit.DB;
using System;

namespace DirectShapeControl.Init.FailureDefinitions
{
    internal class InstalledFieldPointsFailure : FailureController
    {
        private static InstalledFieldPointsFailure _instance;

        protected override string WarningPrimaryMessage { get; set; } = "Some selected elements contain locked field points and cannot be modified due to their 'Field Installed' status.";
        protected override string WarningSecondaryMessage { get; set; } = "Choose 'OK' to acknowledge or 'Override and Move' to change the status and proceed.";
        protected override string IgnoreButton => "Override and Move";
        protected override Guid FailureDefinitionGuid => new Guid("A07218F3-FEA6-4626-95DF-FDE47CBFDFF1");

        private InstalledFieldPointsFailure() : base("Selected elements have installed field points and couldn't be modified.", FailureSeverity.Warning) { }

        /// <summary>
        /// Creates the single instance lazily, so the definition is registered only on the first
        /// call. Later calls return the same object, along with any messages set on it.
        /// </summary>
        internal static InstalledFieldPointsFailure Initialize()
        {
            if (_instance is null)
            {
                _instance = new InstalledFieldPointsFailure();
            }

            return _instance;
        }
    }
}
