/*
 * Turns FabProObject items into pre-spooling data by upcasting them to RevitItem, which drops
 * nulls, and reusing the RevitItem overload.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using PriraFen.Controllers_2_5;

namespace BradeLia.Controllers
{
    public static class FabProObjectExtensions
    {
        public static List<PreSpoolingData> AsPreSpoolingData(this IEnumerable<FabProObject> fabproObjects)
        {
            return fabproObjects.OfType<RevitItem>().AsPreSpoolingData();
        }
    }
}
