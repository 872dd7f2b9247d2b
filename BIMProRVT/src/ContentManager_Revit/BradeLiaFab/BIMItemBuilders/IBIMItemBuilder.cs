/*
 * Turns a Revit element into a BIMItem for one ContentType, with UseBuilder saying whether the
 * builder applies to that element.
 */
using Autodesk.Revit.DB;
using PriraFen.Controllers_2_5;

namespace ContentManager_Revit.BradeLiaFab.BIMItemBuilders
{
    internal interface IBIMItemBuilder
    {
        ContentType ContentType { get; }

        bool UseBuilder(Element element);

        BIMItem Build(Element element);
    }
}
