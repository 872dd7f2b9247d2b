/*
 * Supplies an item's read-only attributes: description, four end preps, rod size and two rod
 * lengths, material, object type, size and weight. TagNumber is the only settable property.
 */
using BradeLia.Common.Enumerations;
using System;

namespace ZalraVel.Data
{
   internal interface ITagNumberComputable
   {
      string Description { get; }
      string EndPrep1 { get; }
      string EndPrep2 { get; }
      string EndPrep3 { get; }
      string EndPrep4 { get; }
      Nullable<double> HangerRodSize { get; }
      Nullable<double> HangerRodLength1 { get; }
      Nullable<double> HangerRodLength2 { get; }
      string MaterialName { get; }
      ObjectType ObjectType { get; }
      string Size { get; }
      Nullable<double> Weight { get; }

      string TagNumber { get; set; }
   }
}
