/*
 * Attached property that makes content inside an Expander stretch across its width. Setting it to
 * true hooks the expander's Loaded event. On each load, the handler takes the ContentPresenter
 * that StaticDialogUtils.FindVisualChild finds in the expander and sets its HorizontalAlignment to
 * Stretch. The work waits for Loaded because the template's visual children are not there before
 * then.
 */
using System.Windows;
using System.Windows.Controls;

namespace BrivoLin.Utils
{
    public class ExpanderExtenders
    {
        public static readonly DependencyProperty StretchHeaderProperty =
          DependencyProperty.RegisterAttached("StretchHeader", typeof(bool),
          typeof(ExpanderExtenders),
          new PropertyMetadata(false, OnStretchHeaderChanged));

        public static void SetStretchHeader(
            DependencyObject element, bool value)
        {
            element.SetValue(StretchHeaderProperty, value);
        }

        public static bool GetStretchHeader(DependencyObject element)
        {
            return (bool)element.GetValue(StretchHeaderProperty);
        }

        private static void OnStretchHeaderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            var element = d as Expander;
            if (element == null)
            {
                return;
            }

            // Only true is acted on. Setting false neither detaches the handler nor restores the
            // alignment.
            if ((bool)e.NewValue)
            {
                element.Loaded += new RoutedEventHandler((sender, args) =>
                    {
                         var contentPresenter = StaticDialogUtils.FindVisualChild<ContentPresenter>(sender as Expander);
                         if (contentPresenter != null)
                         {
                             contentPresenter.HorizontalAlignment = HorizontalAlignment.Stretch;
                         }
                    });
            }
        }
    }
}
