/*
 * Places marker family instances in the Revit document to preview which end of each straight is
 * chosen. The constructor passes the view's right and up directions, negated, to the base model
 * and keeps the straights, the document and the marker symbol. DisplaySelectedEndPrepSide picks
 * one point per straight for the given direction and hands the list to previewTargetEndPreps. That
 * method deletes the markers of the previous call, tracked in ArrowFamilies, and places new ones
 * inside a single transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Numerics;
using Autodesk.Revit.DB;
using ObroLix.Annotation.DataModel;
using ObroLix.Hangers;
using BradeLia.Common;
using BradeLia.Geometry;
using BradeLia.Maths.Vectors;
using static BradeLia.Revit.Traversal.Selections;
using BradeLia.Revit.VectorMath;
using BradeLia.XMLSettings;

namespace ObroLix.Annotation
{
    internal class RandomsDataModel_Revit : IRandomsDataModel
    {
        internal List<ITraversable_Revit> Straights { get; set; }
        /// <summary>
        /// Markers placed by the last preview; the next preview deletes these before placing new
        /// ones.
        /// </summary>
        internal List<FamilyInstance> ArrowFamilies = new List<FamilyInstance>();

        private Document _doc;
        private FamilySymbol _missingElementSymbol;

        internal RandomsDataModel_Revit(View activeView, List<ITraversable_Revit> straights,
            SettingsXML<RandomsSettings> settings, FamilySymbol missingElementSymbol)
            : base(settings, 
                  VectorFunctions.Negate(activeView.RightDirection.AsVector3(9)), 
                  VectorFunctions.Negate(activeView.UpDirection.AsVector3(9)))
        {
            this.Straights = straights;
            _doc = activeView.Document;

            _missingElementSymbol = missingElementSymbol;
        }



        // Methods
        public override void DisplaySelectedEndPrepSide(Vector3 vectorDirection)
        { 
            List<XYZ> points = new List<XYZ>();
            foreach (var straight in Straights)
            {
                // The connector that SortInDirection orders first for the given direction becomes
                // the fallback point for this straight.
                XYZ centerPoint = VectorSorting.SortInDirection(straight.ConnectorDatas, vectorDirection, x => x.VectorCoordinate)
                    .FirstOrDefault().VectorCoordinate.AsXYZ();
                var uniqueOuterPoints = HangerHelpers.GetOuterPoints(
                    new List<Element>() { straight.Element }, centerPoint, 
                    BradeLia.Common.Enumerations.OuterPointsCalcOption.Height, includeInsulation: true);
                // When outer points are found (height option, insulation included), the one with
                // the highest Z replaces the connector point, so the marker sits on top of the
                // element.
                if (uniqueOuterPoints != null && uniqueOuterPoints.Count > 0)
                {
                    centerPoint = uniqueOuterPoints.OrderByDescending(p => p.Z).FirstOrDefault();
                }
                points.Add(centerPoint);
                
            }

            this.previewTargetEndPreps(points);

        }

        private void previewTargetEndPreps(List<XYZ> points)
        {
            using (Transaction tr = new Transaction(_doc, "Preview End Prep Sides"))
            {
                tr.Start();
                try
                {
                    // Revit requires a symbol to be active before instances of it can be placed.
                    if (_missingElementSymbol != null && !_missingElementSymbol.IsActive)
                        _missingElementSymbol.Activate();

                    // Clear the arrow families
                    foreach (FamilyInstance fi in this.ArrowFamilies)
                    {
                        _doc.Delete(fi.Id);
                    }
                    this.ArrowFamilies = new List<FamilyInstance>();

                    // Add new families
                    foreach (XYZ point in points)
                    {
                        FamilyInstance inst = _doc.Create.NewFamilyInstance(point,
                            _missingElementSymbol, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                        this.ArrowFamilies.Add(inst);
                    }

                    tr.Commit();
                }
                catch (Exception ex)
                {
                    // Any failure undoes both the deletions and the placements made in this call,
                    // and it is logged rather than rethrown.
                    tr.RollBack();
                    BradeLia.Logging.Log.Instance.Error(ex);
                }
            }

        }

    }
}
