/*
 * Reads fitting sizes for a straight MEP run by walking the network connected to an existing
 * straight. It records the first joint fitting it meets and, if asked, the first coupling, with
 * each one's type, instance, thickness and offset. SetCutThickness then combines those thicknesses
 * into the cut length, so it should run after ReadByTraverseExisting has filled them in.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using BradeLia.Data;
using BradeLia.Extensions;
using BradeLia.Geometry;
using BradeLia.Revit;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Traversal;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;

namespace ObroLix.HELPERS
{
    class FamilyRoutingData : ElementRoutingData
    {
        public FamilyInstance JointInstance { get; set; }
        public FamilySymbol JointType { get; set; }
        public double JointOffset { get; set; }
        public FamilyInstance CouplingInstance { get; set; }
        public FamilySymbol CouplingType { get; set; }
        public double CouplingOffset { get; set; }
        public ElementType StraightType { get; set; }

        /// <summary>
        /// Walks up to 15 steps out from each end connector of the straight, then stops early once
        /// a joint is found and, when readCouplings is true, a coupling as well. At least one
        /// non-curve connector is needed, since First throws on an empty list. With a single end
        /// connector, both walks start from that one connector.
        /// </summary>
        public void ReadByTraverseExisting(bool readCouplings,MEPCurve familyStraight, BIMProElementPool elementPool)
        {
            var doc = familyStraight.Document;
            StraightType = doc.GetElement(familyStraight.GetTypeId()) as ElementType;
            ITraversable origStraight = elementPool[familyStraight];
            List<ConnectorData> cps = origStraight.ConnectorDatas.Where(p => p.RevitConnectorType != BradeLia.Common.Enumerations.RevitConnectorType.Curve).ToList();
            var firstTree = Traversal.TraverseToDepth(cps.First(), 15);
            firstTree.AddRange(Traversal.TraverseToDepth(cps.Last(), 15));
            var itemsFound = new List<ITraversable>() { origStraight };
            // Except drops the straight itself and yields each remaining item once, so an element
            // reached from both ends is checked a single time.
            foreach (var item in firstTree.Except(itemsFound))
            {
                var biproEl = item as BIMProElement_Revit;
                var fi = biproEl?.Element as FamilyInstance;
                if (fi != null)
                {
                    // Only fitting categories are considered; any other family instance is passed
                    // over.
                    switch (biproEl.Element.Category.Id.GetValue_Integer())
                    {
                        case (int)BuiltInCategory.OST_PipeFitting:
                        case (int)BuiltInCategory.OST_ConduitFitting:
                        case (int)BuiltInCategory.OST_CableTrayFitting:
                        case (int)BuiltInCategory.OST_DuctFitting:
                            {
                                var joint = BIMProElement_Revit.Create(fi, elementPool);
                                if (joint != null)
                                {
                                    if (JointType == null && joint.IsJoint)
                                    {
                                        List<Connector> conns = Connectors.GetConnectorsSortedById(fi, true);
                                        // This continue also skips the coupling check below, so an
                                        // element rejected here is not then tried as a coupling.
                                        if (conns.Count != 2) //Joints Only 
                                            continue;
                                        JointType = fi.Symbol;
                                        JointInstance = fi;
                                        // Thickness is the span between the two connector origins;
                                        // for example, origins at x=0 and x=0.1 give 0.1. Offset
                                        // is the span from the first connector to the instance's
                                        // location point.
                                        JointThickness = conns.First().Origin.DistanceTo(conns.Last().Origin);
                                        JointOffset = conns.First().Origin.DistanceTo((fi.Location as LocationPoint)?.Point);
                                    }
                                    if (readCouplings && CouplingType == null && joint.IsCoupling)
                                    {
                                        List<Connector> conns = Connectors.GetConnectorsSortedById(fi, true);
                                        if (conns.Count != 2) //Joints Only 
                                            continue;
                                        CouplingType = fi.Symbol;
                                        CouplingInstance = fi;
                                        CouplingThickness = conns.First().Origin.DistanceTo(conns.Last().Origin);
                                        CouplingOffset = conns.First().Origin.DistanceTo((fi.Location as LocationPoint)?.Point);
                                    }
                                    // A joint alone ends the walk unless couplings are wanted;
                                    // then both must have been found.
                                    if (JointType != null)
                                    {
                                        if (!readCouplings)
                                            return;
                                        if(readCouplings && CouplingType != null)
                                            return;
                                    }
                                }
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// With couplings and both types found, the cut spans two joints and one coupling: joint
        /// 0.1 and coupling 0.05 give 0.25. If only one type was found, that one's thickness is
        /// used. If neither was found, CutThickness keeps its earlier value. Without couplings,
        /// JointThickness is used even when no joint type was read.
        /// </summary>
        public void SetCutThickness(bool insertCouplings)
        {
            if (insertCouplings)
            {
                if(JointType != null && CouplingType != null)
                    CutThickness = JointThickness * 2 + CouplingThickness;
                else if (JointType == null && CouplingType != null)
                    CutThickness = CouplingThickness;
                else if (JointType != null && CouplingType == null)
                    CutThickness = JointThickness;
            }
            else
            {
                CutThickness = JointThickness;
            }

        }
    }
}
