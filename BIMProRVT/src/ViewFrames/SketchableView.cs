/*
 * Plain data carrying a view's identifiers, scale, template id, 3D flag and its orientation as
 * System.Numerics vectors and a plane.
 */
using System.Numerics;

namespace ViewFrames
{
    public class SketchableView
    {
        public Vector3 Origin { get; set; }
        public Plane Plane { get; set; }
        public Vector3 ViewDirection { get; set; }
        public int ViewId { get; set; }
        public string ViewName { get; set; }
        public int ViewScale { get; set; }
        public int ViewTemplateId { get; set; }
        public Vector3 UpDirection { get; set; }
        public Vector3 RightDirection { get; set; }
        public bool Is3DView { get; set; }
    }
}
