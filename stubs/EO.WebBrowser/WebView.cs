// Stand-in for the EO web browser engine's API (assembly EO.WebBrowser), not the real product:
// a web view keeps the address it is sent to and loads nothing. What a page's script calls in
// the plug-in (its JavaScript extensions, InsertProduct and GetPdf) a test or the example raises
// with InvokeJSExtension, as the page would.
using System;

namespace EO.WebBrowser
{
    public static class Runtime
    {
        /// <summary>The engine checks its licence key here; the stand-in takes any and checks none.</summary>
        public static void AddLicense(string key)
        {
        }
    }

    public class WebView
    {
        public string Url { get; set; }

        public EO.WebEngine.Engine Engine { get; set; }

        public event JSExtInvokeHandler JSExtInvoke;

        public event LoadFailedEventHandler LoadFailed;

        public event NewWindowHandler NewWindow;

        /// <summary>Hook: the page's script calls the extension function with these arguments.</summary>
        public void InvokeJSExtension(string functionName, params object[] arguments)
        {
            JSExtInvoke?.Invoke(this, new JSExtInvokeArgs(functionName, arguments));
        }
    }

    public delegate void JSExtInvokeHandler(object sender, JSExtInvokeArgs e);

    public class JSExtInvokeArgs : EventArgs
    {
        public JSExtInvokeArgs(string functionName, object[] arguments)
        {
            FunctionName = functionName;
            Arguments = arguments;
        }

        public string FunctionName { get; }

        public object[] Arguments { get; }
    }

    public delegate void LoadFailedEventHandler(object sender, LoadFailedEventArgs e);

    public class LoadFailedEventArgs : EventArgs
    {
        /// <summary>Shows the engine's own error page.</summary>
        public void UseDefaultMessage()
        {
        }
    }

    public delegate void NewWindowHandler(object sender, NewWindowEventArgs e);

    public class NewWindowEventArgs : EventArgs
    {
        public string TargetUrl { get; set; }
    }
}

namespace EO.WebEngine
{
    /// <summary>A named browser engine that web views share.</summary>
    public class Engine
    {
        private Engine(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public static Engine Create(string name) => new Engine(name);
    }
}
