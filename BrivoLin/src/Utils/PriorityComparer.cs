/*
 * Orders SimpleItemVM by Priority, reversed when descending: priorities 3 and 5 give -2 ascending,
 * placing 3 first, and 2 descending.
 */
namespace BrivoLin.Utils {
    using System.Collections.Generic;
    using ViewModels;

    public class PriorityComparer : IComparer<SimpleItemVM> {
        private readonly bool ascending = true;

        public PriorityComparer(bool isAscending) {
            ascending = isAscending;
        }

        public int Compare(SimpleItemVM a, SimpleItemVM b) {
            return ((ascending) ? 1 : -1) * (a.Priority - b.Priority);
        }
    }
}
