/*
 * Login dialog bound to a LoginViewModel that focuses the user name box, then copies the password
 * into the view model on the button press before closing with a true result.
 */
using BelviLix.Plugins.ViewModels;
using System.Windows;
using System.Windows.Input;

namespace BelviLix.Plugins.UI.Views
{
    /// <summary>
    /// Interaction logic for LoginView.xaml
    /// </summary>
    public partial class LoginView : Window
    {
        public LoginView(LoginViewModel viewmodel)
        {
            this.InitializeComponent();
            this.DataContext = viewmodel;
            FocusManager.SetFocusedElement(this, TxtBxUserName);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is LoginViewModel viewModel)
            {
                // Copied by hand because PasswordBox.Password is not a dependency property and
                // cannot be bound.
                viewModel.Password = PasswrdBx.Password;
            }
            this.DialogResult = true;
            this.Close();
        }
    }
}
