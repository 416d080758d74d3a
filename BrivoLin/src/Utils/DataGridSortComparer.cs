/*
 * Sorts data grid rows by one named property. Each Compare reads that property from both rows by
 * reflection and passes the two values to the supplied comparer. The result is negated for
 * descending order, so a comparer result of 1 for values 5 and 3 becomes -1.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
namespace BrivoLin.Utils
{
    public class DataGridSortComparer : IComparer
    {
        #region Ctor.
        public DataGridSortComparer(IComparer comparer, ListSortDirection sortDirection, string propertyName)
        {
            this.comparer = comparer;
            this.sortDirection = sortDirection;
            this.propertyName = propertyName;
        }
        #endregion

        #region IComparer Methods  

        public int Compare(object x, object y)
        {
            // The PropertyInfo is looked up from the type of the first x compared and then reused,
            // so all rows are assumed to share that type.
            PropertyInfo propertyInfo = property ?? (property = x.GetType().GetProperty(propertyName));
            var valueX = propertyInfo.GetValue(x);
            var valueY = propertyInfo.GetValue(y);

            int compareResult = this.comparer.Compare(valueX, valueY);

            if (this.sortDirection == ListSortDirection.Descending)
            {
                compareResult = -compareResult;
            }

            return compareResult;
        }
        #endregion

        #region Data Members
        private readonly IComparer comparer;
        private readonly ListSortDirection sortDirection;
        private readonly string propertyName;
        private PropertyInfo property;
        #endregion
    }
}
