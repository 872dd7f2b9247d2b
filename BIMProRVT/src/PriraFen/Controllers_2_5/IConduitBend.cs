/*
 * Conduit bend data: PreSpoolingId is read-only; type, angle, deduct, dimensions A to E and marks
 * 1 to 4 are settable nullable values, with bender type as text.
 */
namespace PriraFen.Controllers_2_5
{
    public interface IConduitBend
    {
        int? PreSpoolingId { get; }

        int? TypeId { get; set; }
        double? BendAngle1 { get; set; }
        double? BendDeduct { get; set; }
        double? BendDimA { get; set; }
        double? BendDimB { get; set; }
        double? BendDimC { get; set; }
        double? BendDimD { get; set; }
        double? BendDimE { get; set; }
        double? BendMark1 { get; set; }
        double? BendMark2 { get; set; }
        double? BendMark3 { get; set; }
        double? BendMark4 { get; set; }
        string BendBenderType { get; set; }
    }
}
