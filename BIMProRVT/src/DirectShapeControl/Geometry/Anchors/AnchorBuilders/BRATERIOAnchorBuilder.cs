/*
 * Supplies the BRATERIO anchor dimensions to the shared AnchorBuilder geometry and turns the screw
 * stopper profile a quarter turn. Each property returns a fixed length, and some reuse another
 * property so that adjoining parts meet with equal diameters.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Anchors;

namespace DirectShapeControl.Geometry.Anchors.AnchorBuilders
{
  /// <summary>
  /// Класс создания геометрии якоря бренда BRATERIO
  /// </summary>
  /// <typeparam name="T">Тип AnchorBase, который создаётся данным классом</typeparam>
  internal class BRATERIOAnchorBuilder<T> : AnchorBuilder<T>
    where T : Anchor
  {

    protected override double base_height => 0.005208333333333333;

    protected override double base_start_diameter => 0.08854166666666667;

    protected override double base_end_diameter => 0.09375;

    protected override double body_height => 0.24479166666666666;

    /// <summary>
    /// The body reuses the base's end diameter, so the body continues the base without a step. The
    /// two headers chain the same way, each one starting at the diameter where the previous one
    /// ends.
    /// </summary>
    protected override double body_diameter => base_end_diameter;

    protected override double body_header1_height => 0.010416666666666666;

    protected override double body_header1_start_diameter => body_diameter;

    protected override double body_header1_end_diameter => 0.09895833333333333;

    protected override double body_header2_height => 0.020833333333333332;

    protected override double body_header2_start_diameter => body_header1_end_diameter;

    protected override double body_header2_end_diameter => 0.11979166666666667;

    protected override double stopper_height => 0.005208333333333333;

    protected override double stopper_diameter => 0.13541666666666666;

    protected override double screw_height => 0.15625;

    protected override double screw_diameter => 0.08333333333333333;

    protected override double screw_header_height => 0.005208333333333333;

    /// <summary>
    /// The screw header starts at the screw's own diameter, so there is no step between screw and
    /// header.
    /// </summary>
    protected override double screw_header_start_diameter => screw_diameter;

    protected override double screw_header_end_diameter => 0.09375;

    protected override double screw_stopper_height => 0.010416666666666666;

    protected override double stopper_width1 => 0.125;

    protected override double stopper_width2 => 0.19791666666666666;

    protected override double stopper_side1 => 0.052083333333333336;

    protected override double stopper_side2 => 0.13020833333333334;

    protected override double screw_stopper_lower_width => 0.052083333333333336;

    protected override double screw_stopper_lower_middle_distance => 0.010416666666666666;

    protected override double screw_stopper_middle_width => 0.09375;

    protected override double screw_stopper_middle_max_distance => 0.046875;

    protected override double screw_stopper_max_width => 0.14583333333333334;

    protected override double screw_stopper_max_max_distance => 0.020833333333333332;

    public BRATERIOAnchorBuilder() { }

    /// <summary>
    /// Takes the profile built by the base class and rotates it by π/2 (90°) about the vertical
    /// axis through center. The center stays fixed while the stopper's outline swaps its two
    /// horizontal directions.
    /// </summary>
    protected override CurveLoop createScrewStopperProfile(XYZ center)
    {
      CurveLoop profile = base.createScrewStopperProfile(center);

      // CurveLoop.Transform changes the loop in place, so the same object is returned without
      // reassignment.
      profile.Transform(Transform.CreateRotationAtPoint
        (
          XYZ.BasisZ,
          System.Math.PI * 0.5,
          center
        ));

      return profile;
    }
  }
}
