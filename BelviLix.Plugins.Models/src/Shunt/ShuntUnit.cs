namespace BelviLix.Plugins.Models.Shunt
{
    /// <summary>
    /// The primary circuit's flow function as a sizing result gives it (the values of
    /// PrimaryCircuit.FlowType); None when no flow function was chosen.
    /// </summary>
    public enum FlowFunction
    {
        None = 0
    }

    /// <summary>
    /// The shunt unit (control valve kind) as a sizing result gives it (the values of
    /// Valve.ValveType): 1 sized by Kvs, DP pressure independent; None when none was chosen.
    /// </summary>
    public enum ShuntUnit
    {
        None = 0,
        DP = 2
    }
}
