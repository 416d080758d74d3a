/*
 * Plugin-wide enumerations for connection mode, the command that opens the install view, the host
 * platform and the result of project selection.
 */
namespace BelviLix.Plugins.ViewModels
{
    public enum ConnectionMode
    {
        Insert = 0,
        Update = 1
    }

    public enum InstallViewMode
    {
        InsertCommand = 1,
        UpdateCommand = 2,
        ViewDataCommand = 3
    }

    public enum PluginPlatform
    {
        NotDefined = 0,
        Revit,
        AutoCAD
    }

    public enum ProjectSelection
    {
        Create = 0,
        Open = 1,
        Cancel = 2
    }
}
