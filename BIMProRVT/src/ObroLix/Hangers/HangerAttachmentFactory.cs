/*
 * Places an attachment family instance at each rod connector of fabrication hangers and fills its
 * parameters from the attachment rule that applies to that hanger. The constructor only stores the
 * rule-to-hangers map, takes the document from the first hanger it finds, and sets up lazy work.
 * The first read of Attachments runs buildAttachments once. That method turns every hanger into
 * AttachmentDefintion objects (connector, rule and rod length), creates one instance per
 * definition, then writes parameters and ids onto each. Element creation goes through Doc.Create,
 * so the first read must happen inside an open Revit transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;
using BradeLia.Maths.Units;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Logging;
using BradeLia.Logging.Analytics;
using BradeLia.Data;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Families;

namespace ObroLix.Hangers
{
    /// <summary>
    /// One attachment point: a hanger connector with its rule and rod length. Extension length and
    /// diameter are computed once, in the constructor.
    /// </summary>
    internal class AttachmentDefintion
    {
        internal Connector Connector { get; }

        internal string ConnectorID => Connector.Id.ToString();

        /// <summary>
        /// Integer id of the element that owns the connector, as text; it is written onto the
        /// attachment with ConnectorID.
        /// </summary>
        internal string HangerID => Connector.Owner.Id.GetValue_Integer().ToString();

        internal IHangerAttachmentRule Rule { get; }

        /// <summary>
        /// Rod length measured from the hanger; it is used only as the base when rounding the
        /// extension.
        /// </summary>
        private Length RodLength_HangerElement { get; }

        internal Autodesk.Revit.DB.XYZ InsertionPoint => Connector.Origin;

        internal Length RodExtensionLength { get; }

        internal Length Diameter { get; }

        /// <summary>
        /// Connector, rod length and rule must be assigned before the two calculations below,
        /// because both read them.
        /// </summary>
        internal AttachmentDefintion(IHangerAttachmentRule definition, Connector connector, Length rodLength)
        {
            Connector = connector;
            RodLength_HangerElement = rodLength;
            Rule = definition;

            RodExtensionLength = GetRodExtensionLength();
            Diameter = GetAttachmentDiameter();
        }

        private Length GetAttachmentDiameter()
        {
            return HangerHelpers.GetRodSizeValue(Connector.Owner as FabricationPart, LengthUnits.FractionalFootInches);
        }

        private Length GetRodExtensionLength()
        {
            // Rounding applies only when the rule asks for it and its rounding step in decimal
            // feet is above zero; a zero step falls back to the rule's fixed extension.
            Length extensionLength = Rule.RoundRodLength && Rule.RodLengthRounding[LengthUnits.DecimalFeet] > 0
                ? getRoundedRodExtensionLength()
                : Rule.RodExtensionLength;

            // 1/12 ft is one inch, so the floor set here is 1/32 inch.
            extensionLength.MinValue = 1d / 12d / 32d;
            return extensionLength;
        }

        /// <summary>
        /// Extends the rod so rod plus extension lands on the rule's rounding step, then returns
        /// only the added part. Example: rod 2.3 ft, extension 0.5 ft, step 0.25 ft gives 2.8,
        /// which RoundTo_Ceiling raises to 3.0, leaving 0.7 ft.
        /// </summary>
        private Length getRoundedRodExtensionLength()
        {
            var lengthToRoundTo = RodLength_HangerElement;
            return ((lengthToRoundTo + Rule.RodExtensionLength).RoundTo_Ceiling<Length, LengthUnits>(Rule.RodLengthRounding) - lengthToRoundTo);
        }
    }

    internal class HangerAttachmentFactory
    {
        /// <summary>
        /// Built once by buildAttachments on first access to Attachments.
        /// </summary>
        Lazy<List<(FamilyInstance attachment, AttachmentDefintion defintion)>> _attachments;

        private Lazy<FamilySymbol> _attachmentSupportSymbol;
        private ResultTracker _tracker;

        private ElementDataPool elementDataPool { get; }

        private Document Doc { get; }

        /// <summary>
        /// True only when the map is non-null and has at least one entry; otherwise Attachments
        /// hands back a new empty list and nothing is placed.
        /// </summary>
        internal bool IsValid => HangerAttachmentRuleMap?.Any() == true;
        internal List<(FamilyInstance attachment, AttachmentDefintion defintion)> Attachments 
            => IsValid ? _attachments.Value : new List<(FamilyInstance attachment, AttachmentDefintion defintion)>(); 

        private FamilySymbol AttachmentSupportSymbol => _attachmentSupportSymbol.Value;

        private Dictionary<IHangerAttachmentRule, List<FabricationPart>> HangerAttachmentRuleMap { get; }

        internal HangerAttachmentFactory(IHangerAttachmentRule hangerAttachmentRule, List<FabricationPart> hangers)
            : this(new Dictionary<IHangerAttachmentRule, List<FabricationPart>>() { { hangerAttachmentRule, hangers } })
        {
        }

        /// <summary>
        /// Parameter key paired with the value read from a definition; SetAttachmentParameters
        /// walks this list in order, so a new attachment parameter needs only a new entry here.
        /// </summary>
        private List<(KeyDefinition propertyKeyDef, Func<AttachmentDefintion, object> getterMethod)> PropertyGetterMap { get; } =
            new List<(KeyDefinition propertyKeyDef, Func<AttachmentDefintion, object> getterMethod)>()
            {
                (KeyDefs.BIMPro.FpOwnerId, x => x.Connector.Owner.Id.GetValue_Integer()),
                (KeyDefs.BIMPro.FpHangerRodExtensionLength, x => x.RodExtensionLength),
                (KeyDefs.BIMPro.FpAttachmentDiameter, x => x.Diameter),
                (KeyDefs.BIMPro.FpAttachmentDescription, x => x.Rule.AttachmentDescription),
                (KeyDefs.BIMPro.AreaOfInfluenceDiameter, x => x.Rule.AreaOfInfluenceDiameter),
                (KeyDefs.BIMPro.ShowAreaOfInfluence, x => x.Rule.ShowAreaOfInfluence)
            };

        /// <summary>
        /// The lazy wrappers are created before the validity check so they exist even for an empty
        /// map. Any exception is logged and swallowed, which leaves Doc and elementDataPool unset.
        /// </summary>
        internal HangerAttachmentFactory(Dictionary<IHangerAttachmentRule, List<FabricationPart>> hangerAttachmentRuleMap)
        {
            try
            {
                _tracker = new ResultTracker("Place Anchors");
                _attachmentSupportSymbol = new Lazy<FamilySymbol>(getHangerAttachment);
                _attachments = new Lazy<List<(FamilyInstance attachment, AttachmentDefintion defintion)>>(buildAttachments);

                HangerAttachmentRuleMap = hangerAttachmentRuleMap;

                if (IsValid == false)
                    return;

                // Every attachment is placed in this one document, taken from the first hanger of
                // the first non-empty hanger list.
                Doc = hangerAttachmentRuleMap.FirstOrDefault(x => x.Value.Count > 0).Value[0].Document;

                elementDataPool = new ElementDataPool(Doc);
            }
            catch (Exception e)
            {
                Log.Instance.Error(e);
            }
        }

        internal List<(FamilyInstance attachment, AttachmentDefintion defintion)> buildAttachments()
        {
            //Theory to determine which connector has a rod is to order the connectors by their Z component.
            //For a 3 rod hanger the connectors would look like this 0, 1, 2 where the index of 0 is the hanger connector without a rod 

            List<(FamilyInstance attachment, AttachmentDefintion defintion)> results = HangerAttachmentRuleMap
                .SelectMany(x => x.Value.SelectMany(y => getAttachmentDefinitions(y, x.Key)))
                .Select(x => (placeAttachment(x), x))
                .ToList();

            results.ForEach(x =>
            {
                SetAttachmentParameters(x.attachment, x.defintion);
                HangerHelpers.SetAttachmentId(x.attachment, x.defintion.HangerID, x.defintion.ConnectorID);
            });

            // The tracker receives the results and is disposed after this build.
            if (_tracker != null)
            {
                _tracker.ResultList = results;
                _tracker.Dispose();
            }

            return results;
        }

        /// <summary>
        /// The first call triggers getHangerAttachment through the lazy symbol; each instance is
        /// non-structural and sits at the connector origin.
        /// </summary>
        private FamilyInstance placeAttachment(AttachmentDefintion defintion)
            => Doc.Create.NewFamilyInstance(defintion.InsertionPoint, AttachmentSupportSymbol, StructuralType.NonStructural);

        /// <summary>
        /// Looks the symbol up by family file and type name and returns null if it is absent. Revit
        /// needs a symbol to be active before instances of it can be placed.
        /// </summary>
        private FamilySymbol getHangerAttachment()
        {
            FamilySymbol attachment = FamilyUtils.GetFamilySymbol(Doc, "FabPro_Attachment.rfa", "FabPro_Attachment");

            if (attachment != null && attachment.IsActive == false)
                attachment.Activate();

            return attachment;
        }

        /// <summary>
        /// Connectors are ordered by Z and the lowest one is dropped, as it has no rod. The rest
        /// are re-sorted by id, so the i-th connector takes the i-th rod length. With three
        /// connectors, two remain and take lengths [0] and [1]; the rod list must be at least that
        /// long.
        /// </summary>
        private List<AttachmentDefintion> getAttachmentDefinitions(FabricationPart hanger, IHangerAttachmentRule rule)
        {
            List<double> rodsOrderByConnectorId = getRodLengthsOrderedByConnectorId(hanger);

            return Connectors.GetConnectorsSortedById(hanger, true, false).OrderBy(p => p.Origin.Z).Skip(1).OrderBy(x => x.Id)
                .ToList().Select((x, i) => new AttachmentDefintion(rule, x, rodsOrderByConnectorId[i].AsLength(LengthUnits.DecimalFeet, displayUnits: LengthUnits.None))).ToList();
        }

        /// <summary>
        /// Rod lengths come from geometry first, and from dimensions only when geometry gives none.
        /// </summary>
        private List<double> getRodLengthsOrderedByConnectorId(FabricationPart hanger)
        {
            List<double> rodLengths = HangerHelpers.GetRodLengthsByGeometry(hanger, new Dictionary<string, FamilyInstance>());

            if (rodLengths.Count.Equals(0))
                rodLengths = HangerHelpers.GetRodLengthsByDimensions(hanger, new Dictionary<string, FamilyInstance>());

            return rodLengths;
        }

        /// <summary>
        /// Getter results that are null are skipped, and keys the element has no property for are
        /// passed over by the null-conditional call.
        /// </summary>
        public void SetAttachmentParameters(FamilyInstance attachmentSupport, AttachmentDefintion defintion)
        {
            ItemDataSet elementData = elementDataPool.GetElementDataSet(attachmentSupport);

            foreach ((KeyDefinition propertyKeyDef, Func<AttachmentDefintion, object> getterMethod) in PropertyGetterMap)
            {
                var returnValue = getterMethod.Invoke(defintion);

                if (returnValue != null)
                {
                    elementData.GetProperty(propertyKeyDef.Key)?.SetModelValue(returnValue);
                    elementData.GetProperty(propertyKeyDef.Key);
                }
            }
        }
    }
}
