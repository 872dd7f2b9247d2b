/*
 * Turns a selection of Revit model elements into dimensionable wrappers and gives each element the
 * dimension references its wrapper produces. BuildDimensionableBIMProElements is the entry point:
 * it takes the document from the input, optionally loads existing reference point families, and
 * then matches each element against the criteria in ReferenceBuilderMap. Each matching criteria
 * constructs the wrapper for its element kind. Construction reads ExistingReferencePoints and
 * PlaceReferencePointFamily at that moment, so the dictionary has to be loaded before
 * getDimensionalBIMProElements runs. After that the references are collected, handed to their
 * elements, and the ones tied to a reference point are refreshed.
 */
using Autodesk.Revit.DB;

using Dimensions.Engine;
using Dimensions_Revit.Engine.DimensionableBIMProElements;

using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Families;

using BradeLia.Logging;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Dimensions_Revit.Engine
{
    internal class DimensionableReference_Director_Revit :
        DimensionableReference_Director
    {
        /// <summary>
        /// Set only by BuildDimensionableBIMProElements, from the first input element, so it stays
        /// null until that method has run with a non-empty selection.
        /// </summary>
        protected Document Doc { get; set; }
        /// <summary>
        /// Hides the base property and casts it with as, so this returns null whenever the base
        /// pool is not a BIMProElementPool.
        /// </summary>
        internal new BIMProElementPool ElementPool
        {
            get => base.ElementPool as BIMProElementPool;
            private set => base.ElementPool = value;
        }
        /// <summary>
        /// Holds the result of the last build, in criteria order; each call to
        /// BuildDimensionableBIMProElements replaces it.
        /// </summary>
        internal List<IDimensionableBIMProElement_Revit> DimensionalBIMProElements { get; set; } =
            new List<IDimensionableBIMProElement_Revit>();
        /// <summary>
        /// Shared by every family-based and MEPCurve wrapper built in one pass, keyed by string. It
        /// is reloaded from the document or reset to empty at the start of each build.
        /// </summary>
        protected Dictionary<string, FamilyInstance> ExistingReferencePoints { get; set; } =
            new Dictionary<string, FamilyInstance>();
        /// <summary>
        /// Passed to the family and MEPCurve wrappers; when true, the document is regenerated after
        /// the wrappers are built.
        /// </summary>
        internal bool PlaceReferencePointFamily { get; }
        /// <summary>
        /// Chooses whether the build loads reference point families already in the document or
        /// starts from an empty dictionary.
        /// </summary>
        internal bool UseExistingReferencePointFamilies { get; }
        #region Constructor
        /// <summary>
        /// The pool goes to the base constructor; both flags are fixed for the life of the
        /// director.
        /// </summary>
        internal DimensionableReference_Director_Revit(
            bool placeReferencePointFamily,
            bool useExistingReferencePointFamilies,
            BIMProElementPool elementPool)
            : base(elementPool)
        {
            PlaceReferencePointFamily = placeReferencePointFamily;
            UseExistingReferencePointFamilies = useExistingReferencePointFamilies;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Runs every criteria over the whole selection, so an element that matches more than one
        /// criteria is wrapped once per match. The output order follows ReferenceBuilderMap, not
        /// the input. For example, a selection of a pipe, a fabrication cap and a family flange
        /// becomes the list FabPart_Cap, FamilyInstance_Flange, MEPCurve_Straight.
        /// </summary>
        private List<IDimensionableBIMProElement_Revit> getDimensionalBIMProElements(
            IEnumerable<BIMProElement_Revit> selectedBPElements)
        {
            var bimProElems = new List<IDimensionableBIMProElement_Revit>();
            // An empty selection returns an empty list without touching the criteria.
            if (selectedBPElements.Count() < 1)
                return bimProElems;

            foreach (var referenceCriteria in ReferenceBuilderMap)
            {
                foreach (BIMProElement_Revit bimProElem in
                    referenceCriteria
                        .GetSelection(selectedBPElements))
                {
                    try
                    {
                        // A constructor that throws is logged under the criteria's name and only
                        // that element is skipped, so one bad element does not stop the rest.
                        var impl = referenceCriteria.GetIDimensionableBIMProElement(bimProElem);
                        // The as cast adds null for a result that does not implement the Revit
                        // interface.
                        bimProElems.Add(impl as IDimensionableBIMProElement_Revit);
                    }
                    catch (Exception ex)
                    {
                        Log.Instance.Error(ex,
                            "IDimensionBuilder failed to build " +
                            $"IDimensionableBIMProElement for type: {referenceCriteria.Name}");
                    }
                }
            }

            return bimProElems;
        }

        /// <summary>
        /// Each entry pairs a filter on element class and part flags with a wrapper constructor.
        /// The lambdas read ExistingReferencePoints, PlaceReferencePointFamily and ElementPool when
        /// they are invoked, not when this list is built.
        /// </summary>
        protected override List<DimensionableReferenceCriteria> initialize_ReferenceBuilderMap()
        {
            return new List<DimensionableReferenceCriteria>
            {
                new DimensionableReferenceCriteria
                {
                    // FabricationPart wrappers get only the element, except the flange, which also
                    // gets the pool. FamilyInstance and MEPCurve wrappers also receive the shared
                    // reference point dictionary and the placement flag. The three Straight
                    // filters accept the same flag set and differ only in element class. The Revit
                    // element class picks between fabrication, family and curve wrappers, and the
                    // part flags pick the shape.
                    Name = "FabPart_Cap",
                    GetSelection = (bimProElems => bimProElems.OfType<BIMProElement_Revit>()
                        .Where(y => y.Element is FabricationPart && y.IsCap )),
                    GetIDimensionableBIMProElement = (bimProElem =>
                        new DimensionableBPE_Cap_FabPart_Revit(bimProElem as BIMProElement_Revit))
                },
                new DimensionableReferenceCriteria
                {
                    Name = "FabPart_Fitting",
                    GetSelection = (bimProElems => bimProElems.OfType<BIMProElement_Revit>()
                        .Where(y => y.Element is FabricationPart && y.IsMultiDirection)),
                    GetIDimensionableBIMProElement = (bimProElem =>
                        new DimensionableBPE_Fitting_FabPart_Revit(bimProElem as BIMProElement_Revit))
                },

                new DimensionableReferenceCriteria
                {
                    Name = "FabPart_Flange",
                    GetSelection = (bimProElems => bimProElems.OfType<BIMProElement_Revit>()
                        .Where(y => y.Element is FabricationPart && y.IsFlange)),
                    GetIDimensionableBIMProElement = (bimProElem =>
                        new DimensionableBPE_Flange_FabPart_Revit(
                            bimProElem as BIMProElement_Revit,
                            ElementPool))
                },

                new DimensionableReferenceCriteria
                {
                    Name = "FabPart_Hanger",
                    GetSelection = (bimProElems => bimProElems.OfType<BIMProElement_Revit>()
                        .Where(y => y.Element is FabricationPart && y.IsHanger)),
                    GetIDimensionableBIMProElement = (bimProElem =>
                        new DimensionableBPE_Hanger_FabPart_Revit(bimProElem as BIMProElement_Revit))
                },

                new DimensionableReferenceCriteria
                {
                    Name = "FabPart_Offset",
                    GetSelection = (bimProElems => bimProElems.OfType<BIMProElement_Revit>()
                        .Where(y => y.Element is FabricationPart && y.IsOffset)),
                    GetIDimensionableBIMProElement = (bimProElem =>
                        new DimensionableBPE_Offset_FabPart_Revit(bimProElem as BIMProElement_Revit))
                },

                new DimensionableReferenceCriteria
                {
                    Name = "FabPart_Straight",
                    GetSelection = (bimProElems => bimProElems.OfType<BIMProElement_Revit>()
                        .Where(y => y.Element is FabricationPart &&
                                    (y.IsAccessory || y.IsCoupling || y.IsJoint || y.IsReducerConcentric || y.IsStraight ||
                                    y.FormType == BradeLia.Common.Enumerations.FormType.PTrap ||
                                    y.FormType == BradeLia.Common.Enumerations.FormType.ReturnBend ||
                                    y.FormType == BradeLia.Common.Enumerations.FormType.ReducerEccentric))),
                    GetIDimensionableBIMProElement = (bimProElem =>
                        new DimensionableBPE_Straight_FabPart_Revit(bimProElem as BIMProElement_Revit))
                },

                new DimensionableReferenceCriteria
                {
                    Name = "FabPart_Tap",
                    GetSelection = (bimProElems => bimProElems.OfType<BIMProElement_Revit>()
                        .Where(y => y.Element is FabricationPart && y.IsOLetOrTap)),
                    GetIDimensionableBIMProElement = (bimProElem =>
                        new DimensionableBPE_Tap_FabPart_Revit(bimProElem as BIMProElement_Revit))
                },

                new DimensionableReferenceCriteria
                {
                    Name = "FamilyInstance_Cap",
                    GetSelection = (bimProElems => bimProElems.OfType<BIMProElement_Revit>()
                        .Where(y => y.Element is FamilyInstance && y.IsCap)),
                    GetIDimensionableBIMProElement = (bimProElem =>
                        new DimensionableBPE_Cap_Family_Revit(
                            bimProElem as BIMProElement_Revit,
                            ExistingReferencePoints,
                            PlaceReferencePointFamily))
                },

                new DimensionableReferenceCriteria
                {
                    Name = "FamilyInstance_Fitting",
                    GetSelection = (bimProElems => bimProElems.OfType<BIMProElement_Revit>()
                        .Where(y => y.Element is FamilyInstance && y.IsMultiDirection)),
                    GetIDimensionableBIMProElement = (bimProElem =>
                        new DimensionableBPE_Fitting_Family_Revit(
                            bimProElem as BIMProElement_Revit,
                            ExistingReferencePoints,
                            PlaceReferencePointFamily))
                },

                new DimensionableReferenceCriteria
                {
                    Name = "FamilyInstance_Flange",
                    GetSelection = (bimProElems => bimProElems.OfType<BIMProElement_Revit>()
                        .Where(y => y.Element is FamilyInstance && y.IsFlange)),
                    GetIDimensionableBIMProElement = (bimProElem =>
                        new DimensionableBPE_Flange_Family_Revit(
                            bimProElem as BIMProElement_Revit,
                            ExistingReferencePoints,
                            PlaceReferencePointFamily,
                            ElementPool))
                },

                new DimensionableReferenceCriteria
                {
                    Name = "FamilyInstance_Straight",
                    GetSelection = (bimProElems => bimProElems.OfType<BIMProElement_Revit>()
                        .Where(y => y.Element is FamilyInstance &&
                                    (y.IsAccessory || y.IsCoupling || y.IsJoint || y.IsReducerConcentric || y.IsStraight ||
                                    y.FormType == BradeLia.Common.Enumerations.FormType.PTrap ||
                                    y.FormType == BradeLia.Common.Enumerations.FormType.ReturnBend ||
                                    y.FormType == BradeLia.Common.Enumerations.FormType.ReducerEccentric))),
                    GetIDimensionableBIMProElement = (bimProElem =>
                        new DimensionableBPE_Straight_Family_Revit(
                            bimProElem as BIMProElement_Revit,
                            ExistingReferencePoints,
                            PlaceReferencePointFamily))
                },

                new DimensionableReferenceCriteria
                {
                    Name = "FamilyInstance_Tap",
                    GetSelection = (bimProElems => bimProElems.OfType<BIMProElement_Revit>()
                        .Where(y => y.Element is FamilyInstance && y.IsOLetOrTap)),
                    GetIDimensionableBIMProElement = (bimProElem =>
                        new DimensionableBPE_Tap_Family_Revit(
                            bimProElem as BIMProElement_Revit,
                            ExistingReferencePoints,
                            PlaceReferencePointFamily))
                },

                new DimensionableReferenceCriteria
                {
                    Name = "MEPCurve_Straight",
                    GetSelection = (bimProElems => bimProElems.OfType<BIMProElement_Revit>()
                        .Where(y => y.Element is MEPCurve &&
                                    (y.IsAccessory || y.IsCoupling || y.IsJoint || y.IsReducerConcentric || y.IsStraight ||
                                    y.FormType == BradeLia.Common.Enumerations.FormType.PTrap ||
                                    y.FormType == BradeLia.Common.Enumerations.FormType.ReturnBend ||
                                    y.FormType == BradeLia.Common.Enumerations.FormType.ReducerEccentric))),
                    GetIDimensionableBIMProElement = (bimProElem =>
                        new DimensionableBPE_Straight_MEPCurve_Revit(
                            bimProElem as BIMProElement_Revit,
                            ExistingReferencePoints,
                            PlaceReferencePointFamily))
                }
            };
        }

        /// <summary>
        /// An empty selection returns before anything is changed, so Doc, ExistingReferencePoints
        /// and DimensionalBIMProElements keep their previous values.
        /// </summary>
        internal void BuildDimensionableBIMProElements(IEnumerable<BIMProElement_Revit> elements)
        {
            if (elements.Count() < 1) return;

            // The document of the first element is used for the whole selection.
            Doc = elements.First().Element.Document;

            // Must run before the wrappers are built, because their constructors read this
            // property.
            ExistingReferencePoints = UseExistingReferencePointFamilies
                ? FamilyUtils.GetReferencePoints(Doc)
                : new Dictionary<string, FamilyInstance>();

            DimensionalBIMProElements = getDimensionalBIMProElements(elements);

            // Regenerate brings the document up to date, so any elements placed or changed while
            // the wrappers were built show their current state before references are read from
            // them.
            if (PlaceReferencePointFamily) Doc.Regenerate();

            foreach (var dBPE in DimensionalBIMProElements)
            {
                // Wrappers whose element is not a BIMProElement_Revit are skipped and get no
                // references assigned.
                if (dBPE.BIMProElement is BIMProElement_Revit bimProElem)
                {
                    // Only references of the Revit reference type are kept and stored on the
                    // element; other kinds returned by the wrapper are dropped.
                    var dimRefs = dBPE.GetDimensionReferences()
                        .OfType<DimensionableReference_Revit>()
                        .ToList();
                    bimProElem.SetDimensionableReferences(dimRefs);
                }
            }

            // Reads each wrapper's DimensionReferences after the loop above, keeping only
            // references that carry a reference point.
            var refs = DimensionalBIMProElements
                .SelectMany(x => x.DimensionReferences.OfType<DimensionableReference_Revit>())
                .OfType<DimensionableReference_Revit>()
                .Where(x => x.ReferencePoint != null)
                .ToList();

            // Runs last, after the regenerate and after every element has its references, so each
            // reference-point reference updates its generic reference from the final state.
            foreach (var dimRef in refs) dimRef.UpdateGenericReference();
        }
        #endregion
    }
}
