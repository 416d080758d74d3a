using BelviLix.Plugins.Models.Ventilation;

namespace BelviLix.Plugins.Models.Piping
{
    /// <summary>
    /// A device with heating and cooling coil data.
    /// </summary>
    public interface IHeatingCoolingDevice
    {
        HeatingCoolingDimData CoolingDeviceDimData { get; set; }

        HeatingCoolingDimData HeatingDeviceDimData { get; set; }
    }

    /// <summary>
    /// A size of a heating and cooling device, with its coil curves.
    /// </summary>
    public interface IHeatingCoolingDeviceVariant : IHeatingCoolingDevice
    {
        DpCurve CoolingCurve { get; set; }

        DpCurve HeatingCurve { get; set; }

        double HeatingExponent { get; set; }

        double CoolingExponent { get; set; }
    }
}
