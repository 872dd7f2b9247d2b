/*
 * Static helpers for MEP curves: reorder a cross fitting's connectors, and read a pipe's diameter,
 * endpoints, straight-line length and a weight parameter found by its GUID.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using BradeLia.Data;
using System.Collections.Generic;

namespace ObroLix.HELPERS
{
    class PipeUtils
    {
        //helper method to put the larger pair of connectors in a cross first
        public static bool ArrangeCrossConnectors(ref List<Connector> connectors)
        {
            Connector con = null;
            // Needs at least four connectors. When the first is smaller than the third, pairs
            // (0,1) and (2,3) swap places, so index 0 starts the larger pair. The return value is
            // true on every path.
            if (connectors[0].Radius < connectors[2].Radius)
            {
                con = connectors[0];
                connectors[0] = connectors[2];
                connectors[2] = con;
                con = connectors[1];
                connectors[1] = connectors[3];
                connectors[3] = con;
            }
            return true;
        }

        public static double GetDiameter(Pipe pipe)
        {
            return pipe.Diameter;
        }

        public static void GetEndpoints(MEPCurve pipe, out XYZ end1, out XYZ end2)
        {
            // Assumes a curve location; any other location makes lc null and the next line throws.
            var lc = pipe.Location as LocationCurve;

            end1 = lc.Curve.GetEndPoint(0);
            end2 = lc.Curve.GetEndPoint(1);
        }

        public static double GetLength(MEPCurve pipe)
        {
            XYZ p1, p2;
            GetEndpoints(pipe, out p1, out p2);
            // This is the distance between the endpoints, so for an arc it is shorter than the arc
            // itself.
            return p1.DistanceTo(p2);
        }

        public static double GetWeight(MEPCurve pipe)
        {
            double weight = 0.00;
            Parameter par = pipe.get_Parameter(KeyDefs.BIMPro.m_weight.GUID);
            // If the element lacks the parameter, the result is 0 rather than an error.
            if (par != null)
            {
                weight = par.AsDouble();
            }

            return weight;
        }
    }
}
