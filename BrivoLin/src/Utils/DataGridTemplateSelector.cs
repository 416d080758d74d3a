namespace BrivoLin.Utils
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using Interfaces;

    public class DataGridTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DefaultTemplate { get; set; }
        private IDataGridTemplateProvider provider;

        public DataGridColumnTemplateType Type { get; set; }

        public DataGridTemplateSelector()
        {
            Type = DataGridColumnTemplateType.Undef;
        }

        /// <summary>
        /// Throws when Type is Undef; otherwise falls back to DefaultTemplate when no provider is
        /// found, the item is null, or the provider returns null.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // If Type is Undefined we can't define which template we need.
            if (Type == DataGridColumnTemplateType.Undef) {
                throw new InvalidOperationException($"Type of a template type is undefined.");
            }

            //find the provider lazily to use only one instanceof this provider
            // this is actually an optimization
            if (provider == null) {
                // The provider found for the first container is kept for all later calls, even
                // ones with a different container.
                provider = FindTemplateProvider(container);
            }

            if (provider == null || item == null) {
                return DefaultTemplate;
            }

            return provider.SelectTemplate(item, Type) ?? DefaultTemplate;
        }

        /// <summary>
        /// Walks up the visual tree from the container until an element implements
        /// IDataGridTemplateProvider, returning null at the root.
        /// </summary>
        private IDataGridTemplateProvider FindTemplateProvider(DependencyObject container)
        {
            var tp = container as IDataGridTemplateProvider;

            if (tp != null) {
                return tp;
            }

            // the container may not be set yet, so just go on...
            container = StaticDialogUtils.FindVisualParent<FrameworkElement>(container);
            if (container == null) {
                return null;
            }

            return FindTemplateProvider(container);
        }
    }
}
