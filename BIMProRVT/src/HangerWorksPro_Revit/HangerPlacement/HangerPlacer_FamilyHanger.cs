/*
 * Places family-based hangers. For each point, PlaceHangers creates a non-structural instance of
 * the content's symbol on the lowest level of the run's straights. It turns the instance about the
 * vertical through the point to relate its facing to the run direction, and then shifts it down by
 * the level's elevation. Failures are logged per point.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using HangerWorksPro.RunSplitting;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Logging;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using BradeLia.Revit.Families;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections.Generic;
using System.Linq;

namespace HangerWorksPro_Revit.HangerPlacement
{
    internal class HangerPlacer_FamilyHanger : HangerPlacer_Base
    {
        private RevitContent_Base BradeLiaContent { get; }

        internal HangerPlacer_FamilyHanger(RevitContent_Base bradeliaContent, Document _doc)
        {
            BradeLiaContent = bradeliaContent;
            doc = _doc;
        }

        internal override List<IPlacedHanger> PlaceHangers(IHangerRun run, List<XYZ> points)
        {
            #region for placing

            List<IPlacedHanger> placedHangers = new List<IPlacedHanger>();

            var straights = run.Straights.Select(x => doc.GetElement(x.Id));
            // One level is chosen for all points, from the lowest of the run's straights.
            Level level = LevelUtils.GetLowestLevel(straights, doc);

            foreach (var point in points)
            {
                try
                {
                    FamilyInstance hanger = doc.Create.NewFamilyInstance(point, BradeLiaContent.FamilySymbol, level, StructuralType.NonStructural);
                    Line line = Line.CreateUnbound(point, XYZ.BasisZ);
                    // The angle runs from the instance's facing to run.Direction and is converted
                    // to radians for Rotate.
                    Angle angle = hanger.FacingOrientation.AsVector3().AngleTo_Signed(run.Direction);
                    hanger.Location.Rotate(line, angle[AngleUnits.Radians]);
                    // Shifts the instance by the negative level elevation in Z. For a level at
                    // elevation 10, the instance moves by -10.
                    hanger.Location.Move(new XYZ(0, 0, level.Elevation * -1));
                    PlacedHanger_Family placedHanger = new PlacedHanger_Family(hanger, point, BradeLiaContent);
                    placedHangers.Add(placedHanger);
                }
                catch (Exception e)
                {
                    Log.Instance.Error(e);
                }
            }

            #endregion for placing

            return placedHangers;
        }
    }
}
