/*
 * Stateless helpers for view-model collections: hashing a sequence, ending an in-progress edit,
 * flattening parsable items into tab items, and comparing sequences where either may be null.
 */
using DirectShapeManagement.ViewModels;
using BradeLia.Net.Extensions.System_Classes;
using ZalraVel.Excel;

using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace DirectShapeManagement.Utils
{
	public static class CollectionViewExtensions
	{
		/// <summary>
		/// Gives a combined hash code for the list of objects.
		/// </summary>
		public static int GetListHashCode(this IEnumerable<object> objects)
		{
			unchecked
			{
				var hash = 5;
				if (objects.IsNullOrEmpty())
				{
					return hash;
				}

				foreach (var obj in objects)
				{
					// A null element leaves hash unchanged, because the sum becomes null, ?? gives
					// 0, and XOR with 0 changes nothing. Overflow wraps inside unchecked.
					hash = hash ^ ((hash * 23 + obj?.GetHashCode()) ?? 0);
				}

				return hash;
			}
		}

		public static void ToggleCollectionEditing(this ICollectionView collectionView)
		{
			if (!(collectionView is IEditableCollectionView editableCollectionView))
			{
				return;
			}
			
			// The edit is cancelled when the view allows it and committed otherwise; views that
			// aren't editable are left untouched.
			CancelOrCommitEdit(editableCollectionView);
		}

		public static IEnumerable<TabItem> GetListOfValues<T>(this IEnumerable<T> parsable)
			where T : IPropertiesParsable
		{
			var tabItems = new List<TabItem>();
			if (parsable.IsNullOrEmpty())
			{
				return tabItems;
			}
			
			// One item keeps its keys as they are. With several items, each key gets the item's
			// 1-based position, so "Gauge" of the second item becomes "Gauge 2". Null items are
			// skipped without shifting later numbers.
			if (parsable.Count() == 1)
			{
				tabItems.AddRange(parsable.First().GetValues());
			}

			if (parsable.Count() > 1)
			{
				for (int index = 0; index < parsable.Count(); index++)
				{
					T current = parsable.ElementAtOrDefault(index);
					if (current is null)
					{
						continue;
					}

					foreach (var currentTabItem in current.GetValues())
					{
						tabItems.Add(new TabItem(key : $"{currentTabItem.Key} {index + 1}", value: currentTabItem.Value, false, 11, false));
					}
				}
			}

			return tabItems;
		}

		public static bool NullOfSequenceEqual<T>(this IEnumerable<T> first, IEnumerable<T> second)
		{
			switch (first)
			{
				case null when second is null:
					return true;
				case null when !(second is null):
				case object _ when second is null:
					return false;
				default:
					return first.SequenceEqual(second);
			}
		}

		private static void CancelOrCommitEdit(IEditableCollectionView editableCollectionView)
		{
			if (!editableCollectionView.IsEditingItem)
			{
				return;
			}

			if (editableCollectionView.CanCancelEdit)
			{
				editableCollectionView.CancelEdit();
				return;
			}
			
			editableCollectionView.CommitEdit();
		}
	}
}
