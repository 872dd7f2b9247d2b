/*
 * Reports outer and inner sizes, either of which can include insulation, plus the main primary
 * size, insulation details and an overall size string.
 */
namespace Galrinix
{
   interface IMepSystem
   {
      MepSize GetOuterMepSize
      (
         bool includeInsulation,
         bool considerOrientation = true 
      );

      MepSize GetInnerMepSize(bool includeInsulation);
      MepSize GetMainPrimaryMepSize();
      double GetInsulationThickness();
      string GetInsulationSpecification();
      string GetOverallSize();
  }
}
