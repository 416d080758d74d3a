/*
 * Extends the WPF DataGrid with a cell lookup helper and attached properties.
 * AutoScrollToCurrentItem and MultiSelection subscribe or unsubscribe grid event handlers when
 * their value changes: the first scrolls to the selected view model, and the second copies
 * selection into IItemVM.IsSelected. Custom sorting pairs a per-column IComparer (CustomSorter)
 * with a grid-level switch (AllowCustomSort), which intercepts Sorting and installs a comparer on
 * the grid's ListCollectionView. The auto-scroll handlers share one static flag, so a click on one
 * grid can affect the next scroll on any grid using this class.
 */
using BrivoLin.ViewModels.Interfaces;

namespace BrivoLin.Utils {
    using System.Collections;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;


    public static class DataGridExtenders {
        /// <summary>
        /// Returns the cell for the row and a column (index) given.
        /// IMPORTANT:
        ///   The row must be visible (in case of virtualization, use DataGrid.ScrollIntoView(row)) before calling this method, 
        ///   in order for this method to work
        /// </summary>
        public static DataGridCell GetCell(this DataGrid grid, DataGridRow row, int columnIndex = 0) {
            if (row == null) {
                return null;
            }

            // The cells presenter is searched for in the row's visual tree; a row that has not
            // been templated yet has none, so the result is null.
            var presenter = StaticDialogUtils.FindVisualChild<System.Windows.Controls.Primitives.DataGridCellsPresenter>(row);

            if (presenter == null) {
                return null;
            }

            // try to get the cell but it may possibly be virtualized
            var cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex);
            // A virtualized cell has no container yet; the fallback below scrolls the grid to it,
            // which needs columnIndex to be a valid index into grid.Columns.
            if (cell != null) {
                return cell;
            }

            // now try to bring into view and retreive the cell
            grid.ScrollIntoView(row, grid.Columns[columnIndex]);
            // The same lookup is repeated after scrolling has had the chance to realize the cell;
            // the result may still be null.
            cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex);

            return cell;
        }

        #region AutoScrollToCurrentItem

        public static readonly DependencyProperty AutoScrollToCurrentItemProperty =
            DependencyProperty.RegisterAttached("AutoScrollToCurrentItem",
                                                typeof(AutoScrollToCurrentItem),
                                                typeof(DataGridExtenders),
                                                new UIPropertyMetadata(AutoScrollToCurrentItem.Disabled, OnAutoScrollToCurrentItemChanged));

        public static AutoScrollToCurrentItem GetAutoScrollToCurrentItem(DependencyObject obj) {
            return (AutoScrollToCurrentItem)obj.GetValue(AutoScrollToCurrentItemProperty);
        }

        public static void SetAutoScrollToCurrentItem(DependencyObject obj, AutoScrollToCurrentItem value) {
            obj.SetValue(AutoScrollToCurrentItemProperty, value);
        }

        /// <summary>
        /// The cast requires a DataGrid owner. Enabled subscribes only the scroll handler;
        /// DisableOnUserAction also watches left mouse presses so that a click on an unselected row
        /// skips the next scroll; any other value removes both handlers.
        /// </summary>
        public static void OnAutoScrollToCurrentItemChanged(DependencyObject s, DependencyPropertyChangedEventArgs e) {
            var grid = (DataGrid)s;
            var autoScrollToCurrent = (AutoScrollToCurrentItem)e.NewValue;
            if (autoScrollToCurrent == AutoScrollToCurrentItem.Enabled) {
                grid.SelectionChanged += OnAutoScrollToCurrentItem;
            } else if (autoScrollToCurrent == AutoScrollToCurrentItem.DisableOnUserAction) {
                grid.SelectionChanged += OnAutoScrollToCurrentItem;
                grid.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
            } else {
                grid.SelectionChanged -= OnAutoScrollToCurrentItem;
                grid.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
            }
        }

        #endregion

        #region MultiSelection

        public static readonly DependencyProperty MultiSelectionProperty =
            DependencyProperty.RegisterAttached("MultiSelection",
                                                typeof(bool),
                                                typeof(DataGridExtenders),
                                                new UIPropertyMetadata(false, RegisterMultiSelectionChanged));

        public static bool GetMultiSelection(DependencyObject obj) {
            return (bool)obj.GetValue(MultiSelectionProperty);
        }

        public static void SetMultiSelection(DependencyObject obj, bool value) {
            obj.SetValue(MultiSelectionProperty, value);
        }

        public static void RegisterMultiSelectionChanged(DependencyObject s, DependencyPropertyChangedEventArgs e) {
            var grid = s as DataGrid;
            if ((bool)e.NewValue)
                grid.SelectionChanged += OnMultiSelectionChanged;
            else
                grid.SelectionChanged -= OnMultiSelectionChanged;
        }

        /// <summary>
        /// Updates the view models only when the grid virtualizes and allows more than one selected
        /// row: each added IItemVM gets IsSelected true, each removed one false, and items of other
        /// types are skipped. For example, Ctrl-clicking two rows in Extended mode sets both view
        /// models' IsSelected to true.
        /// </summary>
        public static void OnMultiSelectionChanged(object s, SelectionChangedEventArgs args) {
            var grid = s as DataGrid;
            var virtualize = VirtualizingPanel.GetIsVirtualizing(grid);
            var isExtendedSelection = grid.SelectionMode != DataGridSelectionMode.Single;
            if (virtualize && isExtendedSelection) {
                foreach (var vm in args.AddedItems.OfType<IItemVM>())
                    vm.IsSelected = true;

                foreach (var vm in args.RemovedItems.OfType<IItemVM>())
                    vm.IsSelected = false;
            }
        }

        #endregion

        #region Sorting

        /// <summary>
        /// Attached to a column, not to the grid; a column without a sorter keeps the grid's
        /// built-in sorting.
        /// </summary>
        public static readonly DependencyProperty CustomSorterProperty = DependencyProperty.RegisterAttached("CustomSorter", typeof(IComparer), typeof(DataGridExtenders));

        public static IComparer GetCustomSorter(DataGridColumn column) {
            return (IComparer)column.GetValue(CustomSorterProperty);
        }

        public static void SetCustomSorter(DataGridColumn column, IComparer value) {
            column.SetValue(CustomSorterProperty, value);
        }

        public static readonly DependencyProperty AllowCustomSortProperty =
                      DependencyProperty.RegisterAttached("AllowCustomSort", typeof(bool),
                                                          typeof(DataGridExtenders),
                                                          new UIPropertyMetadata(false, OnAllowCustomSortChanged));

        public static bool GetAllowCustomSort(DataGrid grid) {
            return (bool)grid.GetValue(AllowCustomSortProperty);
        }

        public static void SetAllowCustomSort(DataGrid grid, bool value) {
            grid.SetValue(AllowCustomSortProperty, value);
        }

        /// <summary>
        /// Returns false when the column has no sorter and throws when the default view of
        /// ItemsSource is not a ListCollectionView. Otherwise it replaces the view's CustomSort
        /// with a DataGridSortComparer built from the sorter, the column's direction (Ascending
        /// when none is set) and its SortMemberPath.
        /// </summary>
        public static bool ApplySort(DataGrid grid, DataGridColumn column) {
            var sorter = GetCustomSorter(column);
            if (sorter == null)
                return false;

            var lcv = CollectionViewSource.GetDefaultView(grid.ItemsSource) as ListCollectionView;
            if (lcv == null)
                throw new System.InvalidOperationException("The ICollectionView associated with the DataGrid must be of type, ListCollectionView");

            lcv.CustomSort = new DataGridSortComparer(sorter, column.SortDirection ?? ListSortDirection.Ascending, column.SortMemberPath);

            return true;
        }

        /// <summary>
        /// Only a false-to-true change subscribes HandleCustomSorting; any other change, including
        /// true-to-false, unsubscribes it.
        /// </summary>
        private static void OnAllowCustomSortChanged(DependencyObject s, DependencyPropertyChangedEventArgs args) {
            var grid = (DataGrid)s;

            bool oldValue = (bool)args.OldValue;
            bool newValue = (bool)args.NewValue;

            if (!oldValue && newValue) {
                grid.Sorting += HandleCustomSorting;
            } else {
                grid.Sorting -= HandleCustomSorting;
            }
        }

        /// <summary>
        /// Columns without a sorter return with Handled still false, so the grid sorts them itself.
        /// Otherwise the direction is flipped before ApplySort reads it: null or Descending becomes
        /// Ascending and Ascending becomes Descending, so a first header click sorts ascending and
        /// a second descending. Handled stops the grid's default sort from running after the custom
        /// one.
        /// </summary>
        private static void HandleCustomSorting(object s, DataGridSortingEventArgs args) {
            var sorter = GetCustomSorter(args.Column);
            if (sorter == null)
                return;

            var grid = (DataGrid)s;

            args.Column.SortDirection = args.Column.SortDirection != ListSortDirection.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending;
            if (ApplySort(grid, args.Column)) {
                args.Handled = true;
            }
        }
        #endregion Sorting

        #region other private members

        /// <summary>
        /// Static, so one flag serves every grid. OnPreviewMouseLeftButtonDown sets it, and the
        /// next OnAutoScrollToCurrentItem call clears it and skips one scroll.
        /// </summary>
        private static bool userChanged = false;

        private static void OnAutoScrollToCurrentItem(object o, SelectionChangedEventArgs args) {
            if (DataGridExtenders.userChanged) {
                DataGridExtenders.userChanged = false;
                return;
            }
            var grid = o as DataGrid;
            if (grid == null) return;
            // Scrolls to the first IItemVM in SelectedItems whose IsSelected is true; when there
            // is none, nothing scrolls.
            var item = grid.SelectedItems.OfType<IItemVM>().FirstOrDefault(x => x.IsSelected);
            if (item != null) {
                grid.ScrollIntoView(item);
            }
        }

        /// <summary>
        /// Only a press inside a row that is not yet selected sets the flag, since that press is
        /// about to change the selection; presses on a selected row or outside any row leave it as
        /// is.
        /// </summary>
        private static void OnPreviewMouseLeftButtonDown(object o, MouseButtonEventArgs args) {
            var row = StaticDialogUtils.FindVisualParent<DataGridRow>((DependencyObject)args.OriginalSource);
            if (row == null)
                return;
            if (!row.IsSelected)
                DataGridExtenders.userChanged = true;
        }

        #endregion
    }
}
