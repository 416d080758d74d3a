/*
 * Picks one of two templates for a combo box entry. When StaticDialogUtils.FindVisualParent finds
 * a ComboBoxItem above the container, the entry is in the drop-down list and gets
 * DropDownTemplate. Otherwise it is shown in the closed combo box's selected-item area and gets
 * SelectedTemplate.
 */
using System.Windows;
using System.Windows.Controls;

namespace BrivoLin.Utils
{
    public class ComboBoxItemTemplateSelector : DataTemplateSelector
    {
        #region Public Interface
        public DataTemplate SelectedTemplate { get; set; }
        public DataTemplate DropDownTemplate { get; set; }
        #endregion

        #region Selector Method
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            ComboBoxItem element = StaticDialogUtils.FindVisualParent<ComboBoxItem>(container);
            if (element == null)
            {
                return SelectedTemplate;
            }
            return DropDownTemplate;
        }
        #endregion
    }
}
