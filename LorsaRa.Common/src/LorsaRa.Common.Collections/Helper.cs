using System.Collections;
using System.Globalization;

namespace LorsaRa.Common.Collections
{
    /// <summary>
    /// Collection helpers, multi-culture helpers and the dynamic-property accessors of
    /// <see cref="IHaveDynamicProperties"/> owners.
    /// </summary>
    public static class Helper
    {
        #region Collections

        /// <summary>True when the collection is null or holds no item.</summary>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> items)
        {
            return items == null || !items.Any();
        }

        /// <summary>True when the collection is null or holds no item.</summary>
        public static bool IsNullOrEmpty(this IEnumerable items)
        {
            return items == null || !items.GetEnumerator().MoveNext();
        }

        /// <summary>True when the collection holds no item.</summary>
        public static bool IsEmpty<T>(this IEnumerable<T> items) => !items.Any();

        /// <summary>Adds <paramref name="item"/> unless the collection holds it already.</summary>
        public static bool AddNotContained<T>(this ICollection<T> collection, T item)
        {
            if (collection.Contains(item))
            {
                return false;
            }
            collection.Add(item);
            return true;
        }

        /// <summary>Adds each of <paramref name="items"/> the collection does not hold yet.</summary>
        public static void AddNotContained<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            if (items == null)
            {
                return;
            }
            foreach (T item in items.ToArray())
            {
                AddNotContained(collection, item);
            }
        }

        /// <summary>Adds <paramref name="item"/> unless it is null.</summary>
        public static bool AddNotNull<T>(this ICollection<T> collection, T item)
        {
            if (item is null)
            {
                return false;
            }
            collection.Add(item);
            return true;
        }

        /// <summary>Adds each of <paramref name="items"/>.</summary>
        public static void Add<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            if (items == null)
            {
                return;
            }
            foreach (T item in items.ToArray())
            {
                collection.Add(item);
            }
        }

        /// <summary>Adds each of <paramref name="items"/> to a non-generic list.</summary>
        public static void AddItems(IList collection, IEnumerable items)
        {
            if (items == null)
            {
                return;
            }
            foreach (object item in items.Cast<object>().ToArray())
            {
                collection.Add(item);
            }
        }

        /// <summary>Removes the items <paramref name="predicate"/> accepts; returns how many.</summary>
        public static int Remove<T>(this ICollection<T> collection, Func<T, bool> predicate)
        {
            var remove = collection.Where(predicate).ToArray();
            foreach (T item in remove)
            {
                collection.Remove(item);
            }
            return remove.Length;
        }

        /// <summary>Removes each of <paramref name="items"/>; returns how many were removed.</summary>
        public static int Remove<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            int removed = 0;
            foreach (T item in items?.ToArray() ?? Array.Empty<T>())
            {
                if (collection.Remove(item))
                {
                    removed++;
                }
            }
            return removed;
        }

        /// <summary>Removes the items of a non-generic list that <paramref name="predicate"/> accepts.</summary>
        public static int Remove(IList collection, Func<object, bool> predicate)
        {
            var remove = collection.Cast<object>().Where(predicate).ToArray();
            foreach (object item in remove)
            {
                collection.Remove(item);
            }
            return remove.Length;
        }

        /// <summary>The items without <paramref name="items"/>.</summary>
        public static IEnumerable<T> Except<T>(this IEnumerable<T> source, params T[] items)
        {
            return source.Where(i => !items.Contains(i));
        }

        /// <summary>The items that are not null.</summary>
        public static IEnumerable<T> NonNull<T>(this IEnumerable<T> items)
        {
            return items.Where(i => i != null);
        }

        /// <summary>The items followed by <paramref name="items"/>.</summary>
        public static IEnumerable<T> Concat<T>(this IEnumerable<T> source, params T[] items)
        {
            return (source ?? Enumerable.Empty<T>()).Concat((IEnumerable<T>)items ?? Enumerable.Empty<T>());
        }

        /// <summary>Both sequences one after the other; a null sequence counts as empty.</summary>
        public static IEnumerable<T> Concat<T>(IEnumerable<T> first, IEnumerable<T> second)
        {
            return (first ?? Enumerable.Empty<T>()).Concat(second ?? Enumerable.Empty<T>());
        }

        /// <summary>True when the sequence holds <paramref name="item"/> (by <paramref name="comparer"/> or the default one).</summary>
        public static bool Contains<T>(IEnumerable<T> items, T item, IEqualityComparer<T> comparer)
        {
            return items != null && items.Contains(item, comparer ?? EqualityComparer<T>.Default);
        }

        /// <summary>The value stored under <paramref name="key"/>, or <paramref name="defaultValue"/> when there is none.</summary>
        public static TValue Value<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default)
        {
            return key != null && dictionary.TryGetValue(key, out TValue value) ? value : defaultValue;
        }

        /// <summary>The first item, or <paramref name="defaultValue"/> when there is none.</summary>
        public static T FirstOrDefault<T>(IEnumerable items, T defaultValue)
        {
            if (items != null)
            {
                foreach (object item in items)
                {
                    return (T)item;
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Index of the first item <paramref name="predicate"/> accepts (of the last one with
        /// <paramref name="inverseSearch"/>); -1, or an exception when
        /// <paramref name="throwOnNotFound"/> is set, when none does.
        /// </summary>
        public static int IndexOf<T>(this IEnumerable<T> items, Func<T, bool> predicate, bool inverseSearch = false, bool throwOnNotFound = false)
        {
            int index = 0;
            int found = -1;
            foreach (T item in items)
            {
                if (predicate(item))
                {
                    found = index;
                    if (!inverseSearch)
                    {
                        break;
                    }
                }
                index++;
            }
            if (found < 0 && throwOnNotFound)
            {
                throw new InvalidOperationException("No item matches the predicate.");
            }
            return found;
        }

        /// <summary>The indexes of the items <paramref name="predicate"/> accepts.</summary>
        public static IEnumerable<int> IndexesOf<T>(this IEnumerable<T> items, Func<T, bool> predicate)
        {
            int index = 0;
            foreach (T item in items)
            {
                if (predicate(item))
                {
                    yield return index;
                }
                index++;
            }
        }

        /// <summary>Swaps the items at two indexes.</summary>
        public static void Swap<T>(this IList<T> list, int index1, int index2)
        {
            (list[index1], list[index2]) = (list[index2], list[index1]);
        }

        /// <summary>Moves the item at <paramref name="oldIndex"/> to <paramref name="newIndex"/>.</summary>
        public static void Move(this IList list, int oldIndex, int newIndex)
        {
            object item = list[oldIndex];
            list.RemoveAt(oldIndex);
            list.Insert(newIndex, item);
        }

        /// <summary>The lines joined into one text, one line each.</summary>
        public static string ToText(this IEnumerable<string> lines) => lines == null ? null : string.Join(Environment.NewLine, lines);

        /// <summary>
        /// The texts that <paramref name="selector"/> makes of the items (their own text when null)
        /// joined with <paramref name="separator"/>.
        /// </summary>
        public static string ToText<T>(this IEnumerable<T> items, Func<T, string> selector, string separator) => items == null ? null : string.Join(separator, items.Select(i => selector != null ? selector(i) : i?.ToString()));

        /// <summary>Replaces each item by what <paramref name="transform"/> makes of it.</summary>
        public static void Transform<T>(IList<T> list, Func<T, T> transform)
        {
            for (int i = 0; i < list.Count; i++)
            {
                list[i] = transform(list[i]);
            }
        }

        /// <summary>The integers from <paramref name="from"/> to <paramref name="to"/>, both included.</summary>
        public static IEnumerable<int> GenerateIndices(int from, int to)
        {
            for (int i = from; i <= to; i++)
            {
                yield return i;
            }
        }

        /// <summary>Adds the items to <paramref name="target"/>.</summary>
        public static void CopyTo<T>(this IEnumerable<T> source, ICollection<T> target)
        {
            foreach (T item in source)
            {
                target.Add(item);
            }
        }

        /// <summary>The value as a sequence of one item.</summary>
        public static IEnumerable<T> ToEnumerable<T>(this T item)
        {
            yield return item;
        }

        /// <summary>A new list with the same items (not cloned).</summary>
        public static List<T> CloneOnlyList<T>(this IEnumerable<T> items) => new List<T>(items);

        /// <summary>A new list with a clone of each item.</summary>
        public static List<T> Clone<T>(this IEnumerable<T> items)
        {
            return items?.Select(i => Common.Helper.CloneOrDefault(i)).ToList();
        }

        /// <summary>
        /// True when both sequences hold equal items (by <paramref name="equals"/>); in the same
        /// order when <paramref name="orderMatters"/> is set.
        /// </summary>
        public static bool AreEqual<T>(IEnumerable<T> first, IEnumerable<T> second, Func<T, T, bool> equals, bool orderMatters)
        {
            if (ReferenceEquals(first, second))
            {
                return true;
            }
            if (first == null || second == null)
            {
                return false;
            }
            var a = first.ToList();
            var b = second.ToList();
            if (a.Count != b.Count)
            {
                return false;
            }
            if (orderMatters)
            {
                return a.Zip(b, equals).All(x => x);
            }
            foreach (T item in a)
            {
                int index = b.FindIndex(x => equals(item, x));
                if (index < 0)
                {
                    return false;
                }
                b.RemoveAt(index);
            }
            return true;
        }

        /// <summary>Removes the items from <paramref name="index"/> to the end of the list.</summary>
        public static void RemoveToEnd<T>(this IList<T> list, int index)
        {
            for (int i = list.Count - 1; i >= index; i--)
            {
                list.RemoveAt(i);
            }
        }

        /// <summary>All the children of the item and theirs, depth first, without the item.</summary>
        public static IEnumerable<T> AllChildren<T>(this IChildren<T> item)
            where T : IChildren<T>
        {
            return item?.Children == null ? Enumerable.Empty<T>() : item.Children.SelectMany(child => ThisAndAllChildren(child));
        }

        /// <summary>The item and all its children, depth first.</summary>
        public static IEnumerable<T> ThisAndAllChildren<T>(this T item)
            where T : IChildren<T>
        {
            yield return item;
            if (item?.Children == null)
            {
                yield break;
            }
            foreach (T child in item.Children)
            {
                foreach (T descendant in ThisAndAllChildren(child))
                {
                    yield return descendant;
                }
            }
        }

        #endregion

        #region Multi-culture values

        /// <summary>The value for the current UI culture, or the default when the multi-culture value is null.</summary>
        public static T CurrentOrDefault<T>(this IMultiCulture<T> value)
        {
            return value == null ? default : value.Current;
        }

        /// <summary>
        /// True when both texts are null, or are equal in the invariant and in the current culture.
        /// </summary>
        public static bool MultiCultureStringEquals(this IMultiCulture<string> a, IMultiCulture<string> b)
        {
            if (a == null || b == null)
            {
                return a == null && b == null;
            }
            return string.Equals(a.Value, b.Value) && string.Equals(a.Current, b.Current);
        }

        /// <summary>The value as a multi-culture value that is the same in every culture.</summary>
        public static InvariantValue<T> Invariant<T>(this T value) => new InvariantValue<T>(value);

        /// <summary>
        /// A multi-culture text formatted from <paramref name="format"/> and the values of
        /// <paramref name="arguments"/> in each asked culture.
        /// </summary>
        public static IMultiCulture<string> MultiCultureFormat(string format, params object[] arguments)
        {
            return new FormattedMultiCulture(format, arguments);
        }

        private sealed class FormattedMultiCulture : IMultiCulture<string>
        {
            private readonly string _format;
            private readonly object[] _arguments;

            public FormattedMultiCulture(string format, object[] arguments)
            {
                _format = format;
                _arguments = arguments ?? Array.Empty<object>();
            }

            public string Current => GetValue(CultureInfo.CurrentUICulture);

            public string Value => GetValue(CultureInfo.InvariantCulture);

            public string GetValue(CultureInfo culture)
            {
                return string.Format(culture, _format, _arguments.Select(a => a is IMultiCulture<string> m ? m.GetValue(culture) : a).ToArray());
            }

            public bool HasValue(CultureInfo culture) => true;

            public override string ToString() => Current;
        }

        #endregion

        #region Dynamic properties

        /// <summary>The value of <paramref name="property"/> on the owner.</summary>
        public static T Value<T>(this IHaveDynamicProperties owner, DynamicProperty property)
        {
            ValidationHelper.ValidateNonNullArgument(owner, nameof(owner));
            return owner.DP.Value<T>(property);
        }

        /// <summary>The value of <paramref name="property"/> on the owner, typed at run time (for calls without a type argument).</summary>
        public static dynamic Value(this IHaveDynamicProperties owner, DynamicProperty property)
        {
            ValidationHelper.ValidateNonNullArgument(owner, nameof(owner));
            return owner.DP.GetValue(property);
        }

        /// <summary>Sets the value of <paramref name="property"/> on the owner.</summary>
        public static void SetValue<T>(this IHaveDynamicProperties owner, DynamicProperty property, T value)
        {
            ValidationHelper.ValidateNonNullArgument(owner, nameof(owner));
            owner.DP.SetValue(property, value);
        }

        /// <summary>Sets the value of <paramref name="property"/> on the owner without reporting the change.</summary>
        public static void SetValueFast<T>(this IHaveDynamicProperties owner, DynamicProperty property, T value)
        {
            ValidationHelper.ValidateNonNullArgument(owner, nameof(owner));
            owner.DP.SetValueFast(property, value);
        }

        #endregion
    }
}
