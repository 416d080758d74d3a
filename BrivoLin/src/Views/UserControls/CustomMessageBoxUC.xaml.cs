using System.Windows.Controls;

namespace BrivoLin.Views.UserControls
{
    /// <summary>
    /// Interaction logic for CustomMessageBoxUC.xaml
    /// </summary>
    public partial class CustomMessageBoxUC : UserControl
    {
        public CustomMessageBoxUC()
        {
            // Buttons and labels come from the markup; no click behaviour is wired here.
            InitializeComponent();
        }
    }
}
