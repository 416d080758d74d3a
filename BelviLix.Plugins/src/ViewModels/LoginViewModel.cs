/*
 * Plain bindable holder for user name, password, title and information strings, with no logic of
 * its own.
 */
using BrivoLin.ViewModels;

namespace BelviLix.Plugins.ViewModels
{
    public class LoginViewModel : VMBase
    {
        public LoginViewModel()
        {
        }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string Title { get; set; }

        public string Information { get; set; }
    }
}
