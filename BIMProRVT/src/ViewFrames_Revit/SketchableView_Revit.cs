/*
 * Wraps a Revit View as a ViewFrames.SketchableView. It exposes Revit-typed geometry that converts
 * to and from the base class's numeric types on each get and set. Each constructor sets the plane
 * and sketch plane in one of three ways: from the view's own sketch plane, from a given origin, or
 * from a given sketch plane. It then copies the view's identity, scale and directions. SetPlanes
 * creates a new SketchPlane element, so it needs an open Revit transaction.
 */
using Autodesk.Revit.DB;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.VectorMath;

namespace ViewFrames_Revit
{
    /// <summary>
    /// Sketchable view backed by a Revit view and its sketch plane
    /// </summary>
    class SketchableView_Revit : ViewFrames.SketchableView, ISketchableView
    {
        public View View { get; private set; }

        public SketchPlane SketchPlane { get; private set; }

        public Document document { get; private set; }

        /// <summary>
        /// These members use "new" to hide the base members. Code that reads through a
        /// SketchableView reference gets the base value, not the converted Revit type.
        /// </summary>
        public new XYZ Origin
        {
            get { return base.Origin.AsXYZ(); }
            set { base.Origin = value.AsVector3(9); }
        }

        public new Plane Plane
        {
            get { return base.Plane.AsRevitPlane(); }
            set { base.Plane = value.AsNumericsPlane(); }
        }

        public new XYZ ViewDirection
        {
            get { return base.ViewDirection.AsXYZ(); }
            set { base.ViewDirection = value.AsVector3(9); }
        }

        public new int ViewId
        {
            get { return base.ViewId; }
            set { base.ViewId = value; }
        }

        public new string ViewName
        {
            get { return base.ViewName; }
            set { base.ViewName = value; }
        }

        public new int ViewScale
        {
            get { return base.ViewScale; }
            set { base.ViewScale = value; }
        }

        public new int ViewTemplateId
        {
            get { return base.ViewTemplateId; }
            set { base.ViewTemplateId = value; }
        }

        public new XYZ UpDirection
        {
            get { return base.UpDirection.AsXYZ(); }
            set { base.UpDirection = value.AsVector3(9); }
        }

        public new XYZ RightDirection
        {
            get { return base.RightDirection.AsXYZ(); }
            set { base.RightDirection = value.AsVector3(9); }
        }

        public new bool Is3DView
        {
            get { return base.Is3DView; }
            set { base.Is3DView = value; }
        }

        public SketchableView_Revit(View view)
        {
            View = view;
            // A view with no sketch plane gets a new one through its own origin.
            if (view.SketchPlane == null)
            {
                SetPlanes(view.Origin);
            }
            else
            {
                SketchPlane = View.SketchPlane;
                Plane = View.SketchPlane.GetPlane();
                // Here Origin comes from the view, which may differ from the origin of the sketch
                // plane. The constructor that takes a sketch plane uses the plane's origin
                // instead.
                Origin = View.Origin;
            }
            SetViewProperties(view);
        }

        public SketchableView_Revit(View view, XYZ origin)
        {
            View = view;
            SetPlanes(origin);
            SetViewProperties(view);
        }

        public SketchableView_Revit(View view, SketchPlane sketchPlane)
        {
            View = view;
            SketchPlane = sketchPlane;
            Plane = sketchPlane.GetPlane();
            Origin = Plane.Origin;
            SetViewProperties(view);
        }

        /// <summary>
        /// Create the plane and sketch plane of the view through the given origin
        /// </summary>
        /// <param name="origin">Origin of the plane</param>
        public void SetPlanes(XYZ origin)
        {
            // Origin must be set first. The plane is built from the Origin property after its
            // round trip through the base vector type.
            Origin = origin;
            Plane = PlaneExtensions.CreateByNormalAndOrigin_Safe(View.ViewDirection, Origin, false);
            // This adds a new sketch plane element to the view's document each time it runs.
            SketchPlane = Autodesk.Revit.DB.SketchPlane.Create(View.Document, Plane);
        }

        /// <summary>
        /// Copy the properties of the Revit view
        /// </summary>
        /// <param name="_view">View to copy from</param>
        public void SetViewProperties(View _view)
        {
            ViewDirection = _view.ViewDirection;
            // Element ids are stored as plain integers through GetValue_Integer.
            ViewId = _view.Id.GetValue_Integer();
            ViewName = _view.Name;
            ViewScale = _view.Scale;
            ViewTemplateId = _view.ViewTemplateId.GetValue_Integer();
            UpDirection = _view.UpDirection;
            RightDirection = _view.RightDirection;
            // This is also true for any subclass of View3D.
            Is3DView = _view is View3D;
        }
    }
}
