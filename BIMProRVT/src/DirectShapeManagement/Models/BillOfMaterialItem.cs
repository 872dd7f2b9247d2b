/*
 * Wraps a sequence of countable items so it can be enumerated directly, counted, and asked whether
 * any item carries a positive quantity.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using HangerWorksPro_Revit.Settings;

namespace DirectShapeManagement.Models
{
    public class BillOfMaterialItem<T> : IEnumerable<T> where T:HangerManagerCountable
    {
        public IEnumerable<T> Items { get; set; }

        public bool ShouldShow
        {
            // True when at least one non-null item has a quantity above zero; an empty sequence or
            // all-zero quantities give false.
            get { return Items.Where(item => item != null).Any(item => item.Quantity > 0); }
        }

        public int Count
        {
            get
            {
                var items = Items;
                // A null Items gives 0 rather than throwing.
                return items?.Count() ?? 0;
            }
        }

        public BillOfMaterialItem()
        {
            Items = new List<T>();
        }

        public BillOfMaterialItem(IEnumerable<T> items)
        {
            Items = items;
        }

        public BillOfMaterialItem(BillOfMaterialItem<T> bomItem)
        {
            // Copies the other item's elements into a new list, so the two no longer share
            // storage.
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
