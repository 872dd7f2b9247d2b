/*
 * Wraps a sequence of countable items so it can be enumerated directly and asked whether anything
 * is worth showing. Enumeration, Count and ShouldShow all read the same Items sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeManagement.Models
{
    public class BillOfMaterialItem<T> : IEnumerable<T> where T : HangerWorksPro_Revit.Settings.HangerManagerCountable
    {
        public IEnumerable<T> Items { get; set; } = new List<T>();

        /// <summary>
        /// True when at least one non-null item has a quantity above zero. Null entries are
        /// skipped, and an empty sequence gives false.
        /// </summary>
        public Boolean ShouldShow => Items.Where(item => item != null).Any(item => item.Quantity > 0);

        /// <summary>
        /// Gives 0 when Items has been set to null.
        /// </summary>
        public Int32 Count => Items?.Count() ?? 0;

        public BillOfMaterialItem() { }

        public BillOfMaterialItem(IEnumerable<T> items)
        {
            Items = items;
        }

        public BillOfMaterialItem(BillOfMaterialItem<T> bomItem)
        {
            // Builds a new list from the source's items, so adding or removing in one list does
            // not change the other.
            Items = new List<T>(bomItem.Items);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
