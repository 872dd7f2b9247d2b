using Creation;
using Dimensions.Utilities;
using Elements;
using BradeLia.Common.Interfaces;
using BradeLia.Data;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Vectors;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Numerics;
using ViewFrames;


namespace Dimensions.Engine.DimensionBuilders
{
    //Not all DimensionableElements we are going to come across will be a member so that they can be extended and defined into a proper dimension, because there may be unexpected dimesion definition required that we cannot have for, due to not having time to consider.
    //We want to first dimension the classified/identifiable elemnets withn a range using their knowledge
    //Classification should be done ahead of time, this area is for prescribing unknown positions that are not in important locations and going to the best location in relation to the other elements it belongs with
    internal abstract class IDimensionBuilder
    {
        /// <summary>
        /// Set again for each definition in BuildDefinition, so after the loop it holds the result
        /// of the last definition only.
        /// </summary>
        internal bool isValidInView;

        private protected List<DimensionableReference> _references = new();

        public string BuilderName => GetType().Name;

        private protected bool _is3dView => SketchableView.Is3DView;
        private protected bool _is2dView => !_is3dView;

        internal Plane _viewPlane => SketchableView.Plane;
        private protected Vector3 _viewDirection_Up => SketchableView.UpDirection;
        private protected Vector3 _viewDirection_Right => SketchableView.RightDirection;
        private protected Vector3 _viewDirection => SketchableView.ViewDirection;
        private protected int _scale => SketchableView.ViewScale;

        protected internal List<BIMProElement> _elementsToDimension { get; set; }
        internal ObjectPool<ITraversable> ElementPool { get; set; }
        internal IDimensionRule Rule { get; }
        internal SketchableView SketchableView { get; set; }

        protected virtual List<DimensionDefinition> _dimensionDefinitions { get; set; } = new();


        /// <summary>
        /// A null element list is kept as null, not made empty; subclasses must check for null
        /// before using it.
        /// </summary>
        public IDimensionBuilder(IEnumerable<BIMProElement> elementsToDimension, IDimensionRule rule, SketchableView sketchableView, ObjectPool<ITraversable> elementPool)
        {
            _elementsToDimension = elementsToDimension != null ? elementsToDimension.ToList() : null;


            SketchableView = sketchableView;

            ElementPool = elementPool;

            Rule = rule;
        }


        /// <summary>
        /// Creates the empty dimension definitions that the builder fills in.
        /// </summary>
        /// <returns></returns>
        protected abstract List<DimensionDefinition> buildEmptyDimensionDefinitions();
        protected abstract void DefineDimensionableReferences(DimensionDefinition definition);
        protected abstract void DefinePlane(DimensionDefinition definition);

        protected abstract void DefineTextLine(DimensionDefinition definition);
        protected abstract void DefineTextLineToElementDirection(DimensionDefinition definition);


        public virtual ReadOnlyCollection<DimensionDefinition> DimensionDefinitions => _dimensionDefinitions.AsReadOnly();
        public ReadOnlyCollection<DimensionableReference> References
        {
            get { return _references.AsReadOnly(); }
        }

        /// <summary>
        /// The view passed here replaces the one given to the constructor, so every view property
        /// read during the build follows it.
        /// </summary>
        public virtual void BuildDefinition(SketchableView view)
        {
            SketchableView = view;

            // Rebuilding from scratch means a second call drops every definition made by the
            // first.
            _dimensionDefinitions = buildEmptyDimensionDefinitions();

            // Null entries in the built list are skipped, so a builder may return nulls without
            // breaking the loop.
            foreach (DimensionDefinition definition in _dimensionDefinitions.Where(x => x != null))
            {
                //if DimensionBuilder is not filled in, set it to the name of the builder it came from
                if (string.IsNullOrEmpty(definition.DimensionBuilder))
                {
                    definition.DimensionBuilder = BuilderName;
                }

                // A name already set by the builder that made the definition is kept; only an
                // empty one gets the class name.
                definition.Builder = this;

                DefineDimensionableReferences(definition);


                #region Validity Check

                // A dimension needs at least two non-null references to measure between; with zero
                // or one, every later step is skipped.
                isValidInView = definition.LeftToRightReferences.Where(x => x!=null)?.Count() > 1;

                #endregion
                #region Plane

                if (isValidInView)
                {
                    DefinePlane(definition);

                    isValidInView = true;
                }

                #endregion
                #region TextLine

                if (isValidInView)
                {
                    DefineTextLine(definition);

                    // The text line step can fail by leaving TextLine null, which stops the
                    // definition here.
                    isValidInView = definition.TextLine != null;
                }
                #endregion

                #region TextLineToElementDirection

                if (isValidInView)
                {
                    DefineTextLineToElementDirection(definition);

                    // In a 3D view any plane not lying edge-on to the view direction passes; in
                    // any view a plane facing the viewer passes.
                    isValidInView = (_is3dView && !definition.Plane.Normal.IsOrthogonalTo(SketchableView.ViewDirection)) || definition.Plane.Normal.IsParallelTo(SketchableView.ViewDirection);
                }
                #endregion
                #region IsReversed



                // IsReversed is set only on definitions that passed every step; the others keep
                // their default.
                if (isValidInView)
                {
                    setBelowTextDirection(definition);

                }
                #endregion
            }
        }



        /// <summary>
        /// Text reads reversed when the dimension runs against the view's up direction (for mostly
        /// vertical dimensions) or against its right direction otherwise.
        /// </summary>
        private void setBelowTextDirection(DimensionDefinition definition)
        {
            // In a 3D view, up means world Z rather than the view's up vector.
            Vector3 viewUpDir = _is3dView ? Vector3.UnitZ : _viewDirection_Up;

            Vector3 dimensionDir = VectorFunctions.DirectionTo(definition.LeftReference.Coord, definition.RightReference.Coord, _viewPlane);


            // In 2D the direction is measured within the view plane; in 3D the raw direction
            // between the two reference points is used.
            Vector3 dimDirection = !_is3dView ? dimensionDir :  VectorFunctions.DirectionTo(definition.LeftReference.Coord, definition.RightReference.Coord);

            bool preferViewUp = dimDirection.IsParallelTo(viewUpDir);

            definition.IsReversed = preferViewUp ? VectorFunctions.GetNearestParallelDirection(dimDirection, viewUpDir).IsAlmostEqualTo_Direction(-viewUpDir) : VectorFunctions.GetNearestParallelDirection(dimensionDir, _viewDirection_Right).IsAlmostEqualTo_Direction(-_viewDirection_Right);
        }


        /// <summary>
        /// Never returns null: a null element or reference list gives an empty list.
        /// </summary>
        private protected List<IDimensionableReference> GetDimensionableReferences(BIMProElement element)
            => element?.DimensionableReferences?.OfType<IDimensionableReference>().ToList() ?? new();
    }
}
