using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace TSD.Util
{
    /// <summary>
    /// A BindingList that a DataGridView can sort by clicking a column header.
    /// </summary>
    public class MySortableBindingList<T> : BindingList<T>
    {
        private bool isSorted;
        private ListSortDirection sortDirection;
        private PropertyDescriptor sortProperty;

        protected override bool SupportsSortingCore { get { return true; } }
        protected override bool IsSortedCore { get { return isSorted; } }
        protected override ListSortDirection SortDirectionCore { get { return sortDirection; } }
        protected override PropertyDescriptor SortPropertyCore { get { return sortProperty; } }

        protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
        {
            // Only a List<T> underneath can be reordered in place. Any other wrapped list returns
            // unsorted, with no ListChanged raised and the sort state left as it was.
            List<T> items = Items as List<T>;
            if (items == null) return;
            // Comparer<object>.Default needs the column's values to be IComparable, and a column
            // mixing types throws. Nulls sort first. OrderBy keeps equal rows in their current
            // order.
            IOrderedEnumerable<T> sorted = direction == ListSortDirection.Ascending
                ? items.OrderBy(x => prop.GetValue(x), Comparer<object>.Default)
                : items.OrderByDescending(x => prop.GetValue(x), Comparer<object>.Default);
            List<T> result = sorted.ToList();
            items.Clear();
            items.AddRange(result);
            sortProperty = prop;
            sortDirection = direction;
            isSorted = true;
            // Reset makes a bound grid reread every row, because the items were replaced behind
            // its back.
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        /// <summary>
        /// The rows keep their sorted order; only the sort state is cleared.
        /// </summary>
        protected override void RemoveSortCore()
        {
            isSorted = false;
            sortProperty = null;
        }
    }
}
