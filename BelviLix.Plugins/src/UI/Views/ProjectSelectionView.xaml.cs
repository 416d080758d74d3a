/*
 * Dialog for choosing to create or open a project. Each button records the choice in the view
 * model's ProjectStatus and closes with a true result, so callers read ProjectStatus after
 * ShowDialog returns.
 */
using BelviLix.Plugins.ViewModels;
using System.Windows;

namespace BelviLix.Plugins.UI.Views
{
    /// <summary>
    /// Interaction logic for ProjectSelectionView.xaml
    /// </summary>
    public partial class ProjectSelectionView : Window
    {
        public ProjectSelectionView(ProjectSelectionViewModel viewmodel)
        {
            this.InitializeComponent();
            this.DataContext = viewmodel;
        }

        private void CreateProject_Click(object sender, RoutedEventArgs e)
        {
            (this.DataContext as ProjectSelectionViewModel).ProjectStatus = ProjectSelection.Create;
            // A true result tells a made choice apart from closing the window, which leaves
            // ShowDialog returning false.
            this.DialogResult = true;
            this.Close();
        }

        private void OpenProject_Click(object sender, RoutedEventArgs e)
        {
            (this.DataContext as ProjectSelectionViewModel).ProjectStatus = ProjectSelection.Open;
            this.DialogResult = true;
            this.Close();
        }
    }
}
