/*
 * Exposes a settable nullable id plus a read-only category name, form type and item data set.
 */
using BradeLia;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using System;

namespace ZalraVel.Data
{
   internal interface IConduitBendsComputable
   {
      Nullable<int> Id { get; set; }
      string CategoryName { get; }
      FormType FormType { get; }

      ItemDataSet ElementData { get; }
   }
}
