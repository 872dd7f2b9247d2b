namespace SydeNor.MepSystems.Model
{
   /// <summary>
   /// Unknown is the first member and so the default value.
   /// </summary>
   public enum WireConfigurationType
   {
      Unknown,
      Single,
      Triangular,
      Cradled, // Two wires side by side with the third wire on top or bottom
      Diamond, // Two wires running in parallel with the third crossing diagonally
      Complex
   }
}
