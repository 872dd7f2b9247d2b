/*
 * Defines the shared pipeline that turns Revit elements into dimension definitions for one view.
 * BuildDefinition asks the subclass for empty definitions, then runs each one through fixed steps:
 * references, plane, element line, text-line offset direction, text line and below-text
 * orientation. Work on a definition stops as soon as a step leaves it unusable. Subclasses supply
 * the first five of these steps. The text line is offset from the element line by a distance based
 * on the references' size, the view scale and the dimension type's text settings.
 */
using Autodesk.Revit.DB;
using Dimensions.Common.Interfaces;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Extensions;
using ObroLix.HELPERS.Views;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Dimensions_Revit.Engine.DimensionBuilders
{
    internal abstract class IDimensionBuilder_4_4_2_2
    {
        private protected Document _doc;
        /// <summary>
        /// Overwritten for every definition, so after BuildDefinition it reflects only the last
        /// definition processed.
        /// </summary>
        internal bool isValidInView;
        #region properties
        /// <summary>
        /// This is the runtime type name, so the default label on a definition is the concrete
        /// subclass's name.
        /// </summary>
        public string BuilderName => GetType().Name;
        private protected bool _is3dView => SketchableView.View is View3D;
        private protected bool _is2dView => !_is3dView;
        private protected Autodesk.Revit.DB.Plane _viewPlane => SketchableView.Plane;
        private protected XYZ _viewDirection_Up => SketchableView.View.UpDirection;
        private protected XYZ _viewDirection_Right => SketchableView.View.RightDirection;
        private protected XYZ _viewDirection => SketchableView.View.ViewDirection;
        private protected int _scale => SketchableView.View.Scale;
        /// <summary>
        /// Given in feet, Revit's internal unit: half an inch in 3D views and a quarter inch
        /// otherwise. It is multiplied by the view scale later.
        /// </summary>
        internal double _textToElementOffset => _is3dView ? 0.5 / 12.0 : 0.25 / 12.0;
        public virtual ReadOnlyCollection<DimensionDefinition_4_4_2_2> DimensionDefinitions => _dimensionDefinitions.AsReadOnly();
        public ReadOnlyCollection<DimensionableReference_4_4_2_2> References => _references.AsReadOnly();
        protected virtual List<DimensionDefinition_4_4_2_2> _dimensionDefinitions { get; set; } = new List<DimensionDefinition_4_4_2_2>();
        private protected List<DimensionableReference_4_4_2_2> _references { get; set; } = new List<DimensionableReference_4_4_2_2>();
        protected List<BIMProElement_Revit> _elementsToDimension;
        public Dimensions.IDimensionRule_4_4_2_2 Rule { get; }
        public SketchableView_4_4_2_2 SketchableView { get; private protected set; }
        internal BIMProElementPool ElementPool { get; private set; }
        #endregion

        public IDimensionBuilder_4_4_2_2(IEnumerable<BIMProElement_Revit> elementsToDimension, Dimensions.IDimensionRule_4_4_2_2 rule, SketchableView_4_4_2_2 sketchableView, Document doc, BIMProElementPool elementPool)
        {
            // Copied into a new list; a null input stays null.
            _elementsToDimension = elementsToDimension != null ? elementsToDimension.ToList() : null;
            SketchableView = sketchableView;
            ElementPool = elementPool;
            _doc = doc;
            Rule = rule;
        }

        #region methods
        public virtual void BuildDefinition(SketchableView_4_4_2_2 view)
        {
            // The view passed here replaces the one given to the constructor, and every
            // view-derived property reads it from then on.
            SketchableView = view;
            _dimensionDefinitions = buildEmptyDimensionDefinitions();

            //Build the definitions
            foreach (DimensionDefinition_4_4_2_2 definition in _dimensionDefinitions.Where(x => x != null))
            {
                if (string.IsNullOrEmpty(definition.DimensionBuilder)) definition.DimensionBuilder = BuilderName;
                definition.Builder = this;
                DefineDimensionableReferences(definition);

                // A dimension needs at least two non-null references. With fewer, the definition
                // stays in the list but gets no plane or lines.
                isValidInView = definition.LeftToRightReferences.Where(x => x != null).Count() > 1;
                if (isValidInView)
                {
                    // The steps run in this order because later ones read what earlier ones set:
                    // the text line is built from the element line and the plane, and the
                    // below-text step reads the references.
                    DefinePlane(definition);
                    isValidInView = (definition.Plane != null);
                    if (!isValidInView) continue;
                    DefineElementLine(definition);
                    isValidInView = !(definition.ElementLine == null);
                    if (!isValidInView) continue;
                    DefineTextLineToElementDirection(definition);

                    // In a 3D view the plane passes unless it is seen edge-on, meaning its normal
                    // is orthogonal to the view direction. In any view, a normal within one degree
                    // of the view direction also passes, so in 2D views only that case passes.
                    isValidInView = (_is3dView && !definition.Plane.Normal.IsOrthogonalTo(SketchableView.View.ViewDirection, 0.0026041666666666665)) || definition.Plane.Normal.IsParallelTo(SketchableView.View.ViewDirection, BradeLia.Maths.Constants.OneDegree_Radians);
                    if (!isValidInView) continue;
                    DefineTextLine(definition);
                    isValidInView = !(definition.TextLine == null);
                    if (!isValidInView) continue;
                    setBelowTextDirection(definition);
                }
            }
        }
        #endregion

        protected abstract List<DimensionDefinition_4_4_2_2> buildEmptyDimensionDefinitions();

        protected abstract void DefineDimensionableReferences(DimensionDefinition_4_4_2_2 definition);
        protected abstract void DefinePlane(DimensionDefinition_4_4_2_2 definition);
        protected abstract void DefineElementLine(DimensionDefinition_4_4_2_2 definition);
        protected abstract void DefineTextLineToElementDirection(DimensionDefinition_4_4_2_2 definition);

        /// <summary>
        /// Sets IsReversed from the left-to-right direction. A dimension parallel to the default up
        /// direction is reversed when it points down; any other dimension is reversed when its
        /// in-view direction is nearest to view left. For example, with view right (1,0,0),
        /// references going from x=5 to x=2 give (-1,0,0), so IsReversed is true.
        /// </summary>
        private void setBelowTextDirection(DimensionDefinition_4_4_2_2 definition)
        {
            //default below text to view up in circumstance where dimensions text directioned along mem
            XYZ defaultDirection = _is3dView ? XYZ.BasisZ : _viewDirection_Up;
            XYZ viewDirection = definition.LeftReference.Coord.DirectionTo(definition.RightReference.Coord, _viewPlane);
            XYZ dimDirection = _is3dView ? definition.LeftReference.Coord.DirectionTo(definition.RightReference.Coord) : viewDirection;

            bool isLeader = dimDirection.IsParallelTo(defaultDirection, BradeLia.Maths.Constants.OneDegree_Radians);
            definition.IsReversed = isLeader ? dimDirection.GetNearestParallelDirection((defaultDirection)).IsAlmostEqualTo(defaultDirection.Negate(), 0.001) //<--negated
                : viewDirection.GetNearestParallelDirection(_viewDirection_Right).IsAlmostEqualTo(_viewDirection_Right.Negate(), 0.001);
        }

        /// <summary>
        /// A zero offset direction puts the text on the element line itself. Otherwise the text
        /// line is the element line shifted by the computed distance along the offset direction,
        /// which falls back to the plane's Y vector, or its X vector when Y is parallel to the text
        /// line. A null distance counts as zero.
        /// </summary>
        private void DefineTextLine(DimensionDefinition_4_4_2_2 _definition)
        {
            if (_definition.TextLineOffsetDirection.IsAlmostEqualTo(XYZ.Zero))
            {
                _definition.TextLine = _definition.ElementLine;
                return;
            }
            double textToElementRevitDist = this.GetTextToElementDistance(_definition, _textToElementOffset, _scale, _definition.GetDimensionType(_doc)).GetValueOrDefault();
            XYZ offsetDir = _definition.TextLineOffsetDirection ?? (_definition.Plane.YVec.IsParallelTo(_definition.TextLine.Direction, BradeLia.Maths.Constants.OneDegree_Radians) ? _definition.Plane.XVec : _definition.Plane.YVec);
            XYZ offset = textToElementRevitDist * offsetDir;

            XYZ origin = _definition.ElementLine.Origin;
            XYZ dir = _definition.ElementLine.Direction;

            _definition.TextLine = Line.CreateUnbound(origin + offset, dir);
        }

        /// <summary>
        /// Half the largest cross-section of the two references is added to the scaled text offset,
        /// text size and text gap, then a 25% margin is applied. The cross-section uses diameters
        /// when the left reference is round and widths and heights otherwise, and only the left
        /// reference's shape decides this. For example, diameters 0.5 and 0.25, a 2D offset of
        /// 0.25/12, scale 48, text size 0.01 and text offset 0.005 give (0.25 + 1.0 + 0.48 + 0.24)
        /// × 1.25 = 2.4625.
        /// </summary>
        private double? GetTextToElementDistance(DimensionDefinition_4_4_2_2 definition, double textToElementDistance, int scale, IMSUITE_DimensionType dimensionType)
        {
            //Get the cover-to-cover dimension and add text spacing calculations
            var dimSpan = definition.LeftReference.Shape == ConnectorProfileType.Round 
                ? Math.Max(definition.LeftReference.Diameter, definition.RightReference.Diameter)
                : Math.Max(Math.Max(definition.LeftReference.Width, definition.LeftReference.Height), Math.Max(definition.RightReference.Width, definition.RightReference.Height));
            return (0.5*dimSpan + textToElementDistance*scale + (dimensionType.TextSize*scale) + (dimensionType.TextOffset*scale))*1.25;
        }
    }
}
