/*
 * Turns Revit elements into dimensionable wrappers whose dimension references are built and then
 * stored back on the wrapped elements. Each element is first wrapped through
 * BIMProElement_Revit.Create against the shared ElementPool, then run through an ordered list of
 * criteria, each pairing a selection filter with a factory for one wrapper class. Each wrapper
 * builds its references and hands them to its element; a failure is logged and only that element
 * is skipped. If point placement was requested, the document is then regenerated, and references
 * on MEPCurve and FamilyInstance wrappers that have a reference point are updated. Construct with
 * the flags and pool, call BuildDimensionableBIMProElements, then read DimensionalBIMProElements.
 */
using Autodesk.Revit.DB;
using Dimensions_Revit.Engine.DimensionableBIMProElements;
using BradeLia.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

using FabPart = Autodesk.Revit.DB.FabricationPart;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using FamilyUtils = ObroLix.HELPERS.Families.FamilyUtils;
using FormType = BradeLia.Common.Enumerations.FormType;
using MEPCurve = Autodesk.Revit.DB.MEPCurve;



namespace Dimensions_Revit.Engine {

    internal class DimensionableReference_Director_4_4_2_2 {

        /// <summary>
        /// Taken from the first element's document on each non-empty build, so it stays null until
        /// the first build with at least one element.
        /// </summary>
        private Document Doc { get; set; }

        /// <summary>
        /// Each criterion filters the whole input on its own, so an element that satisfies more
        /// than one criterion is wrapped once per matching criterion.
        /// </summary>
        private List<DimensionableReferenceCriteria> ReferenceBuilderMap { get; set; }

        /// <summary>
        /// Passed to the FamilyInstance and MEPCurve wrappers, and decides whether the document is
        /// regenerated after building.
        /// </summary>
        internal bool PlacePoints { get; }

        /// <summary>
        /// When false, the build uses an empty reference point dictionary instead of reading the
        /// document.
        /// </summary>
        internal bool UseExistingReferencePointFamilies { get; }

        /// <summary>
        /// Handed to the Flange wrappers and used when wrapping raw Revit elements.
        /// </summary>
        internal BIMProElementPool ElementPool { get; private set; }

        /// <summary>
        /// Replaced as a whole by each non-empty build, not appended to.
        /// </summary>
        internal List<IDimensionableBIMProElement_4_4_2_2> DimensionalBIMProElements { get; set; } = new List<IDimensionableBIMProElement_4_4_2_2>();

        /// <summary>
        /// The factory lambdas read this property when they run, not when the map is created, so
        /// they see the dictionary assigned during the current build.
        /// </summary>
        private Dictionary<string, FamilyInstance> ExistingReferencePoints { get; set; } = new Dictionary<string, FamilyInstance>();



        internal DimensionableReference_Director_4_4_2_2(bool placeReferencePointFamily, bool useExistingReferencePointFamilies, BIMProElementPool elementPool) {

            this.PlacePoints = placeReferencePointFamily;
            this.UseExistingReferencePointFamilies = useExistingReferencePointFamilies;
            // The map is built before ElementPool is set below; this order is harmless because the
            // lambdas read ElementPool only when invoked.
            this.ReferenceBuilderMap = initialize_ReferenceBuilderMap();
            ElementPool = elementPool;

        }



        internal void BuildDimensionableBIMProElements(IEnumerable<Element> elements) {

            // OfType drops null results and anything that is not a BIMProElement_Revit. The
            // sequence is deferred, so every enumeration in the overload below runs Create again.
            BuildDimensionableBIMProElements(elements.Select(x => BIMProElement_Revit.Create(x, ElementPool)).OfType<BIMProElement_Revit>());

        }



        internal void BuildDimensionableBIMProElements(IEnumerable<BIMProElement_Revit> elements) {

            // Empty input returns here and leaves Doc, ExistingReferencePoints and
            // DimensionalBIMProElements as they were. The input is enumerated here, in First, and
            // once per criterion.
            if (elements.Count() < 1)
                return;


            // Every element is treated as belonging to this one document.
            this.Doc = elements.First().Element.Document;


            // Must run before the wrappers are built, because the family and MEPCurve factories
            // read ExistingReferencePoints.
            this.ExistingReferencePoints = UseExistingReferencePointFamilies ? FamilyUtils.GetReferencePoints(Doc) : new Dictionary<string, FamilyInstance>();


            this.DimensionalBIMProElements = getDimensionalBIMProElements(elements);


            // The document is regenerated only when placement was requested, and before any
            // reference below is updated.
            if (PlacePoints)
                Doc.Regenerate();


            // FabricationPart wrappers are left out here, as are references without a
            // ReferencePoint.
            foreach (var dimRef in DimensionalBIMProElements
                                    .Where(x => x.BIMProElement.Element is MEPCurve ||
                                                x.BIMProElement.Element is FamilyInstance)
                                    .SelectMany(x => x.DimensionReferences)
                                    .Where(x => x.ReferencePoint != null))
                dimRef.UpdateGenericReference();

        }



        /// <summary>
        /// Returns the successful wrappers grouped by criterion, in the order of
        /// ReferenceBuilderMap.
        /// </summary>
        private List<IDimensionableBIMProElement_4_4_2_2> getDimensionalBIMProElements(IEnumerable<BIMProElement_Revit> selectedBPElements) {

            var dimensionBPElements = new List<IDimensionableBIMProElement_4_4_2_2>();

            if (selectedBPElements.Count() < 1)
                return dimensionBPElements;


            // Example: with a FabPart cap and a FamilyInstance fitting selected, the FabPart_Cap
            // criterion yields the first wrapper and FamilyInstance_Fitting the second.
            foreach (var dimRefBuilder in this.ReferenceBuilderMap)

                foreach (var elem in dimRefBuilder.GetSelection(selectedBPElements)) {

                    // The try covers one element, so an exception stops neither the other elements
                    // nor the later criteria.
                    try {


                        // The wrapper comes from the factory of the criterion whose filter
                        // selected the element.
                        var dimBPElem = dimRefBuilder.GetIDimensionableBIMProElement(elem);


                        // References must be built before they are copied onto the element below,
                        // since DimensionReferences holds the result.
                        dimBPElem.BuildDimensionableReferences();


                        // add DimensionReferences to BPElement
                        dimBPElem.BIMProElement
                            .SetDimensionableReferences(dimBPElem.DimensionReferences);


                        // add to list
                        dimensionBPElements.Add(dimBPElem);


                    } catch (Exception ex) {

                        // The criterion Name is the only identification logged, and the failed
                        // element is left out of the returned list.
                        Log.Instance.Error(ex, "IDimensionBuilder failed to build IDimensionableBIMProElement for type: " + dimRefBuilder.Name);

                    }

                }


            return dimensionBPElements;

        }



        /// <summary>
        /// Returns thirteen criteria: seven for FabricationPart, five for FamilyInstance and one
        /// for MEPCurve. Only FabricationPart has a Hanger and Offset criterion, and MEPCurve has
        /// only Straight. FabricationPart wrappers get only the element, except Flange, which also
        /// gets ElementPool. FamilyInstance and MEPCurve wrappers also get ExistingReferencePoints
        /// and PlacePoints, and the FamilyInstance Flange also gets ElementPool.
        /// </summary>
        private List<DimensionableReferenceCriteria> initialize_ReferenceBuilderMap() {

            return new List<DimensionableReferenceCriteria>() {

                new DimensionableReferenceCriteria() {

                    // The Straight criteria match a wide group: accessories, couplings, joints,
                    // concentric reducers, straights, and the PTrap, ReturnBend and
                    // ReducerEccentric form types.
                    Name = "FabPart_Cap",

                    GetSelection = bimProElems =>
                        bimProElems.Where(bimProElem =>
                            bimProElem.Element is FabPart &&
                            bimProElem.IsCap),

                    GetIDimensionableBIMProElement = bimProElem =>
                        new DimensionableBPE_FabPart_Cap_4_4_2_2(bimProElem)
                },

                new DimensionableReferenceCriteria() {

                    Name = "FabPart_Fitting",

                    GetSelection = bimProElems =>
                        bimProElems.Where(bimProElem =>
                            bimProElem.Element is FabPart &&
                            bimProElem.IsMultiDirection),

                    GetIDimensionableBIMProElement = bimProElem =>
                        new DimensionableBPE_FabPart_Fitting_4_4_2_2(bimProElem)

                },

                new DimensionableReferenceCriteria() {

                    Name = "FabPart_Flange",

                    GetSelection = bimProElems =>
                        bimProElems.Where(bimProElem =>
                            bimProElem.Element is FabPart &&
                            bimProElem.IsFlange),

                    GetIDimensionableBIMProElement = bimProElem =>
                        new DimensionableBPE_FabPart_Flange_4_4_2_2(bimProElem, ElementPool)

                },

                new DimensionableReferenceCriteria() {

                    Name = "FabPart_Hanger",

                    GetSelection = bimProElems =>
                        bimProElems.Where(bimProElem =>
                            bimProElem.Element is FabPart &&
                            bimProElem.IsHanger),

                    GetIDimensionableBIMProElement = bimProElem =>
                        new DimensionableBPE_FabPart_Hanger_4_4_2_2(bimProElem)

                },

                new DimensionableReferenceCriteria() {

                    Name = "FabPart_Offset",

                    GetSelection = bimProElems =>
                        bimProElems.Where(bimProElem =>
                            bimProElem.Element is FabPart &&
                            bimProElem.IsOffset),

                    GetIDimensionableBIMProElement = bimProElem =>
                        new DimensionableBPE_FabPart_Offset_4_4_2_2(bimProElem)

                },

                new DimensionableReferenceCriteria() {

                    Name = "FabPart_Straight",

                    GetSelection = bimProElems =>
                        bimProElems.Where(bimProElem =>
                            bimProElem.Element is FabPart &&
                            (bimProElem.IsAccessory ||
                             bimProElem.IsCoupling ||
                             bimProElem.IsJoint ||
                             bimProElem.IsReducerConcentric ||
                             bimProElem.IsStraight ||
                             bimProElem.FormType == FormType.PTrap ||
                             bimProElem.FormType == FormType.ReturnBend ||
                             bimProElem.FormType == FormType.ReducerEccentric)),

                    GetIDimensionableBIMProElement = bimProElem =>
                        new DimensionableBPE_FabPart_Straight_4_4_2_2(bimProElem)

                },

                new DimensionableReferenceCriteria() {

                    Name = "FabPart_Tap",

                    GetSelection = bimProElems =>
                        bimProElems.Where(bimProElem =>
                            bimProElem.Element is FabPart &&
                            bimProElem.IsOLetOrTap),

                    GetIDimensionableBIMProElement = bimProElem =>
                        new DimensionableBPE_FabPart_Tap_4_4_2_2(bimProElem)

                },

                new DimensionableReferenceCriteria() {

                    Name = "FamilyInstance_Cap",

                    GetSelection = bimProElems =>
                        bimProElems.Where(bimProElem =>
                            bimProElem.Element is FamilyInstance &&
                            bimProElem.IsCap),

                    GetIDimensionableBIMProElement = bimProElem =>
                        new DimensionableBPE_Family_Cap_4_4_2_2(bimProElem, ExistingReferencePoints, PlacePoints)

                },

                new DimensionableReferenceCriteria() {

                    Name = "FamilyInstance_Fitting",

                    GetSelection = bimProElems =>
                        bimProElems.Where(bimProElem =>
                            bimProElem.Element is FamilyInstance &&
                            bimProElem.IsMultiDirection),

                    GetIDimensionableBIMProElement = bimProElem =>
                        new DimensionableBPE_Family_Fitting_4_4_2_2(bimProElem, ExistingReferencePoints, PlacePoints)

                },

                new DimensionableReferenceCriteria() {

                    Name = "FamilyInstance_Flange",

                    GetSelection = bimProElems =>
                        bimProElems.Where(bimProElem =>
                            bimProElem.Element is FamilyInstance &&
                            bimProElem.IsFlange),

                    GetIDimensionableBIMProElement = bimProElem =>
                        new DimensionableBPE_Family_Flange_4_4_2_2(bimProElem, ExistingReferencePoints, PlacePoints, ElementPool)

                },

                new DimensionableReferenceCriteria() {

                    Name = "FamilyInstance_Straight",

                    GetSelection = bimProElems =>
                        bimProElems.Where(bimProElem =>
                            bimProElem.Element is FamilyInstance &&
                            (bimProElem.IsAccessory ||
                             bimProElem.IsCoupling ||
                             bimProElem.IsJoint ||
                             bimProElem.IsReducerConcentric ||
                             bimProElem.IsStraight ||
                             bimProElem.FormType == FormType.PTrap ||
                             bimProElem.FormType == FormType.ReturnBend ||
                             bimProElem.FormType == FormType.ReducerEccentric)),

                    GetIDimensionableBIMProElement = bimProElem =>
                        new DimensionableBPE_Family_Straight_4_4_2_2(bimProElem, ExistingReferencePoints, PlacePoints)

                },

                new DimensionableReferenceCriteria() {

                    Name = "FamilyInstance_Tap",

                    GetSelection = bimProElems =>
                        bimProElems.Where(bimProElem =>
                            bimProElem.Element is FamilyInstance &&
                            bimProElem.IsOLetOrTap),

                    GetIDimensionableBIMProElement = bimProElem =>
                        new DimensionableBPE_Family_Tap_4_4_2_2(bimProElem, ExistingReferencePoints, PlacePoints)

                },

                new DimensionableReferenceCriteria() {

                    Name = "MEPCurve_Straight",

                    GetSelection = bimProElems =>
                        bimProElems.Where(bimProElem =>
                            bimProElem.Element is MEPCurve &&
                            (bimProElem.IsAccessory ||
                             bimProElem.IsCoupling ||
                             bimProElem.IsJoint ||
                             bimProElem.IsReducerConcentric ||
                             bimProElem.IsStraight ||
                             bimProElem.FormType == FormType.PTrap ||
                             bimProElem.FormType == FormType.ReturnBend ||
                             bimProElem.FormType == FormType.ReducerEccentric)),

                    GetIDimensionableBIMProElement = bimProElem =>
                        new DimensionableBPE_MEPCurve_Straight_4_4_2_2(bimProElem, ExistingReferencePoints, PlacePoints)

                }

            };

        }


        /// <summary>
        /// Pairs a selection filter with the factory that builds the wrapper for each element that
        /// filter selects.
        /// </summary>
        private class DimensionableReferenceCriteria {

            /// <summary>
            /// Takes the full input and returns the elements this criterion handles; the result is
            /// enumerated once per build.
            /// </summary>
            internal Func<IEnumerable<BIMProElement_Revit>, IEnumerable<BIMProElement_Revit>> GetSelection { get; set; }

            /// <summary>
            /// Exceptions thrown here are caught and logged by getDimensionalBIMProElements.
            /// </summary>
            internal Func<BIMProElement_Revit, IDimensionableBIMProElement_4_4_2_2> GetIDimensionableBIMProElement { get; set; }

            /// <summary>
            /// Used only in the error log message.
            /// </summary>
            internal string Name { get; set; }

        }

    }

}
