/*
 * Extension that turns enum values into DefaultItem select-list entries. Each entry is built from
 * the value's description and the value itself.
 */
namespace DirectShapeUI.ViewModel.Utils
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using BradeLia.Net.Extensions.Primitives;

    using DirectShapeControl.UI.ViewModel.SelectLists;

    public static class EnumUtilities
    {
        /// <summary>
        /// The projection is deferred and runs only when the result is enumerated.
        /// </summary>
        public static IEnumerable<DefaultItem> ToDefaultItems<TEnum>(this IEnumerable<TEnum> items) where TEnum : Enum => items.Select((TEnum c) => new DefaultItem(c.GetDescription(), c));
    }
}
