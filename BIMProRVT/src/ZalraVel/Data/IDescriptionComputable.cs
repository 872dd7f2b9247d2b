/*
 * Exposes a read-only category name, form type, Revit element type and item data set for one
 * element.
 */
using BradeLia;
using BradeLia.Common.Enumerations;
using BradeLia.Data;

namespace ZalraVel.Data
{
   internal interface IDescriptionComputable
   {
        string CategoryName { get; }
        FormType FormType { get; }
        RevitElementType RevitElementType { get; }
        ItemDataSet ElementData { get; }
    }
}
