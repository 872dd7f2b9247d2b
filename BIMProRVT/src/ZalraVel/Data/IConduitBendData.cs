/*
 * Holds nullable bend fields for one item: two ids, an angle, a deduct, five dimensions, four
 * marks and the bender type text.
 */
using System;

namespace ZalraVel.Data
{
   internal interface IConduitBendData
   {
      /// <summary>
      /// Both ids are nullable, so an item can exist here before either id is known.
      /// </summary>
      Nullable<int> RevitItemId { get; set; }
      Nullable<int> TypeId { get; set; }

      /// <summary>
      /// Each measurement is nullable, so an unset value (null) is kept apart from a real zero.
      /// </summary>
      Nullable<double> BendAngle_1 { get; set; }
      Nullable<double> BendDeduct { get; set; }
      Nullable<double> BendDimA { get; set; }
      Nullable<double> BendDimB { get; set; }
      Nullable<double> BendDimC { get; set; }
      Nullable<double> BendDimD { get; set; }
      Nullable<double> BendDimE { get; set; }
      Nullable<double> BendMark1 { get; set; }
      Nullable<double> BendMark2 { get; set; }
      Nullable<double> BendMark3 { get; set; }
      Nullable<double> BendMark4 { get; set; }
      string BendBenderType { get; set; }
   }
}
