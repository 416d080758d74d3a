/*
 * Code-behind that only loads the control's XAML; any behavior lives in the markup and its data
 * context.
 */
using System.Windows;
using System.Windows.Controls;


namespace BelviLix.Plugins.UI.Views
{
    /// <summary>
    /// Interaction logic for SystemSelectionView.xaml
    /// </summary>
    public partial class SystemSelectionView : UserControl
    {
        public SystemSelectionView()
        {
            InitializeComponent();
        }
    }
}
