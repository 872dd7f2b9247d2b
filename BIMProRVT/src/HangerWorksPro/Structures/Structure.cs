/*
 * Holds a structure's faces and bounding box exactly as given at construction, for code that works
 * through IStructure.
 */
using BradeLia.Maths.Geometry;
using System.Collections.Generic;

namespace HangerWorksPro.Structures
{
    class Structure : IStructure
    {
        public Structure(List<Face> faces, BoundingBox boundingBox)
        {
            Faces = faces;
            BoundingBox = boundingBox;
        }

        public List<Face> Faces { get; }
        public BoundingBox BoundingBox { get; }
    }
}
