namespace BelviLix.Plugins.Models.AHU
{
    /// <summary>
    /// What an update does to a unit or component; Create, a new unit, shows no outcome.
    /// </summary>
    public enum UpdateActions
    {
        Create = 0,
        UpdateActionAuto,
        UpdateActionManual,
        UpdateActionReplace
    }
}
