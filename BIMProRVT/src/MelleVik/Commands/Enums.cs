/*
 * Lists the brace layouts and brace kinds, each tagged with a Description attribute that holds its
 * display text.
 */
using System.ComponentModel;

namespace MelleVik.Commands
{
   /// <summary>
   /// Description text is the user-facing label, so changing it changes what users see.
   /// </summary>
   public enum BraceConfiguration
   {
      /// <summary>
      /// None is value 0, so an unassigned BraceConfiguration reads as None.
      /// </summary>
      [Description("None")]
      None,
      [Description("Lateral")]
      Lateral,
      [Description("Longitudinal")]
      Longitudinal,
      [Description("Splayed")]
      Splayed,
      [Description("Cross")]
      Cross,
      [Description("Straight")]
      Straight,
      /// <summary>
      /// The label has a space that the member name lacks, so ToString and the Description text
      /// differ here.
      /// </summary>
      [Description("Straight Aligned")]
      StraightAligned,
      [Description("Rectangle")]
      Rectangle,
   }

   public enum BraceType
   {
      /// <summary>
      /// None is value 0, so an unassigned BraceType reads as None.
      /// </summary>
      [Description("None")]
      None,
      [Description("Cable")]
      Cable,
      [Description("Rigid")]
      Rigid,
      [Description("BRATERIO Brace")]
      BraterioBrace,
      [Description("Gripple")]
      Gripple,
   }
}
