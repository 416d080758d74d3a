// Stand-in for the CAD host's managed API (not the real product), kept in memory: the
// attribute that names a command, its flags, and the interface of a loadable application.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    [Flags]
    public enum CommandFlags
    {
        /// <summary>The command runs in the application context rather than in one document.</summary>
        Session = 1
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName, CommandFlags flags)
        {
            GlobalName = globalName;
            Flags = flags;
        }

        public string GlobalName { get; }
        public CommandFlags Flags { get; }
    }

    /// <summary>Implemented by an application the host loads: Initialize on load, Terminate on unload.</summary>
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }
}
