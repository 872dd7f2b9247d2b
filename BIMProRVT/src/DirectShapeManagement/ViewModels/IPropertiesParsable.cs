/*
 * Supplies its values as a sequence of TabItem objects from the ZalraVel.Excel namespace.
 */
using ZalraVel.Excel;
using System.Collections.Generic;

namespace DirectShapeManagement.ViewModels
{
    public interface IPropertiesParsable
    {
        IEnumerable<TabItem> GetValues();
    }
}
