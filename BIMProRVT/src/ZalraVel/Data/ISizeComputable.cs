/*
 * Exposes a read-only category name, form type, MEP type, Revit element type, item data and
 * connector data; unlike the end-prep variant it has no id and no ITraversable base.
 */
using BradeLia;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Geometry;
using System.Collections.Generic;

namespace ZalraVel.Data
{
    public interface ISizeComputable
    {
        string CategoryName { get; }
        FormType FormType { get; }
        MepType MepType { get; }
        RevitElementType RevitElementType { get; }

        ItemDataSet ElementData { get; }

        List<ConnectorData> ConnectorDatas { get; }
    }
}
