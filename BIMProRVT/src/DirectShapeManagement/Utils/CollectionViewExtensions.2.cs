/*
 * Offers two separate collection helpers. One ends an in-progress item edit on a collection view.
 * The other flattens each parsable item's GetValues output into one list of tab items, numbering
 * the keys when there is more than one item.
 */
using BradeLia.Net.Extensions.System_Classes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DirectShapeManagement.ViewModels;

namespace DirectShapeManagement.Utils
{
    public static class CollectionViewExtensions
    {
        /// <summary>
        /// Views that do not support editing are left untouched.
        /// </summary>
        public static void ToggleCollectionEditing(this ICollectionView collectionView)
        {
            if (collectionView is IEditableCollectionView editableCollectionView)
            {
                CancelOrCommitEdit(editableCollectionView);
            }
        }

        public static IEnumerable<ZalraVel.Excel.TabItem> GetListOfValues<T>(this IEnumerable<T> parsable) where T : IPropertiesParsable
        {
            var tabItems = new List<ZalraVel.Excel.TabItem>();

            // Empty input returns an empty list.
            if (parsable.IsNullOrEmpty())
            {
                return tabItems;
            }

            if (parsable.Count() == 1)
            {
                tabItems.AddRange(parsable.First().GetValues());
            }

            if (parsable.Count() > 1)
            {
                // With several items, each key gains the item's 1-based position, so key "Size"
                // from the third item becomes "Size 3". A null item is skipped but still uses up
                // its number.
                for (int i = 0; i < parsable.Count(); i++)
                {
                    T item = parsable.ElementAtOrDefault(i);
                    if (item is not null)
                    {
                        foreach (var tabItem in item.GetValues())
                        {
                            tabItems.Add(new ZalraVel.Excel.TabItem(String.Format("{0} {1}", tabItem.Key, i + 1), tabItem.Value, false, 11, false));
                        }
                    }
                }
            }

            return tabItems;
        }

        private static void CancelOrCommitEdit(IEditableCollectionView editableCollectionView)
        {
            // Nothing happens unless an item is being edited. Cancelling, which drops the pending
            // changes, is preferred, and commit is used only when cancel is not supported.
            if (editableCollectionView.IsEditingItem)
            {
                if (editableCollectionView.CanCancelEdit)
                {
                    editableCollectionView.CancelEdit();
                }
                else
                {
                    editableCollectionView.CommitEdit();
                }
            }
        }
    }
}
