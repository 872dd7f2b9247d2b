/*
 * Finds hangers that no longer fit the MEP they are snapped to after a size change, and reports
 * them through the MEP size failure controller. The constructor takes the first list of suspect
 * hangers. RebuildStateAfterFailure rechecks every modified element still in the document and
 * collects any hanger whose settings have no condition for that element's main size. IsValid is
 * true when no hangers are collected, or once the fallback passed to a failed RunSafe check has
 * set _forceValid.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Extensions;
using DirectShapeControl.Init.FailureDefinitions;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Utils;
using Galrinix;
using Galrinix.Revit;
using Galrinix.Revit.Filters;
using BradeLia.Revit.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.Init.FailureProcessors
{
    internal class InvalidSnappedHangersProcessor : HangerFailureProcessor
    {
        private readonly List<ElementId> _modifiedIds;
        private bool _forceValid;
        private UpdaterData _updaterData;

        protected override string ErrorMessage { get => "ISH processor: The processing of incorrectly snapped hangers failed."; }

        /// <summary>
        /// MEP_SIZE_CHANGED is the key that FailureController.Initialize maps to
        /// InvalidMepSizeFailure.
        /// </summary>
        public InvalidSnappedHangersProcessor(Document document, List<DirectShape> invalidSnapped, List<ElementId> modifiedIds, UpdaterData updaterData) : base(document, FailureTypes.MEP_SIZE_CHANGED)
        {
            _hangers = invalidSnapped;
            _modifiedIds = modifiedIds;
            _updaterData = updaterData;
        }

        /// <summary>
        /// A null shape counts as wrong, and a multi-trade trapeze hanger never does. Any other
        /// hanger is wrong when its settings return no condition for the given sizes.
        /// </summary>
        public static bool HasWrongCondition(DirectShape directShape, List<MepSize> mepSizes)
        {
            if (directShape is null)
            {
                return true;
            }

            var hangerSettings = HangerParametersUtils.GetHangerProperties(directShape);

            return hangerSettings is TrapezeHangerSettings { IsMultiTrade: true } ? false : hangerSettings.GetCorrectCondition(mepSizes) is null;
        }

        protected override void ApplyMessages(FailureController controller, List<Element> galrinix)
        {
            // Only the secondary message is replaced, with the per-category size list, so the
            // primary warning keeps its default text.
            controller.SetCustomMessages(warningSecondaryMessage: InvalidMepSizeFailure.ObtainMessage(Document, galrinix));
        }

        protected override void RebuildStateAfterFailure()
        {
            // Starts from an empty list, so hangers from the constructor or an earlier rebuild are
            // not counted twice.
            _hangers = new List<DirectShape>();
            foreach (var modifiedId in _modifiedIds)
            {
                var el = Document.GetElement(modifiedId);
                if (el is null) { continue; }

                // _forceValid is never cleared in this class, so once set, every later IsValid
                // call returns true.
                ExceptionsExtensions.RunSafe(() => CheckConditionStatus(el), "ISH processor: condition status check failed.", () => _forceValid = true);
            }
        }

        protected override bool IsValid() => _forceValid ? true : !_hangers.Any();

        private void CheckConditionStatus(Element element)
        {
            var mepSystemShape = MepFilter.GetInstance(MepSystemShape.ANY, true);
            // Skips elements that are not MEP shapes or whose geometry change was not recorded in
            // the updater data.
            if (!mepSystemShape.AllowElement(element) || !_updaterData.IsChangeTriggered(element.Id, Element.GetChangeTypeGeometry()))
            {
                return;
            }

            ExceptionsExtensions.RunSafe(() => RunChecking(), $"ISH processor: checkcondition status was failed for MEP {element?.Id.GetValue_Integer().ToString() ?? "null"}.");

            void RunChecking()
            {
                var alignedModel = HangerParametersUtils.GetAlignedProperties(element, new HangerDocumentInfo(element.Document));
                if (alignedModel is null)
                {
                    return;
                }

                var hangers = alignedModel.AlignedDirectShapesUniqueId.Select(hId => element.Document.GetElement(hId) as DirectShape).Where(h => h is not null);

                foreach (var hanger in hangers)
                {
                    ExceptionsExtensions.RunSafe(() => CheckCondition(), $"ISH processor: check condition status was failed for hanger {hanger?.Id.GetValue_Integer().ToString() ?? "null"} of MEP {element?.Id.GetValue_Integer().ToString() ?? "null"}.");

                    void CheckCondition()
                    {
                        // Each hanger is tested against the single main primary size of this
                        // element.
                        if (HasWrongCondition(hanger, new List<MepSize> { element.GetMainPrimaryMepSize() }))
                        {
                            _hangers.Add(hanger);
                        }
                    }
                }
            }
        }
    }
}
