/*
 * ObservableCollection that adds many items with one Reset notification instead of one Add event
 * each: AddRange raises a flag that the OnCollectionChanged override checks, and collection-change
 * events are held back until the flag is cleared.
 */
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BrivoLin.Data
{
    public class RangeObservableCollection<T> : ObservableCollection<T>
    {
        private bool suppressNotification = false;

        public RangeObservableCollection(IEnumerable<T> enumerable)
            : base(enumerable)
        {
        }

        public RangeObservableCollection()
            : base()
        {
        }

        public void AddRange(IEnumerable<T> list)
        {
            if (list == null)
                throw new System.ArgumentNullException("list");

            try
            {
                this.suppressNotification = true;

                foreach (var item in list)
                    this.Add(item);
            }
            finally 
            {
                this.suppressNotification = false;
            }
                
            // Reset is raised even for an empty source; Count and indexer property changes still
            // fire per item because they do not go through this override.
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if(!this.suppressNotification)
                base.OnCollectionChanged(e);
        }
    }
}
