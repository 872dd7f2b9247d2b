/*
 * Turns a sequence of enum values into DefaultItem entries, in the same order, pairing each
 * value's description text with the value itself.
 */
using DirectShapeControl.UI.ViewModel.SelectLists;
using BradeLia.Net.Extensions.Primitives;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeUI.ViewModel.Utils
{
    public static class EnumUtilities
    {
        public static IEnumerable<DefaultItem> ToDefaultItems<TEnum>(this IEnumerable<TEnum> items) where TEnum : Enum
        {
            return items.Select(c => new DefaultItem(EnumExtensions.GetDescription(c), c));
        }
    }
}
