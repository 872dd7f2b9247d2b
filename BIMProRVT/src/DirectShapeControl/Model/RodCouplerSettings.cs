/*
 * Holds the rod coupler rules and the jam nut flag, and picks the first rule that fits a rod's
 * size and length.
 */
using BradeLia.Maths;
using BradeLia.Maths.Units;
using System.Collections.Generic;
using System.Linq;
using static DirectShapeControl.Static.Constants;

namespace DirectShapeControl.Model
{
    public class RodCouplerSettings
    {
        public bool UsingCouplerJamNut { get; set; } = false;

        public List<RodCouplerCondition> RodCouplerConditions { get; set; } = new List<RodCouplerCondition>();

        /// <summary>
        /// Length is compared against each rule's MaxLength in decimal feet with a 1E-06 tolerance,
        /// rules with an empty Coupler are skipped, and null is returned when none match.
        /// </summary>
        public RodCouplerCondition GetConditionByRodSizeAndLength( double diameter, double length )
        {
            return RodCouplerConditions.FirstOrDefault( rcc => !string.IsNullOrEmpty( rcc.Coupler ) && rcc.InRange( diameter ) && length.IsGreaterThan(rcc.MaxLength[LengthUnits.DecimalFeet], 1E-06 ) );
        }

        public RodCouplerSettings Clone()
        {
            return new RodCouplerSettings()
            {
                RodCouplerConditions = RodCouplerConditions.Select( rcc => rcc.Clone() as RodCouplerCondition ).ToList(),
                UsingCouplerJamNut = UsingCouplerJamNut

            };
        }

    }
}
