namespace BradeLia.Net.Extensions.System_Classes
{
    using BradeLia.Logging;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;

    /// <summary>
    /// <see cref="System.Collections"/>
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// Renumbers the given <paramref name="collection"/> using the passed <paramref name="prefix"/>.
        /// For example, the IDs "Other-1", "Other-2", and "Other-3" can be changed into "RFQILB2-1", "RFQILB2-2", and "RFQILB2-3",
        /// respectively by mapping the call to <see cref="Collection_String.RenumberSequentially(IEnumerable{string}, string, string, int)"/>
        /// to the <see cref="string"/> extension method <see cref="String_Numbers.ReplacePrefix(string, string, bool, string)"/>.
        /// </summary>
        /// <typeparam name="T">The member type.</typeparam>
        /// <param name="collection">The collection of items to be renumbered.</param>
        /// <param name="updateAction">The action to update the item based on the computed number/value.</param>
        /// <param name="prefix">The new prefix to use while renumbering. This is usually the text before the "hyphen" symbol in IDs.</param>
        /// <param name="delimeter">The delimeter between the <paramref name="prefix"/> and the index.</param>
        /// <param name="startingNumber">The starting integer.</param>
        /// <returns>
        /// The collection of items after being renumbered.
        /// </returns>
        internal static List<(T, string)> RenumberSequentially<T>(this IEnumerable<T> collection, Action<T, string> updateAction, string prefix, string delimeter = "", int startingNumber = 1)
        {
            // One entry per item in enumeration order, so the returned pairs mirror the numbers
            // handed to updateAction.
            var result = new List<(T, string)>();
            // The counter is the suffix, not the position: with startingNumber 5 and prefix "A",
            // delimeter "-", three items get "A-5", "A-6", "A-7".
            var i = startingNumber;
            foreach (var item in collection)
            {
                var numberToUse = $"{prefix}{delimeter}{i}";
                // The update runs before the pair is recorded, so if updateAction throws, earlier
                // items are already renamed and no list is returned.
                updateAction(item, numberToUse);
                result.Add((item, numberToUse));
                i++;
            }
            return result;
        }

        /// <summary>
        /// Splits the <paramref name="itemsToSplit"/> at each element in the list that meets the <paramref name="splitCriteria"/>.
        /// Each splitter ends the collection before it and, when <paramref name="includeSplittingElement"/> is true, also begins the next one.
        /// </summary>
        internal static List<List<T>> SplitBy<T>(
            this IEnumerable<T> itemsToSplit,
            Func<T, bool> splitCriteria,
            bool includeSplittingElement = true)
        {
            // A List input is reused as is, so the no-splitter result below hands back the
            // caller's own list instance rather than a copy.
            var itemsToSplitAsList = itemsToSplit is List<T> asList ? asList : itemsToSplit.ToList();
            // Captures each splitter together with its position so the slices below can be cut by
            // index.
            var indexOfSplitters = itemsToSplitAsList.Select((element, elementIndex) => (element, elementIndex))
                .Where(x => splitCriteria(x.element))
                .ToList();
            // With no splitter the whole input comes back as a single chunk; an empty input gives
            // one empty chunk.
            if (indexOfSplitters.Count == 0)
            {
                return new List<List<T>>() { itemsToSplitAsList };
            }

            var result = new List<List<T>>();
            var splittingElementDataStart = indexOfSplitters.First();
            // Elements ahead of the first splitter form a leading chunk; when the first element is
            // itself a splitter there is nothing ahead of it.
            if (splittingElementDataStart.elementIndex != 0)
            {
                // Take(index + 1) keeps the first splitter at the end of this leading chunk, so
                // for [a, b, S, c] this chunk is [a, b, S].
                var elementsAfterFirstSplitter = itemsToSplitAsList.Take(splittingElementDataStart.elementIndex + 1).ToList();
                result.Add(elementsAfterFirstSplitter);
            }

            var splittingElementDataEnd = indexOfSplitters.Last();
            // Chunks between consecutive splitters are only cut when there are at least two
            // splitters.
            if (indexOfSplitters.Count > 1)
            {
                foreach (var (element, splittingElementIndex, indexOfSplitter) in indexOfSplitters.Select(
                    (x, splitterIndex) => (x.Item1, x.Item2, splitterIndex)))
                {
                    // The last splitter has no following splitter to pair with; its tail is
                    // handled after the loop.
                    if (indexOfSplitter + 1 >= indexOfSplitters.Count) // if we're at the last spliiter, we are done since we've handled the first and last splitter already
                    {
                        break;
                    }

                    // at this point, we have (possibly) at least 3 splitters (including the first & last already checked), and we need to split between the current splitter and the next splitter
                    var nextSplitterInfo = indexOfSplitters[indexOfSplitter + 1];
                    // When includeSplittingElement is false the chunk starts just past the
                    // splitter.
                    var indexToStart = includeSplittingElement ? splittingElementIndex : splittingElementIndex + 1;
                    // The length runs from the start index to the next splitter inclusive, so
                    // the next splitter also ends this chunk; with splitters at 2 and 5,
                    // elements 2 through 5 are taken, or 3 through 5 when
                    // includeSplittingElement is false.
                    var elementsBetweenSplitters = itemsToSplitAsList.Skip(indexToStart).Take(nextSplitterInfo.elementIndex - indexToStart + 1).ToList();
                    result.Add(elementsBetweenSplitters);
                }
            }

            // Only a splitter that is not the final element leaves a tail to collect.
            if (splittingElementDataEnd.elementIndex != itemsToSplitAsList.Count - 1)
            {
                var indexToStart = includeSplittingElement ? splittingElementDataEnd.elementIndex : splittingElementDataEnd.elementIndex + 1;
                // Take asks for two more elements than remain after the last splitter; Skip/Take
                // stop at the end of the list, so the tail simply runs to the last element.
                var elementsAfterLastSplitter = itemsToSplitAsList.Skip(indexToStart).Take(itemsToSplitAsList.Count - splittingElementDataEnd.elementIndex + 1).ToList();
                result.Add(elementsAfterLastSplitter);
            }

            return result;
        }


        /// <summary>
        /// Splits a <see cref="List{T}"/> by a max number of elements <paramref name="maxCount"/>.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="objects"></param>
        /// <param name="maxCount"></param>
        /// <returns></returns>
        internal static IEnumerable<List<T>> SplitByMaxCount<T>(this List<T> objects, int maxCount = 100)
        {
            // Steps by maxCount; a maxCount of zero or less never advances i, so it must be
            // positive for a non-empty list.
            for (int i = 0; i < objects.Count; i += maxCount)
            {
                // The last range is shortened to what is left: 250 items with maxCount 100 give
                // ranges of 100, 100 and 50.
                yield return objects.GetRange(i, Math.Min(maxCount, objects.Count - i));
            }
        }

        /// <summary>
        /// Splits the given <paramref name="objects"/> <see cref="Dictionary{T, T2}"/> into smaller <see langword="list"/>s 
        /// each with a <see langword="max"/> count of <paramref name="maxCount"/>.
        /// </summary>
        internal static IEnumerable<Dictionary<T, T2>> SplitByMaxCount<T, T2>(this Dictionary<T, T2> objects, int maxCount = 100)
        {
            var temp = new List<Dictionary<T, T2>>();
            Dictionary<T, T2> currObj = null;

            foreach (var commandObject in objects)
            {
                // The first chunk is created lazily so an empty dictionary yields no chunks at
                // all.
                currObj ??= new Dictionary<T, T2>();
                // A chunk is flushed only when the next pair would exceed maxCount, so every chunk
                // holds at most maxCount pairs when maxCount is positive.
                if (currObj.Count >= maxCount)
                {
                    temp.Add(currObj);
                    currObj = new Dictionary<T, T2>();
                }

                currObj.Add(commandObject.Key, commandObject.Value);
            }

            // The final partial chunk is still pending after the loop and must be added here.
            if (currObj?.Count > 0)
            {
                temp.Add(currObj);
            }
            return temp;
        }

        /// <summary>
        /// Splits the given <paramref name="list"/> into <paramref name="newListCount"/> <see cref="List{T}"/>s.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list">The list to split. Cannot be <see langword="null" />.</param>
        /// <param name="newListCount">The new list count.</param>
        /// <returns>The split <see cref="List{T}"/>.</returns>
        public static List<List<T>> SplitEvenly<T>(this List<T> list,int newListCount)
        {
            // Counts below one are treated as one, which returns the original list instance
            // uncopied.
            newListCount = Math.Max(newListCount, 1);
            if (newListCount == 1)
            {
                return new List<List<T>>() { list };
            }
            var size = list.Count();
            // Rounding up keeps the number of chunks at or below newListCount: 10 items into 3
            // lists gives a size of 4 and chunks of 4, 4 and 2.
            var fileSizeToSplit = (int)Math.Ceiling((double)size / newListCount);
            var result = new List<List<T>>();
            // With few items there can be fewer chunks than asked for: 2 items into 3 lists give
            // two chunks of 1; an empty list gives no chunks.
            for (var i = 0; i < size; i += fileSizeToSplit)
            {
                var count = Math.Min(fileSizeToSplit, size - i);
                result.Add(list.GetRange(i, count));
            }
            return result;
        }

        /// <summary>
        /// Converts the given <see cref="IEnumerable{T}"/> into a list. If <paramref name="enumerable"/> is a <see cref="List{T}"/>, it will not be converted.
        /// Else, the <see cref="Enumerable.ToList{TSource}(IEnumerable{TSource})"/> will be called.
        /// <para>This makes it so that references to <paramref name="enumerable"/> can be tracked, as <see cref="List{T}"/>, unlike <see cref="IEnumerable{T}"/>,
        /// is a Reference Type.</para>
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="enumerable"></param>
        /// <returns></returns>
        public static List<T> AsList<T>(this IEnumerable<T> enumerable) => enumerable as List<T> ?? enumerable.ToList();

        /// <summary>
        /// True when the collection is null or has no items.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> collection)
        {
            return collection == null || !collection.Any();
        }

        /// <summary>
        /// Runs <paramref name="action"/> on each item, in order.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> collection, Action<T> action)
        {
            foreach (var item in collection)
            {
                action(item);
            }
        }

        /// <summary>
        /// Runs <paramref name="action"/> on each item, in order, with the item's index (from 0).
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> collection, Action<T, int> action)
        {
            var index = 0;
            foreach (var item in collection)
            {
                action(item, index++);
            }
        }

        /// <summary>
        /// The items that are not null.
        /// </summary>
        internal static IEnumerable<T> WhereNotNull<T>(this IEnumerable<T> items) where T : class => items.Where(x => x != null);

        /// <summary>
        /// Moves an element from one index of the given <see cref="IList"/> 
        /// to another, inclusive.
        /// </summary>
        /// <param name="list">The list to move the item within.</param>
        /// <param name="oldIndex">The starting index, containing the item to move.</param>
        /// <param name="newIndex">The intended index of the item.</param>
        internal static void Move(this IList list, int oldIndex, int newIndex)
        {
            // A negative index, as an IndexOf miss would give, is treated as nothing to move.
            if (oldIndex < 0)
            {
                return;
            }
            var movethis = list[oldIndex];
            // Null entries are left in place.
            if (movethis == null)
            {
                return;
            }
            list.RemoveAt(oldIndex);
            // After RemoveAt, every slot past oldIndex has shifted down by one, so a forward
            // target is decremented: moving index 1 to 4 in six items inserts at 3.
            if (newIndex > oldIndex)
            {
                newIndex--;
            }
            // Insert throws if newIndex is past the end of the now shorter list.
            list.Insert(newIndex, movethis);
        }

        /// <summary>
        /// <para>Without modification, the <see cref="Move"/> function will Insert the Item
        /// at <paramref name="newIndex"/> when calling the function,
        /// though the index will shift if the item was moved on an incremental basis,
        /// meaning the new index will be off by +1 when trying to move the list multiple times.</para>
        /// <para>This function looks to remove that +1 tally, which is exclusive to ObservableCollections,
        /// because of how they save the NewStartingIndex/OldStartingIndex.</para>
        /// <para>Ugh!</para>
        /// </summary>
        /// <param name="list">The list to move the item within.</param>
        /// <param name="oldIndex">The starting index, containing the item to move.</param>
        /// <param name="newIndex">The intended index of the item.</param>
        internal static void Move_ForCollection(this IList list, int oldIndex, int newIndex)
        {
            if (oldIndex < 0)
            {
                return;
            }
            var movethis = list[oldIndex];
            if (movethis == null)
            {
                return;
            }
            // Unlike Move, no adjustment is made after removal, so newIndex is used as the final
            // position in the shortened list.
            list.RemoveAt(oldIndex);
            list.Insert(newIndex, movethis);
        }

        /// <summary>
        /// Moves an element from one index of the given <see cref="IList{T}"/> 
        /// to another, inclusive.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list">The list to move the item within.</param>
        /// <param name="oldIndex">The starting index, containing the item to move.</param>
        /// <param name="newIndex">The intended index of the item.</param>
        internal static void Move<T>(this IList<T> list, int oldIndex, int newIndex)
        {
            // Only lists that also implement the non-generic IList can be moved; anything else is
            // left unchanged without notice.
            if (list is not IList move)
            {
                return;
            }
            Move(move, oldIndex, newIndex);
        }

        /// <summary>
        /// Moves an element <paramref name="item"/> from one index of the given
        /// <see cref="IList{T}"/> 
        /// to another <paramref name="newIndex"/>, inclusive.
        /// </summary>
        /// <typeparam name="T">The type of the item to move within <paramref name="list"/>.</typeparam>
        /// <param name="list">The list with <paramref name="item"/> to move.</param>
        /// <param name="item">The item to move.</param>
        /// <param name="newIndex">The new index of the item.</param>
        internal static void Move<T>(this IList<T> list, T item, int newIndex)
        {
            if (item is null)
            {
                return;
            }
            // Counts duplicates only to warn about them; Equals is called on each element, so a
            // null element in the list throws here.
            var count = list.Count(x => x.Equals(item));
            if (count > 1)
            {
                var message = $"{count} matched items found in list, " +
                    $"but only first instance will be moved. " +
                    $"This may cause unpredictable results...";
                Log.Instance.Debug(message);
            }
            // IndexOf returns the first match, so only that instance moves when duplicates exist.
            var oldIndex = list.IndexOf(item);
            if (oldIndex < 0)
            {
                return;
            }
            if (list is not IList move)
            {
                return;
            }
            Move(move, oldIndex, newIndex);
        }

        /// <summary>
        /// Adds all the elements of the specified collection to the end of the <see cref="ObservableCollection{T}"/>,
        /// if the collection is not <see langword="null" /> and <paramref name="itemsToAdd"/> is not <see langword="null" />.
        /// </summary>
        /// <typeparam name="T">Type of each Observable Collection entry</typeparam>
        /// <param name="collection">The observable collection.</param>
        /// <param name="itemsToAdd">The items to add.</param>
        internal static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> itemsToAdd)
        {
            // ReSharper disable once InvertIf
            if (itemsToAdd?.Any() != true || collection == null)
            {
                // Null or empty input, or a null target, is a silent no-op.
                return;
            }

            foreach (var itemToAdd in itemsToAdd)
            {
                // Items are added one at a time, so subscribers receive one CollectionChanged
                // event per item.
                collection.Add(itemToAdd);
            }
        }

        /// <summary>
        /// Updates the given <paramref name="baseList"/> when the given
        /// <paramref name="observedCollection"/> has changed.
        /// <remarks>
        /// In WPF, editing an ObservableCollection or passing a new 
        /// ObservableCollection to the UI will generate a 'CollectionChanged'
        /// event, which can be captured and acted on by calling this method when such
        /// an event occurs.
        /// </remarks>
        /// </summary>
        /// <typeparam name="T">The type of each element in <paramref name="baseList"/></typeparam>
        /// <param name="e">The NotifyCollectionChangedEventArgs from <see cref="ObservableCollection{T}.CollectionChanged"/></param>
        /// <param name="baseList">The List to sync with the ObservableCollection</param>
        /// <param name="observedCollection">The ObservableCollection to be observed.</param>
        internal static void UpdateFromObservableCollectionEvent<T>(this IList<T> baseList, NotifyCollectionChangedEventArgs e, ObservableCollection<T> observedCollection)
        {
            // Reset clears the base list and then falls through, so any items carried in the event
            // are still processed below.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                baseList.Clear();
            }
            if (e.Action == NotifyCollectionChangedAction.Move)
            {
                // The observable collection reports NewStartingIndex as the final position, so
                // the base list inserts at that index after removal without any adjustment.
                (baseList as IList)?.Move_ForCollection(e.OldStartingIndex, e.NewStartingIndex);
                return;
            }
            else
            {
                //Remove Old Items
                if (e.OldItems != null)
                {
                    // Remove deletes the first equal item, so with duplicates it may not be the
                    // instance that was removed from the observed collection.
                    foreach (var item in e.OldItems.OfType<T>())
                    {
                        baseList.Remove(item);
                    }
                }

                //Add NewItems
                if (e.NewItems != null)
                {
                    foreach (var newItem in e.NewItems.OfType<T>())
                    {
                        // The insert position is read from the observed collection after the
                        // change, so the base list must already match it up to that point or the
                        // index is out of range.
                        baseList.Insert(observedCollection.IndexOf(newItem), newItem);
                    }
                }
            }
        }

        /// <summary>
        /// Returns an intersection of collections from the provided collection.
        /// </summary>
        /// <typeparam name="T">The type of data poised within each collection.</typeparam>
        /// <param name="collection">The collection of collections to intersect.</param>
        /// <returns>A new <see cref="IEnumerable{T}"/> with the elements that appear in all collections.</returns>
        internal static IEnumerable<T> Intersect<T>(this IEnumerable<IEnumerable<T>> collection)
        {
            return collection.Intersect(x => x);
        }

        /// <summary>
        /// Returns an intersection of collections from the provided collection, .
        /// </summary>
        /// <typeparam name="T">The type of data poised within each collection.</typeparam>
        /// <typeparam name="TResult">The type of data poised within each collection to produce the selected <see cref="IEnumerable{T}"/>.</typeparam>
        /// <param name="collection">The collection of collections to intersect.</param>
        /// <param name="selector">The selector function for selecting the <see cref="IEnumerable{T}"/> within a single <typeparamref name="T"/>.</param>
        /// <returns>A new <see cref="IEnumerable{T}"/> with the elements that appear in all collections.</returns>
        internal static IEnumerable<TResult> Intersect<T, TResult>(this IEnumerable<T> collection, Func<T, IEnumerable<TResult>> selector)
        {
            // An empty outer collection, a missing selector or a null first inner sequence all
            // give an empty result.
            if (collection == null || !collection.Any() || selector == null || selector(collection.FirstOrDefault()) == null)
            {
                return new List<TResult>();
            }
            // The first inner sequence seeds a set, which removes duplicates; each later sequence
            // narrows it in place.
            return collection.Skip(1).Aggregate(new HashSet<TResult>(selector(collection.First())), (aggregation, currentItem) =>
            {
                var itemToIntersectWith = selector(currentItem);
                if (itemToIntersectWith == null)
                {
                    // A null inner sequence empties the intersection, and every later
                    // IntersectWith keeps it empty.
                    return new HashSet<TResult>();
                }
                aggregation.IntersectWith(itemToIntersectWith);
                return aggregation;
            });
        }

        /// <summary>
        /// Syncs the given <paramref name="observed"/> with the provided <paramref name="baseList">base list</paramref>.
        /// </summary>
        /// <typeparam name="T">The type of the items in the <paramref name="observed">observed list</paramref>
        /// and the provided <paramref name="baseList">base list</paramref>.</typeparam>
        /// <param name="observed">The list being observed.</param>
        /// <param name="baseList">The list to sync with <paramref name="observed"/>.</param>
        internal static void SyncWith<T>(this ObservableCollection<T> observed, IList<T> baseList)
        {
            // Each call adds another handler; subscribing twice applies every change twice to the
            // base list.
            observed.CollectionChanged += (_, e) => observed.SyncWith(baseList, e, x => x);
        }

        /// <summary>
        /// Syncs the given <paramref name="observed"/> with the provided <paramref name="baseList">base list</paramref>.
        /// </summary>
        /// <typeparam name="T">The type of the items in the <paramref name="observed">observed list</paramref>.</typeparam>
        /// <typeparam name="TSynced">The type of the items in the provided <paramref name="baseList">base list</paramref>.</typeparam>
        /// <param name="observed">The list being observed.</param>
        /// <param name="baseList">The list to sync with <paramref name="observed"/>.</param>
        /// <param name="convertToSyncedType">A function to convert from <typeparamref name="T"/> to <typeparamref name="TSynced"/>.</param>
        internal static void SyncWith<T, TSynced>(this ObservableCollection<T> observed, IList<TSynced> baseList, Func<T, TSynced> convertToSyncedType)
        {
            observed.CollectionChanged += (_, e) => observed.SyncWith(baseList, e, convertToSyncedType);
        }

        /// <summary>
        /// Syncs the given <paramref name="observed"/> with the provided <paramref name="baseList">base list</paramref>.
        /// </summary>
        /// <typeparam name="T">The type of the items in the <paramref name="observed">observed list</paramref>.</typeparam>
        /// <typeparam name="TSynced">The type of the items in the provided <paramref name="baseList">base list</paramref>.</typeparam>
        /// <param name="observed">The list being observed.</param>
        /// <param name="baseList">The list to sync with <paramref name="observed"/>.</param>
        /// <param name="e"></param>
        /// <param name="convertToSyncedType">A function to convert from <typeparamref name="T"/> to <typeparamref name="TSynced"/>.</param>
        internal static void SyncWith<T, TSynced>(this ObservableCollection<T> observed, IList<TSynced> baseList, NotifyCollectionChangedEventArgs e, Func<T, TSynced> convertToSyncedType)
        {
            // Unlike UpdateFromObservableCollectionEvent, Reset returns nothing else and only
            // clears.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                baseList.Clear();
            }
            else if (e.Action == NotifyCollectionChangedAction.Move)
            {
                baseList.Move(e.OldStartingIndex, e.NewStartingIndex);
                return;
            }
            else
            {
                //Remove Old Items
                if (e.OldItems != null)
                {
                    // Converted items are compared by equality, so the converter must produce
                    // values equal to those already in the base list for Remove to find them.
                    e.OldItems.OfType<T>()
                        .Select(x => convertToSyncedType(x))
                        .OfType<TSynced>()
                        .ToList()
                        .ForEach(x => baseList.Remove(x));
                }

                //Add NewItems
                if (e.NewItems != null)
                {
                    e.NewItems.OfType<T>()
                        .Select(x => convertToSyncedType(x))
                        .OfType<TSynced>()
                        .ToList()
                        .ForEach(x => baseList.Insert(e.NewStartingIndex, x));
                }
            }
        }

        /// <summary>
        /// Returns the union of two <paramref name="set"/>, regardless of whether either are null.
        /// </summary>
        internal static IEnumerable<T> UnionNullSafe<T>(this IEnumerable<T> set, IEnumerable<T> other)
        {
            if (set == null && other == null)
            {
                return new List<T>();
            }

            if (set == null)
            {
                // When only one side is null the other is returned as is, with any duplicates it
                // contains.
                return other;
            }

            if (other == null)
            {
                return set;
            }

            // Union drops duplicates from both sides.
            return set.Union(other);
        }

        /// <summary>
        /// Objectively, <see cref="System.Collections.Generic.IDictionary{TKey, TValue}"/> allows you to add
        /// key-value pairs where the value is a <see cref="List{TElement}"/>. However, if you've already added a key
        /// (where <paramref name="key"/> was added as-is the first time in the dictionary) such that it exists
        /// in the <paramref name="dictionary"/>, this will correctly append the new elements to the dictionary.
        /// <para>Otherwise, this will instead generate a new key, and add <paramref name="elements"/> to the list for the added key.</para>
        /// <example>
        /// Objectively:
        /// <code>
        /// var dictionary = new Dictionary&lt;int, List&lt;int&gt;&gt;();
        /// var kvp = dictionary.First(); //Returns 1 and the List {1, 2, 3}
        /// var nums = new List&lt;int&gt;() { 4, 5, 6 };
        /// dictionary.AddRange(kvp.Key, nums);
        /// //Dictionary kvp.Value for key 1 = {1, 2, 3, 4, 5, 6}
        /// </code>
        /// In Visual Studio, defining a <see cref="Dictionary{TKey, TValue}"/> of lists <code>var dictionary = new Dictionary&lt;int, List&lt;int&gt;&gt;();</code>
        /// <p>This then would add a key 1, and a list containing 1 with the above code.</p>
        /// Ignoring this limitation. Then:
        /// <code>dictionary.AddRange(2, nums);</code> (key = 2)
        /// <p>This would retain the old key kvp (1, {1}), and create a new key-value pair (2 {4, 5, 6})
        /// whereas AddRange() would recognize 1 and append {4, 5, 6} to the dictionary.</p>
        /// </example>
        /// </summary>
        /// <typeparam name="TKey">The key type.</typeparam>
        /// <typeparam name="TElement">The value type.</typeparam>
        /// <param name="dictionary">The dictionary to add the element to.</param>
        /// <param name="key">The key to add (or use to find existing elements in <paramref name="dictionary"/>).</param>
        /// <param name="elements">The element to add to the list at key value <paramref name="key"/>.</param>
        internal static void AddRange<TKey, TElement>(this Dictionary<TKey, List<TElement>> dictionary, TKey key, IEnumerable<TElement> elements)
        {
            if (dictionary == null)
            {
                return;
            }
            // Count() enumerates the whole sequence once before it is used again below.
            if (elements == null || elements.Count() <= 0)
            {
                return;
            }
            // Dictionary keys cannot be null, so a null key is ignored instead of throwing.
            if (key is null)
            {
                return;
            }
            if (dictionary.ContainsKey(key)) //If the dictionary already has a list for key 'key', append the new elements to the list.
            {
                dictionary[key].AddRange(elements);
                return;
            }
            // A List argument is stored by reference, so later changes through either reference
            // affect the other, and later AddRange calls append to the caller's list.
            dictionary[key] = elements as List<TElement> ?? elements.ToList(); //If the dictionary doesn't have a list for key 'key', add the new elements in a new Dictionary, <TKey, List<TElement>>.
        }

    }
}
