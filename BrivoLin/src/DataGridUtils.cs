/*
 * Names the template kinds a data grid column can need and the interface that returns the
 * DataTemplate for an item and a kind.
 */
using System.Windows;
using System.Windows.Controls;

namespace BrivoLin
{
    namespace Utils
    {
        public enum DataGridColumnTemplateType
        {
            Undef = 0,
            Cell = 1,
            CellEdit = 2,
            Header = 3
        }

        namespace Interfaces
        {
            public interface IDataGridTemplateProvider
            {
                DataTemplate SelectTemplate(object item, DataGridColumnTemplateType type);
            }
        }
    }
}
