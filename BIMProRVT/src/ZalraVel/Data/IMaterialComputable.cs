/*
 * Exposes the category name, Revit element type and MEP type as settable, and the form type and
 * item data as read-only.
 */
using BradeLia;
using BradeLia.Common.Enumerations;
using BradeLia.Data;

namespace ZalraVel.Data
{
    public interface IMaterialComputable
    {
        string CategoryName { get; set; }
        RevitElementType RevitElementType { get; set; }
        FormType FormType { get; }
        MepType MepType { get; set; }

        ItemDataSet ElementData { get; }
    }
}
