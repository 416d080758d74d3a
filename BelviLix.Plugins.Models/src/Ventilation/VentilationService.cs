/*
 * Abstract host-side service for inserting ventilation products. Only InsertAirDevice(AirDevice)
 * must be overridden. The other members default to an empty string or a new DuctData, so a call
 * that is not overridden does no insertion.
 */
namespace BelviLix.Plugins.Models.Ventilation
{
    public abstract class VentilationService
    {
        public abstract string InsertAirDevice(AirDevice airDevice);

        public virtual string InsertAirDevice(AirDevice airDevice, bool showInsertView) { return string.Empty; }

        public virtual string InsertAirDevicePackage(AirDevicePackage roofHood, CustomerData customerData) { return string.Empty; }

        public virtual DuctData ReadDuctData(string applicationName) { return new DuctData(); }

        public virtual string InsertSilencer(Silencer silencer) { return string.Empty; }

    }
}
