/*
 * Keeps a single hanger in step with a newly chosen type. The hanger is valid when the new type
 * accepts the hanger type of the condition matching its elements' sizes. While it is not valid,
 * the failure shows the type's description and a size message for the collected elements. Its
 * callback reapplies placement rules with the new type forced. After an unprocessed failure, the
 * settings, type and condition are reread from the hanger and its DirectShapeType.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.Utils;
using DirectShapeControl.Init.FailureDefinitions;
using Galrinix.Revit;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.Extensions;

namespace DirectShapeControl.Init.FailureProcessors
{
    internal class HangerTypeUpdateProcessor : HangerFailureProcessor
    {
        private DirectShape _hanger;
        private IEnumerable<Element> _galrinix;

        private HangerSettings _props;
        private HangerTypes _newType;
        private HangerSettingsConditions _condition;

        /// <summary>
        /// Falls back to "unknown" when _hanger is null.
        /// </summary>
        protected override string ErrorMessage => $"Updater HMM: The updating hanger's type was failed for the hanger '{_hanger?.Id.GetValue_Integer().ToString() ?? "unknown"}'.";

        public HangerTypeUpdateProcessor(DirectShape hanger, IEnumerable<Element> galrinix, HangerSettings props, HangerTypes newType, HangerSettingsConditions condition)
            : base(hanger.Document, FailureTypes.HANGER_TYPE_CHANGED)
        {
            _hanger = hanger;
            _galrinix = galrinix;
            _props = props;
            _newType = newType;
            _condition = condition;
            // The base class reads _hangers to collect elements, so it holds only this hanger.
            _hangers = new List<DirectShape> { hanger };
        }

        protected override void ApplyMessages(FailureController controller, List<Element> galrinix)
        {
            controller.SetCustomMessages(_newType.GetDescription(), InvalidMepSizeFailure.ObtainMessage(Document, galrinix));
        }

        protected override void RebuildStateAfterFailure()
        {
            _props = HangerParametersUtils.GetHangerProperties(_hanger);
            _newType = DirectShapeHangerTypeUtils.GetHangerType(Document.GetElement(_hanger.GetTypeId()) as DirectShapeType);
            // The condition is chosen from the main primary size of each element in the
            // constructor's list, not from the elements collected on each pass.
            _condition = _props.GetCorrectCondition(_galrinix.Select(m => m.GetMainPrimaryMepSize()).ToList());
        }

        protected override bool IsValid()
        {
            return _newType.IsSubTypeValidForType(_condition?.HangerType);
        }

        protected override bool SetConditions(List<Element> galrinix, List<DirectShape> hangers)
        {
            // Passing _newType makes rule application force that type and count elements as used
            // only when the result matches it.
            return SetConditionsAction(Document, galrinix, hangers, _newType);
        }
    }
}
