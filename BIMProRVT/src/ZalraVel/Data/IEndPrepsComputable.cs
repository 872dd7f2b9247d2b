/*
 * Extends ITraversable with a read-only category name, form type, MEP type and Revit element type,
 * a nullable id, item data and a list of connector data.
 */
using BradeLia;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Geometry;
using System;
using System.Collections.Generic;

namespace ZalraVel.Data
{
   internal interface IEndPrepsComputable : ITraversable
   {
      string CategoryName { get; }
      FormType FormType { get; }
      Nullable<int> Id { get; }
      MepType MepType { get; }
      RevitElementType RevitElementType { get; }

      ItemDataSet ElementData { get; }

      List<ConnectorData> ConnectorDatas { get; }
   }
}
