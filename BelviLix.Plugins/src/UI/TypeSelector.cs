/*
 * Chooses a WPF data template for each list item: a DocumentProperty whose Type is "pdf" gets
 * DocumentTemplate, any other DocumentProperty gets HyperlinkTemplate, and every other item gets
 * PropertyTemplate. The three templates are supplied through the properties and returned as they
 * were set.
 */
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.AHU;
using System;
using System.Windows;
using System.Windows.Controls;

namespace BelviLix.Plugins.UI
{
    public class TypeSelector : DataTemplateSelector
    {
        public DataTemplate DocumentTemplate { get; set; }
        public DataTemplate HyperlinkTemplate { get; set; }
        public DataTemplate PropertyTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            if (item is DocumentProperty)
            {
                // ToLower lets "PDF" and "Pdf" match as well.
                if ((item as DocumentProperty).Type.ToLower() == "pdf")
                {
                    return DocumentTemplate;
                }
                else
                {
                    return HyperlinkTemplate;
                }
            }
            else
            {
                return PropertyTemplate;
            }
        }
    }
}
