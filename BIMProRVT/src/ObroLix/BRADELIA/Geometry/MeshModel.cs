/*
 * Plain data for a mesh: a vertex list plus triangles that each carry their own vertex list, which
 * Serialize turns into JSON with Newtonsoft. An extension converts a CoordinateModel with optional
 * X, Y and Z into a Revit XYZ.
 */
using System.Collections.Generic;
using System.Numerics;
using Autodesk.Revit.DB;
using BradeLia.Common.Interfaces;
using BradeLia.Geometry;
using BradeLia.Maths.Vectors;
using BradeLia.Revit.VectorMath;

namespace ObroLix.BRADELIA.Geometry
{
    using Newtonsoft.Json;
    using Elements;
    
    internal class MeshModel
    {
        internal MeshModel()
        { }
        public List<System.Numerics.Vector3> Vertices { get; set; } = new List<System.Numerics.Vector3>();

        public List<MeshTriangleModel> Triangles { get; set; } = new List<MeshTriangleModel>();

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }

    }

    internal class MeshTriangleModel
    {
        /// <summary>
        /// Keeps the given list itself rather than a copy.
        /// </summary>
        public MeshTriangleModel(List<System.Numerics.Vector3> vertices) : this()
        {
            this.Vertices = vertices;
        }

        public MeshTriangleModel()
        { }
        public List<System.Numerics.Vector3> Vertices { get; set; } = new List<System.Numerics.Vector3>();
    }

    internal static class CoordinateModelExtensions
    {
        public static XYZ ToXYZ(this CoordinateModel coordinateModel)
        {
            // Returns null instead of throwing when the model or any coordinate is missing; for
            // example, X=1, Y=2, Z=null gives null.
            if (coordinateModel == null || 
                coordinateModel.X == null || 
                coordinateModel.X == null ||
                coordinateModel.Y ==  null ||
                coordinateModel.Y == null ||
                coordinateModel.Z == null ||
                           coordinateModel.Z == null)
                return null;
            return new XYZ(coordinateModel.X.Value, coordinateModel.Y.Value, coordinateModel.Z.Value);
        }
        
    }
}
