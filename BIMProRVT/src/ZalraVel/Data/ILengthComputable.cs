/*
 * Exposes a form type, a Revit element type, an item data set and a list of dimension models, all
 * of them read-only.
 */
using Elements;
using BradeLia;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using System.Collections.Generic;

namespace ZalraVel.Data
{
   internal interface ILengthComputable
   {
      FormType FormType { get; }
      RevitElementType RevitElementType { get; }

      ItemDataSet ElementData { get; }

      List<DimensionModel> DimensionModels { get; }
   }
}
