using SydeNor.MepSystems.Electrical;
using System.Collections.Generic;

namespace SydeNor.MepSystems.Model
{
   public interface IConduit
   {
      string RunDescription { get; }
      string From { get; }
      string To { get; }
      /// <summary>
      /// Tension is worked out from the start end, so this flag fixes the direction of the pull.
      /// </summary>
      bool IsStart { get; } // Industry wire pull calcs specify a 'start and 'end' of a run based on the direction of the run
      List<IWire> Wires { get; }
      double NominalDiameter { get; } // 75 mm
      double DiameterOutside { get; } // 82 mm
      double DiameterInside { get; } // 67 mm
      double Length { get; } // feet
      double SlopeAngle { get; } // 0..90 degrees
      double BendAngle { get; } // 0..180 degrees
      double BendRadius { get; }
      /// <summary>
      /// Friction factor of the raceway; zero gives a pull tension with no friction loss.
      /// </summary>
      double CoefficientOfFriction { get; } // 0.0 for no friction 
      /// <summary>
      /// initialize marks the first segment, where tensionStart is the starting value and no
      /// earlier result is carried.
      /// </summary>
      void SetPullCalculationResult(double tensionStart, ConduitPullResults conduitPullResults, bool initialize);
   }
}
