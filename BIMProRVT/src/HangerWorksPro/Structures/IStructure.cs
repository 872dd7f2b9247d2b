/*
 * A structure's faces together with its bounding box.
 */
using BradeLia.Maths.Geometry;
using System.Collections.Generic;

namespace HangerWorksPro.Structures
{
    internal interface IStructure
    {
        List<Face> Faces { get; }
        BoundingBox BoundingBox { get; }
    }
}
