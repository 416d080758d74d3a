/*
 * Adds attached behaviors to the WPF ListBox: MultiSelection copies selection into
 * IItemVM.IsSelected, AutoScrollToCurrentItem scrolls to the selected view model, and two observer
 * properties set ISelectionObserverVM.SelectionHasChanged. Each property's change callback
 * subscribes handlers on the list box, and those handlers then run on every SelectionChanged.
 * SelectionObserver notifies at once and looks up the observer on each event, while
 * SmartSelectionObserver notifies from a 50 ms dispatcher timer bound to the observer it was set
 * with. The auto-scroll handlers share one static flag across all list boxes.
 */
namespace BrivoLin.Utils {
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;
    using ViewModels;
    using ViewModels.Interfaces;

    public class ListBoxExtenders : DependencyObject {
        public static readonly DependencyProperty MultiSelectionProperty =
            DependencyProperty.RegisterAttached("MultiSelection", typeof(bool), typeof(ListBoxExtenders),
                new UIPropertyMetadata(false, RegisterMultiSelectionChanged));

        public static readonly DependencyProperty AutoScrollToCurrentItemProperty =
            DependencyProperty.RegisterAttached("AutoScrollToCurrentItem", typeof(AutoScrollToCurrentItem),
                typeof(ListBoxExtenders),
                new UIPropertyMetadata(AutoScrollToCurrentItem.Disabled, OnAutoScrollToCurrentItemChanged));

        public static readonly DependencyProperty SelectionObserverProperty =
            DependencyProperty.RegisterAttached("SelectionObserver", typeof(ISelectionObserverVM),
                typeof(ListBoxExtenders),
                new PropertyMetadata(null, OnSelectionObserverChanged));

        public static readonly DependencyProperty SmartSelectionObserverProperty =
            DependencyProperty.RegisterAttached("SmartSelectionObserver", typeof(ISelectionObserverVM), typeof(ListBoxExtenders),
                new PropertyMetadata(null, OnSmartSelectionObserverChanged));

        public static bool GetMultiSelection(DependencyObject obj) {
            return (bool)obj.GetValue(MultiSelectionProperty);
        }

        public static void SetMultiSelection(DependencyObject obj, bool value) {
            obj.SetValue(MultiSelectionProperty, value);
        }

        public static void SetSmartSelectionObserver(DependencyObject element, ISelectionObserverVM value) {
            element.SetValue(SmartSelectionObserverProperty, value);
        }

        public static ISelectionObserverVM GetSmartSelectionObserver(DependencyObject element) {
            return (ISelectionObserverVM)element.GetValue(SmartSelectionObserverProperty);
        }

        /// <summary>
        /// True subscribes OnMultiSelectionChanged and false unsubscribes it.
        /// </summary>
        public static void RegisterMultiSelectionChanged(DependencyObject s, DependencyPropertyChangedEventArgs e) {
            var lb = s as ListBox;
            if ((bool)e.NewValue)
                lb.SelectionChanged += OnMultiSelectionChanged;
            else
                lb.SelectionChanged -= OnMultiSelectionChanged;
        }

        /// <summary>
        /// Only a virtualizing list box whose selection mode is Multiple or Extended updates the
        /// view models: added IItemVMs get IsSelected true, removed ones false, and items of other
        /// types are skipped.
        /// </summary>
        public static void OnMultiSelectionChanged(object s, SelectionChangedEventArgs args) {
            var listBox = s as ListBox;
            var virtualize = VirtualizingPanel.GetIsVirtualizing(listBox);
            var isMultiSelectionMode = listBox.SelectionMode != SelectionMode.Single;
            if (virtualize && isMultiSelectionMode) {
                foreach (var vm in args.AddedItems.OfType<IItemVM>())
                    vm.IsSelected = true;

                foreach (var vm in args.RemovedItems.OfType<IItemVM>())
                    vm.IsSelected = false;
            }
        }

        public static AutoScrollToCurrentItem GetAutoScrollToCurrentItem(DependencyObject obj) {
            return (AutoScrollToCurrentItem)obj.GetValue(AutoScrollToCurrentItemProperty);
        }

        public static void SetAutoScrollToCurrentItem(DependencyObject obj, AutoScrollToCurrentItem value) {
            obj.SetValue(AutoScrollToCurrentItemProperty, value);
        }

        public static ISelectionObserverVM GetSelectionObserver(DependencyObject obj) {
            return (ISelectionObserverVM)obj.GetValue(SelectionObserverProperty);
        }

        public static void SetSelectionObserver(DependencyObject obj, ISelectionObserverVM value) {
            obj.SetValue(SelectionObserverProperty, value);
        }

        /// <summary>
        /// Enabled subscribes the scroll handler; DisableOnUserAction also watches left mouse
        /// presses; Disabled or any other value removes both handlers.
        /// </summary>
        public static void OnAutoScrollToCurrentItemChanged(DependencyObject s, DependencyPropertyChangedEventArgs e) {
            var lb = s as ListBox;
            var autoScrollToCurrent = (AutoScrollToCurrentItem)e.NewValue;
            if (autoScrollToCurrent == AutoScrollToCurrentItem.Enabled) {
                lb.SelectionChanged += OnAutoScrollToCurrentItem;
            } else if (autoScrollToCurrent == AutoScrollToCurrentItem.DisableOnUserAction) {
                lb.SelectionChanged += OnAutoScrollToCurrentItem;
                lb.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
            } else {
                lb.SelectionChanged -= OnAutoScrollToCurrentItem;
                lb.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
            }
        }

        /// <summary>
        /// Static and shared by every list box using this class, apart from the DataGrid flag. A
        /// press on an unselected item sets it; the next OnAutoScrollToCurrentItem call clears it
        /// and skips scrolling, so the selection change that press causes does not scroll the list.
        /// </summary>
        private static bool userChanged = false;
        private static void OnPreviewMouseLeftButtonDown(object o, MouseButtonEventArgs args) {
            var itemContainer = StaticDialogUtils.FindVisualParent<ListBoxItem>((DependencyObject)args.OriginalSource);
            if (itemContainer == null)
                return;
            if (!itemContainer.IsSelected)
                userChanged = true;
        }

        private static void OnAutoScrollToCurrentItem(object o, SelectionChangedEventArgs args) {
            if (userChanged) {
                userChanged = false;
                return;
            }
            var lb = o as ListBox;
            if (lb == null) return;
            // Scrolls to the first selected IItemVM whose IsSelected is true; items of other types
            // never cause a scroll.
            var item = lb.SelectedItems.OfType<IItemVM>().FirstOrDefault(x => x.IsSelected);
            if (item != null) {
                lb.ScrollIntoView(item);
            }
        }

        private static void OnSelectionObserverChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var listBox = d as ListBox;
            // A non-ListBox owner is ignored, and a null value adds nothing.
            if (listBox == null) return;
            // Each non-null value adds another handler and nothing removes it, so replacing the
            // observer adds a duplicate subscription; the handler tells the list box's current
            // observer.
            if (e.NewValue is ISelectionObserverVM) {
                listBox.SelectionChanged += HandleListBoxSelectionChanged;
            }
        }

        /// <summary>
        /// Each non-null value creates its own DispatcherTimer and SelectionChanged handler, and
        /// both closures capture that observer, so this timer always notifies the observer that was
        /// set here.
        /// </summary>
        private static void OnSmartSelectionObserverChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var listBox = d as ListBox;
            if (listBox == null) return;
            var observer = e.NewValue as ISelectionObserverVM;
            if (observer != null) {
                var timer = new DispatcherTimer {
                    Interval = TimeSpan.FromMilliseconds(50)
                };

                // The tick turns the timer off before notifying, so each start yields one
                // SelectionHasChanged = true about 50 ms later.
                timer.Tick += (sender, args) => {
                    timer.IsEnabled = false;
                    observer.SelectionHasChanged = true;
                };

                // A selection change only starts the timer; the observer is told at the next tick
                // on the dispatcher, not inside the SelectionChanged event.
                listBox.SelectionChanged += (sender, args) => {
                    timer.Start();
                };
            }
        }

        /// <summary>
        /// Reads the observer attached to the list box at the moment of the event and does nothing
        /// when it is null.
        /// </summary>
        private static void HandleListBoxSelectionChanged(object sender, SelectionChangedEventArgs e) {
            var lb = sender as ListBox;
            if (lb == null) return;
            var observer = GetSelectionObserver(lb);
            if (observer != null) {
                observer.SelectionHasChanged = true;
            }
        }
    }
}
