/*
 * Produces at most one Revit dimension definition for an OLet from the pair that
 * getDimensionablePair returns. Its text line runs along the dimensioned straight's outward
 * direction through that straight's center. It can also move the OLet's reference-point family
 * instance onto the straight's location line when the two have drifted apart, so that reference
 * lines up with the straight.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Dimensions.DimensionRules;
using Dimensions.Engine.DimensionBuilders;
using Elements;
using ObroLix.HELPERS;
using BradeLia.Revit.VectorMath;
using BradeLia.Revit.ElementDistillation;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Families;

namespace Dimensions_Revit.Engine.DimensionBuilders
{
    internal class DimensionBuilder_OLet_Revit : IDimensionBuilder_OLet
    {
        public DimensionBuilder_OLet_Revit(IEnumerable<BIMProElement_Revit> elementsToDimension, DimensionRule_OLets rule, ViewFrames.SketchableView sketchableView, BIMProElementPool elementPool)
                                    : base(elementsToDimension, rule, sketchableView, elementPool) { }
        protected override List<Dimensions.DimensionDefinition> buildEmptyDimensionDefinitions()
        {
            var pair = getDimensionablePair();
            // A null pair yields an empty list, not null. Otherwise Item3 is the dimensioned
            // element, Item1 the references (only the Revit-typed ones are kept) and Item2 the
            // view, and the definition is tagged with this builder's name.
            return pair != null ? new List<Dimensions.DimensionDefinition>()
                { new DimensionDefinition_Revit(pair.Value.Item3 as BIMProElement_Revit, pair.Value.Item1.OfType<DimensionableReference_Revit>().ToList(), pair.Value.Item2) { DimensionBuilder = "DimensionBuilder_OLet_Revit" } }
                                : new List<Dimensions.DimensionDefinition>();
        }

        protected override void DefineTextLine(Dimensions.DimensionDefinition definition) { DefineTextLine(definition as DimensionDefinition_Revit); }
        /// <summary>
        /// The line is unbound. It passes through the straight's center and points along the
        /// straight's outward direction rather than along the dimension.
        /// </summary>
        private void DefineTextLine(DimensionDefinition_Revit definition) =>
            definition.TextLine = Line.CreateUnbound(_dimensionedStraight.Center.AsVector3().Value.AsXYZ(), _dimensionedStraight.Basis.OutwardDirection.AsXYZ());

        //override so that we can correct side o let references when placed into dims in a row, alternates this other dimension editing
        internal override void updateDiscconectedOletReferencePoint(Elements.BIMProElement olet, Elements.BIMProElement straight) { updateDiscconectedOletReferencePoint(olet as BIMProElement_Revit, straight as BIMProElement_Revit); }
        internal void updateDiscconectedOletReferencePoint(BIMProElement_Revit olet, BIMProElement_Revit straight)
        {
            // Returns without change when the straight's location is not a single straight line,
            // for example when it is point-based or curved.
            var strLine = (straight.Element.Location as LocationCurve)?.Curve as Line;
            if (strLine == null)
                return;

            // Reference points are looked up by strings of the form "OLetId|connectorId", which
            // are built below.
            Dictionary<string, FamilyInstance> refPointDict = FamilyUtils.GetReferencePoints(olet.Element.Document);

            FamilyInstance refPoint = null;
            // Connectors are checked in the order GetConnectorsSortedById returns them, and the
            // first one with a matching reference point is used.
            foreach ( var con in olet.Element.GetConnectorsSortedById(true) )
            {
                var refPointName = olet.Id.ToString() + "|" + con.Id.ToString();
                if (refPointDict.ContainsKey(refPointName))
                {
                    refPoint = refPointDict[refPointName];
                    break;
                }
            }
            if (refPoint == null)
                return;

            var refPointLocationPoint = refPoint?.Location as LocationPoint;
            var projectedPoint = strLine.Project(refPointLocationPoint.Point).XYZPoint;
            // When the point already lies on the straight within Revit's default tolerance,
            // nothing is moved and the document is left untouched.
            if (projectedPoint.IsAlmostEqualTo(refPointLocationPoint.Point)) 
                return;

            // Moving by the difference puts the point on its projection; for example, a point at
            // (2,1,0) beside a line along X projects to (2,0,0), giving a move of (0,-1,0). Moving
            // an element changes the document, so an open transaction is needed.
            var translation_vector = projectedPoint - refPointLocationPoint.Point;
            refPoint.Location.Move(translation_vector);
        }

    }
}
