namespace BelviLix.Plugins.Models.AHU
{
    /// <summary>
    /// What an update does to a unit or component; None shows no outcome.
    /// </summary>
    public enum UpdateActions
    {
        None = 0,
        UpdateActionAuto,
        UpdateActionManual,
        UpdateActionReplace
    }
}
