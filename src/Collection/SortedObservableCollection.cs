/*
 * Keeps an observable list in ascending order. After each add-type change notification it finds
 * every item's sorted position and applies one base move for the item displaced furthest. Sort and
 * SortDescending instead rebuild the inner list and raise a single Reset. Public Move and index
 * assignment throw, so the base.MoveItem call inside the notification handler is the only way
 * items get reordered.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using Semver;

namespace zenlavio.Collection
{
    public class SortedObservableCollection<T> : ObservableCollection<T> where T : System.IComparable<T>
    {
        /// <summary>
        /// Adapts T's own CompareTo to IComparer so that OrderBy can sort the items.
        /// </summary>
        private class Comparer : IComparer<T>
        {
            public static readonly Comparer Default = new Comparer();

            public int Compare(T x, T y)
            {
                return x.CompareTo(y);
            }
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);
            // Move is excluded so that the Move notification raised by base.MoveItem below does
            // not re-enter the reorder step.
            if (e.Action != NotifyCollectionChangedAction.Reset &&
                e.Action != NotifyCollectionChangedAction.Move &&
                e.Action != NotifyCollectionChangedAction.Remove)
            {
                // Pairs each item with its index, orders the pairs by value, and keeps only the
                // pairs whose index would change, furthest move first. Example: appending 2 to
                // [1,3,5] gives the pairs (3→1), (1→2) and (2→3), so (3,1) comes first.
                IEnumerable<(int OldIndex, int NewIndex)> outOfOrder = this
                    .Select((item, index) => (Item: item, Index: index))
                    .OrderBy(tuple => tuple.Item, Comparer.Default)
                    .Select((tuple, index) => (OldIndex: tuple.Index, NewIndex: index))
                    .Where(o => o.OldIndex != o.NewIndex)
                    .OrderByDescending(o => System.Math.Abs(o.OldIndex - o.NewIndex));

                using (IEnumerator<(int OldIndex, int NewIndex)> enumerator = outOfOrder.GetEnumerator())
                {
                    // Only that first pair is applied, which is enough for one newly added item;
                    // moving index 3 to index 1 turns [1,3,5,2] into [1,2,3,5].
                    if (enumerator.MoveNext())
                    {
                        base.MoveItem(enumerator.Current.OldIndex, enumerator.Current.NewIndex);
                    }
                }
            }
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            // lets disable ObservableCollection.MoveItem and just forget that we
            // ever saw it, dont even allow us to move the item right back
            throw new System.InvalidOperationException();
        }

        protected override void SetItem(int index, T item)
        {
            // disable ObservableCollection.SetItem as it messes previous
            // call to MoveItem
            throw new System.InvalidOperationException();
        }

        /// <summary>
        /// Sort using default comparer for T
        /// </summary>
        public virtual void Sort()
        {
            if (Items.Count <= 1)
            {
                return;
            }

            // Clearing and refilling Items, the inner list, raises no per-item notifications.
            List<T> list = Items.ToList();

            Items.Clear();

            list.Sort();

            foreach (T instance in list)
            {
                Items.Add(instance);
            }

            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Sort in descending order
        /// </summary>
        public bool SortDescending()
        {
            try
            {
                if (Items.Count <= 1)
                {
                    return false;
                }

                List<T> list = Items.ToList();

                // Items are read as strings and parsed as versions, with b compared before a, so
                // "1.10" sorts before "1.2". A non-string or unparsable item throws before Items
                // is cleared, so the collection stays unchanged and the method returns false.
                list.Sort((a, b) => SemVersion.CompareSortOrder(SemVersion.Parse(b as string, SemVersionStyles.OptionalMinorPatch), SemVersion.Parse(a as string, SemVersionStyles.OptionalMinorPatch)));

                Items.Clear();

                foreach (T instance in list)
                {
                    Items.Add(instance);
                }

                OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                return true;
            }
            catch (System.Exception) { return false; }
        }
    }
}
