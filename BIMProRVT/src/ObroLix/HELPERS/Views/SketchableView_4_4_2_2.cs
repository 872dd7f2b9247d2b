using Autodesk.Revit.DB;

using BradeLia.Revit.VectorMath;

using ViewFrames_Revit;

namespace ObroLix.HELPERS.Views
{

 /// <summary>
 /// A view paired with a plane and a sketch plane to draw on.
 /// </summary>
 internal class SketchableView_4_4_2_2 : ISketchableView
 {
  public XYZ Origin { get; private set; }

  public View View { get; private set; }

  public SketchPlane SketchPlane { get; private set; }

  public Plane Plane { get; private set; }

  public SketchableView_4_4_2_2(View view)
  {
   View = view;
   // Views without a sketch plane get a new one at the view origin, which adds an element to the
   // document.
   if (view.SketchPlane == null)
   {
    SetPlanes(view.Origin);
   }
   else
   {
    SketchPlane = View.SketchPlane;
    Plane = View.SketchPlane.GetPlane();
    Origin = View.Origin;
   }
  }
  public SketchableView_4_4_2_2(View view, XYZ origin)
  {
   View = view;
   SetPlanes(origin);
  }
  /// <summary>
  /// Origin comes from the sketch plane, not from the view.
  /// </summary>
  public SketchableView_4_4_2_2(View view, SketchPlane sketchPlane)
  {
   View = view;
   SketchPlane = sketchPlane;
   Plane = sketchPlane.GetPlane();
   Origin = Plane.Origin;
  }

  public void SetPlanes(XYZ origin)
  {
   Origin = origin;
   // We need to manually create the plane as the other methods create a 
   // a plane with inverted x and y directions for the views made from frame lines
   Plane = PlaneExtensions.CreateByNormalAndOrigin_Safe(View.ViewDirection, Origin, false);
   // Creates a new SketchPlane element each call, so this needs an open transaction on
   // View.Document.
   SketchPlane = SketchPlane.Create(View.Document, Plane);
  }
 }
}
