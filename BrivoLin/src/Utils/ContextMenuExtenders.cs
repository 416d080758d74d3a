/*
 * Attached property that, when true on a FrameworkElement, stops its context menu from opening by
 * marking every ContextMenuOpening event as handled. The change callback adds the shared static
 * handler on true and removes it on false. WPF calls the callback only when the value actually
 * changes, so the handler is not added twice. Elements that are not FrameworkElements are ignored.
 */
using System.Windows;
using System.Windows.Controls;
namespace BrivoLin.Utils
{
    public static class ContextMenuExtenders
    {
        public static readonly DependencyProperty SuppressContextMenuProperty =
            DependencyProperty.RegisterAttached("SuppressContextMenu", typeof(bool),
                typeof(ContextMenuExtenders),
                new PropertyMetadata(false, OnSuppressChanged));

        public static void SetSuppressContextMenu(
            DependencyObject element, bool value)
        {
            element.SetValue(SuppressContextMenuProperty, value);
        }

        public static bool GetSuppressContextMenu(DependencyObject element)
        {
            return (bool)element.GetValue(SuppressContextMenuProperty);
        }

        private static void OnSuppressChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as FrameworkElement;
            if (element == null)
            {
                return;
            }

            if ((bool)e.NewValue)
            {
                element.ContextMenuOpening += OnContextMenuOpening;
            }
            else
            {
                element.ContextMenuOpening -= OnContextMenuOpening;
            }
        }

        private static void OnContextMenuOpening(
            object sender, ContextMenuEventArgs e)
        {
            e.Handled = true;
        }
    }
}
