/*
 * Keeps a Selector's SelectedItem on its collection view's CurrentItem while
 * CurrentItemSynchronizationFix is true. Turning it on subscribes an ItemsSource change listener,
 * which captures the current view, and a SelectionChanged handler that realigns the selection to
 * it. The pair of delegates is stored per selector so that turning the property off removes those
 * same instances.
 */
namespace BrivoLin.Utils {
    using Interfaces;
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;

    public class SelectorUtils : DependencyObject {
        public static readonly DependencyProperty CurrentItemSynchronizationFixProperty =
            DependencyProperty.RegisterAttached("CurrentItemSynchronizationFix",
                typeof(bool), typeof(SelectorUtils),
                new PropertyMetadata(false, OnHandleCurrentItemSynchronization));

        /// <summary>
        /// ConditionalWeakTable holds its keys weakly, so a stored handler pair does not keep its
        /// selector alive.
        /// </summary>
        private static readonly ConditionalWeakTable<Selector, Tuple<EventHandler, SelectionChangedEventHandler>> AttachedHandlers =
            new ConditionalWeakTable<Selector, Tuple<EventHandler, SelectionChangedEventHandler>>();

        public static bool GetCurrentItemSynchronizationFix(DependencyObject obj) {
            return (bool)obj.GetValue(CurrentItemSynchronizationFixProperty);
        }

        public static void SetCurrentItemSynchronizationFix(DependencyObject obj, bool value) {
            obj.SetValue(CurrentItemSynchronizationFixProperty, value);
        }

        private static void OnHandleCurrentItemSynchronization(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            // Owners that are not Selectors and values that are not bools are ignored.
            if (!(d is Selector selector) || !(e.OldValue is bool) || !(e.NewValue is bool) || e.OldValue == e.NewValue) {
                return;
            }

            var isSynchronized = (bool)e.NewValue;
            // Stays null until ItemsSource changes after subscription; until then the
            // SelectionChanged handler does nothing.
            ICollectionView collection = null;
            var itemsSourceChanged = new System.EventHandler((a, b) => {
                collection = selector.ItemsSource as ICollectionView ?? CollectionViewSource.GetDefaultView(selector);
            });
            var selectionChanged = new SelectionChangedEventHandler((a, b) => {
                if (collection == null) {
                    return;
                }

                // When the selection differs from the view's current item, synchronization is
                // switched off, SelectedItem is set to CurrentItem and synchronization is switched
                // back on, so the selection ends on the current item.
                if (selector.IsSynchronizedWithCurrentItem == true && selector.SelectedItem != collection.CurrentItem) {
                    selector.IsSynchronizedWithCurrentItem = false;
                    selector.SelectedItem = collection.CurrentItem;
                    selector.IsSynchronizedWithCurrentItem = true;
                }
            });

            if (isSynchronized) {
                TypeDescriptor.GetProperties(selector)["ItemsSource"].AddValueChanged(selector, itemsSourceChanged);
                selector.SelectionChanged += selectionChanged;
                // ConditionalWeakTable.Add throws for a key already present, so any earlier entry
                // is removed first.
                AttachedHandlers.Remove(selector);
                AttachedHandlers.Add(selector, Tuple.Create(itemsSourceChanged, selectionChanged));
            } else if (AttachedHandlers.TryGetValue(selector, out var handlers)) {
                // The delegate instances added when the property was set true are looked up and
                // removed, so the earlier handlers are detached.
                TypeDescriptor.GetProperties(selector)["ItemsSource"].RemoveValueChanged(selector, handlers.Item1);
                selector.SelectionChanged -= handlers.Item2;
                AttachedHandlers.Remove(selector);
            }
        }

    }
}
