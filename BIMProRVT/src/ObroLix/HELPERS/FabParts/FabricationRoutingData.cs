/*
 * Finds the fabrication service buttons that hold the straight, joint and coupling part types
 * belonging to a given straight part's service. It also measures joint and coupling thickness as
 * the distance between their end connectors. ReadByOptimizeLengths gets its joint and coupling
 * samples by copying the straight, letting Revit split the copy with OptimizeLengths, reading the
 * pieces and then deleting them. ReadByTraverseExisting instead walks an existing connected run
 * outward from the straight's two ends. Both methods fill the same button and thickness
 * properties, and each button is assigned only while it is still null. SetCutThickness then
 * combines whatever thicknesses were found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Creation;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Geometry;
using BradeLia.Logging;
using BradeLia.Revit;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;
using BradeLia.Traversal;

namespace ObroLix.HELPERS.FabParts
{
    class FabricationRoutingData : ElementRoutingData
    {
        #region properties

        public FabricationServiceButton JointButton { get; set; }
        public FabricationServiceButton CouplingButton { get; set; }
        public FabricationServiceButton StraightButton { get; set; }

        #endregion

        /// <summary>
        /// Copies and deletes elements, so it needs an open Revit transaction. Only the copy is
        /// optimized; the original straight is never changed.
        /// </summary>
        public void ReadByOptimizeLengths(bool readCouplings, FabricationPart fabPartStraight, BIMProElementPool elementPool)
        {
            FabricationConfiguration config = FabricationConfiguration.GetFabricationConfiguration(
                fabPartStraight.Document);
            Document doc = fabPartStraight.Document;

            List<Connector> sortedConnectors = fabPartStraight
                .GetConnectorsSortedById(true);

            // Moving the copy by the negated first-connector origin puts that connector at the
            // model origin. For example, a connector at (10,5,0) gives a translation of
            // (-10,-5,0), which lands it at (0,0,0).
            XYZ inverseTranslation = sortedConnectors.First().Origin.Negate();
            ElementId duplicateFabPartId = ElementTransformUtils.CopyElement(doc, fabPartStraight.Id, inverseTranslation).First();
            FabricationPart duplicateFabPart = doc.GetElement(duplicateFabPartId) as FabricationPart;

            // very small lengths can cause fittings to not successfully optimize so we add extra length
            double lengthBetweenSortedConnectors = 0;
            // The distance is only measured when the part has exactly two connectors. With any
            // other count it stays 0, so the copy is always lengthened.
            if (sortedConnectors.Count == 2)
            {
                lengthBetweenSortedConnectors = sortedConnectors.First().Origin.DistanceTo(sortedConnectors.Last().Origin);
            }

            if (lengthBetweenSortedConnectors < 40)
            {
                // The null-conditional call skips parts that have no parameter named "Length"; the
                // copy is then optimized at its current length.
                duplicateFabPart.LookupParameter("Length")?.Set(40);
            }

            // Despite its name, the set holds only the copy's id, so OptimizeLengths splits only
            // the copy.
            ISet<ElementId> originalAndCopyIds = new HashSet<ElementId>()
            {
                duplicateFabPartId,
            };

            ISet<ElementId> optimizedPartIds = null;
            // If optimization throws, the error is logged and the method returns with no buttons
            // or thicknesses read.
            try
            {
                optimizedPartIds = FabricationPart.OptimizeLengths(doc, originalAndCopyIds);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                return;
            }
            

            Tuple<FabricationPartType, BIMProElement_Revit> jointDef = null;
            Tuple<FabricationPartType, BIMProElement_Revit> couplingDef = null;

            // A later joint or coupling replaces an earlier one until the break. The loop stops
            // once a joint exists and either couplings are not wanted or a coupling has also been
            // seen.
            foreach (ElementId id in optimizedPartIds)
            {
                FabricationPart part = doc.GetElement(id) as FabricationPart;

                FabricationPartType partType = doc.GetElement(part.GetTypeId()) as FabricationPartType;

                // Parts for which Create returns null are skipped entirely.
                BIMProElement_Revit element = BIMProElement_Revit.Create(part, elementPool);
                if (element != null)
                {
                    if (element.IsJoint)
                    {
                        jointDef = new Tuple<FabricationPartType, BIMProElement_Revit>(partType, element);
                    }

                    if (readCouplings)
                    {
                        if (element.IsCoupling)
                        {
                            couplingDef = new Tuple<FabricationPartType, BIMProElement_Revit>(partType, element);
                        }
                    }

                    if (jointDef != null)
                    {
                        if (!readCouplings)
                        {
                            break;
                        }

                        if (readCouplings && couplingDef != null)
                        {
                            break;
                        }
                    }
                }
            }

            // The straight's type is looked up from the original part, not from the optimized
            // pieces.
            FabricationPartType straightDef = doc.GetElement(fabPartStraight.GetTypeId()) as FabricationPartType;
            IList<FabricationServiceButton> serviceButtons = config
                .GetService(fabPartStraight.ServiceId)
                .GetServiceButtons();

            // Buttons are checked in service order, and each `continue` lets one button fill at
            // most one role. A button holding both the straight and the joint type therefore
            // becomes only the straight button.
            foreach (FabricationServiceButton button in serviceButtons)
            {
                if (straightDef != null && this.StraightButton == null && button.ContainsFabricationPartType(straightDef))
                {
                    this.StraightButton = button;
                    continue;
                }

                if (jointDef != null && jointDef.Item1 != null && this.JointButton == null && button.ContainsFabricationPartType(jointDef.Item1))
                {
                    var jointBottomTop = jointDef.Item2.ConnectorDatas.OfType<ConnectorData_Revit>()
                        .Select(p => p.Connector).ToList();

                    // Thickness is the distance from the joint's first to its last Revit
                    // connector. Connectors at (0,0,0) and (0,0,0.02) give 0.02.
                    double jointThickness = jointBottomTop.First().Origin.DistanceTo(jointBottomTop.Last().Origin);
                    this.JointButton = button;
                    this.JointThickness = jointThickness;
                    continue;
                }

                if (couplingDef != null && couplingDef.Item1 != null && readCouplings)
                {
                    if (this.CouplingButton == null && button.ContainsFabricationPartType(couplingDef.Item1))
                    {
                        var couplingBottomTop = couplingDef.Item2.ConnectorDatas.OfType<ConnectorData_Revit>()
                            .Select(p => p.Connector).ToList();

                        double couplingThickness = couplingBottomTop.First().Origin.DistanceTo(couplingBottomTop.Last().Origin);
                        this.CouplingButton = button;
                        this.CouplingThickness = couplingThickness;
                        continue;
                    }
                }

                // When couplings are not read and CouplingButton is still null, this exit is never
                // reached, so every button is scanned.
                if (this.JointButton != null && this.CouplingButton != null && this.StraightButton != null)
                {
                    break;
                }
            }

            // Removes all pieces produced from the copy, so the document keeps no trace of the
            // probe.
            doc.Delete(optimizedPartIds);
        }
        /// <summary>
        /// Works only on the existing model. The straight must already be in the element pool, and
        /// its neighbours must be connected for the traversal to reach any joint or coupling.
        /// </summary>
        public void ReadByTraverseExisting(bool readCouplings, FabricationPart fabPartStraight, BIMProElementPool elementPool)
        {
            Document doc = fabPartStraight.Document;
            FabricationConfiguration config = FabricationConfiguration.GetFabricationConfiguration(doc);

            BIMProElement_Revit bimProElement = elementPool[fabPartStraight] as BIMProElement_Revit;
            // Curve-type connectors are dropped, so the first and last remaining entries are taken
            // as the straight's two ends.
            var connectorDatas = bimProElement.ConnectorDatas
                .Where(p => p.RevitConnectorType != RevitConnectorType.Curve)
                .ToList();

            // Results from the first end come before those from the other end. The loop below
            // therefore sees nearby parts on the first side earliest, and each end is walked up to
            // 15 levels deep.
            List<ITraversable> traverseTop = Traversal.TraverseToDepth(connectorDatas.First(), 15);

            traverseTop.AddRange(Traversal.TraverseToDepth(connectorDatas.Last(), 15));

            Tuple<FabricationPartType, BIMProElement_Revit> jointDef = null;
            Tuple<FabricationPartType, BIMProElement_Revit> couplingDef = null;

            foreach (ITraversable traversable in traverseTop)
            {
                var element = traversable as BIMProElement_Revit;
                var part = element?.Element as FabricationPart;
                // Elements that are not fabrication parts get a null type but can still be
                // recorded as a joint or coupling.
                FabricationPartType partType = part != null ? doc.GetElement(part.GetTypeId()) as FabricationPartType : null;

                if (element != null)
                {
                    if (element.IsJoint)
                    {
                        jointDef = new Tuple<FabricationPartType, BIMProElement_Revit>(partType, element);
                    }

                    if (readCouplings)
                    {
                        if (element.IsCoupling)
                        {
                            couplingDef = new Tuple<FabricationPartType, BIMProElement_Revit>(partType, element);
                        }
                    }

                    if (jointDef != null)
                    {
                        if (!readCouplings)
                        {
                            break;
                        }

                        if (readCouplings && couplingDef != null)
                        {
                            break;
                        }
                    }
                }
            }

            FabricationPartType straightDef = doc.GetElement(fabPartStraight.GetTypeId()) as FabricationPartType;
            // Returns without reading any buttons, including the straight button, when no joint
            // was found and couplings are either not wanted or no coupling was found either.
            if (jointDef == null && (readCouplings == false || couplingDef == null))
            {
                return;
            }

            IList<FabricationServiceButton> serviceButtons = config
                .GetService(fabPartStraight.ServiceId)
                .GetServiceButtons();

            foreach (FabricationServiceButton button in serviceButtons)
            {
                if (straightDef != null && this.StraightButton == null && button.ContainsFabricationPartType(straightDef))
                {
                    this.StraightButton = button;
                    continue;
                }

                if (jointDef != null && this.JointButton == null && button.ContainsFabricationPartType(jointDef.Item1))
                {
                    var jointBottomTop = jointDef.Item2.ConnectorDatas.OfType<ConnectorData_Revit>()
                        .Select(p => p.Connector).ToList();

                    double jointThickness = jointBottomTop.First().Origin.DistanceTo(jointBottomTop.Last().Origin);
                    this.JointButton = button;
                    this.JointThickness = jointThickness;
                    continue;
                }

                if (couplingDef != null && readCouplings)
                {
                    if (this.CouplingButton == null && button.ContainsFabricationPartType(couplingDef.Item1))
                    {
                        var couplingBottomTop = couplingDef.Item2.ConnectorDatas.OfType<ConnectorData_Revit>()
                            .Select(p => p.Connector).ToList();

                        double couplingThickness = couplingBottomTop.First().Origin.DistanceTo(couplingBottomTop.Last().Origin);
                        this.CouplingButton = button;
                        this.CouplingThickness = couplingThickness;
                        continue;
                    }
                }

                // Returning here has the same effect as breaking, since nothing follows the loop.
                if (this.JointButton != null && this.CouplingButton != null && this.StraightButton != null)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Call after one of the read methods. The result is built only from thicknesses whose
        /// buttons were found.
        /// </summary>
        public void SetCutThickness(bool insertCouplings)
        {
            if (insertCouplings)
            {
                if (this.JointButton != null && this.CouplingButton != null)
                {
                    // With joint 0.1 and coupling 0.05, the cut is 0.1 * 2 + 0.05 = 0.25.
                    this.CutThickness = this.JointThickness * 2 + this.CouplingThickness;
                    return;
                }

                if (this.JointButton == null && this.CouplingButton != null)
                {
                    this.CutThickness = this.CouplingThickness;
                    return;
                }

                if (this.JointButton != null && this.CouplingButton == null)
                {
                    this.CutThickness = this.JointThickness;
                    // If couplings are inserted but neither button was found, no branch matches
                    // and CutThickness keeps its previous value.
                    return;
                }
            }
            else
            {
                // Without couplings the joint thickness is used even when no joint button was
                // found, in which case it keeps whatever value it already had.
                this.CutThickness = this.JointThickness;
            }
        }
    }
}
