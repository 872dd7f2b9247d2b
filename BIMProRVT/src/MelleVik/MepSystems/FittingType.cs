namespace MelleVik.MepSystems
{
   /// <summary>
   /// Alphabetical apart from Unknown and None (no fitting: the run itself), so members are not grouped by kind.
   /// </summary>
   public enum FittingType
   {
      Bend,
      Cap,
      Cross,
      Elbow,
      Flange,
      HorizontalBend,
      Junction,
      Straight,
      Tap,
      Tee,
      Transition,
      Union,
      Unknown,
      VerticalInsideBend,
      VerticalOutsideBend,
      None
   }
}
