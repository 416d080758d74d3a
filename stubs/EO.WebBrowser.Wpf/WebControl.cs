// Stand-in for the EO web browser's WPF control (assembly EO.WebBrowser.Wpf), not the real
// product: a plain control that holds the web view it shows.
using System.Windows.Controls;

namespace EO.Wpf
{
    public class WebControl : Control
    {
        public EO.WebBrowser.WebView WebView { get; set; }
    }
}
