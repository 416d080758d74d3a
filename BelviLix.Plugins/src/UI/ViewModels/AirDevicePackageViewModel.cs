/*
 * Wraps an AirDevicePackage for editing. Most properties read and write straight through to the
 * package, so edits land in the model right away and the view model holds no copy of its own. The
 * constructor splits the given project systems into exhaust and outdoor lists by system type. It
 * also seeds the two airflow values from the first variant of the matching device. The product
 * code properties look up the "All" area code and fall back to an empty string on any failure.
 * Validate then checks the user code and the system choices the package needs.
 */
using BrivoLin;
using BrivoLin.ViewModels;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Ventilation;
using System;
using System.Collections.Generic;


namespace BelviLix.Plugins.UI.ViewModels
{
    public class AirDevicePackageViewModel : VMBase
    {
        public AirDevicePackageViewModel(
            AirDevicePackage devicePackage,
            List<BelviLixProjectSystem> systems)
        {
            // FindAll builds new lists, and systems of any other type appear in neither list.
            ExhaustSystems = systems.FindAll(system => system.SystemTypeID == MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_EXHAUST);
            OutdoorSystems = systems.FindAll(system => system.SystemTypeID == MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_OUTDOOR);
            DevicePackage = devicePackage;
            try
            {
                // An exception in this block, such as from a device with no variants, is swallowed
                // by the empty catch. Any lookup after the failing step, such as the outdoor one,
                // is then skipped.
                var exhaD = devicePackage.Devices.Find((AirDevice device) => device.Class == "dExhaustType");
                if (exhaD != null)
                {
                    // Going through the property writes into DevicePackage.ExhaustAirflow, so the
                    // package's stored value is replaced by the first variant's airflow.
                    ExhaustAirflow = exhaD.Variants[0].AirFlow;
                }
                var outD = devicePackage.Devices.Find((AirDevice device) => device.Class == "dOutdoorType");
                if (outD != null)
                {
                    OutdoorAirflow = outD.Variants[0].AirFlow;
                }
            }
            catch (Exception)
            {
            }
        }
        public string UserCode
        {
            get { return DevicePackage.UserCode; }
            set { DevicePackage.UserCode = value; }
        }
        public int HeightLevel
        {
            get { return DevicePackage.HeightLevel; }
            set { DevicePackage.HeightLevel = value; }
        }
        public double ExhaustAirflow
        {
            get { return DevicePackage.ExhaustAirflow; }
            set { DevicePackage.ExhaustAirflow = value; }
        }
        public double OutdoorAirflow
        {
            get { return DevicePackage.OutdoorAirflow; }
            set { DevicePackage.OutdoorAirflow = value; }
        }
        /// <summary>
        /// Write-only; it stores just the chosen system's ID in the package, and a null value
        /// throws a NullReferenceException here.
        /// </summary>
        public BelviLixProjectSystem ExhaustSystem { set { DevicePackage.ExhaustSystemID = value.ID; } }
        public BelviLixProjectSystem OutdoorSystem { set { DevicePackage.OutdoorSystemID = value.ID; } }
        public bool IncludesExhaust { get { return DevicePackage.IncludesExhaustDevice; } }
        public bool IncludesOutdoor { get { return DevicePackage.IncludesOutdoorDevice; } }
        public bool IncludesRoofInlet { get { return DevicePackage.IncludesRoofInlet; } }
        public string ProductCode
        {
            get
            {
                try
                {
                    if (DevicePackage.Devices.Count > 0)
                    {
                        // Only the first device's first variant is read; when no code has area
                        // "All", Find returns null, the Value access throws and the catch yields
                        // an empty string.
                        return DevicePackage.Devices[0]
                            .Variants[0].ProductCodes.Find(code => code.Area.Equals("All", StringComparison.CurrentCultureIgnoreCase)).Value;
                    }
                }
                catch (Exception)
                {
                }
                return string.Empty;

            }
        }
        public string ProductCodeInlet
        {
            get
            {
                try
                {
                    if (DevicePackage.Devices.Count > 0)
                    {
                        // The guard counts devices rather than checking Inlet, so a package with
                        // no devices returns an empty string even when an inlet is set.
                        return DevicePackage.Inlet.Variant
                            .ProductCodes.Find(code => code.Area.Equals("All", StringComparison.CurrentCultureIgnoreCase)).Value;
                    }
                }
                catch (Exception)
                {
                }
                return string.Empty;

            }
        }
        public List<BelviLixProjectSystem> ExhaustSystems { get; set; }
        public List<BelviLixProjectSystem> OutdoorSystems { get; set; }
        public AirDevicePackage DevicePackage { get; set; }
        /// <summary>
        /// Returns true when valid; message is assigned only on failure and holds just the first
        /// failing check.
        /// </summary>
        public bool Validate(ref string message)
        {
            var val = true;
            if(UserCode == string.Empty)
            {
                message = "User Code is empty.";
                val = false;
            }
            else if((string.IsNullOrEmpty(DevicePackage.OutdoorSystemID) && IncludesOutdoor) || (string.IsNullOrEmpty(DevicePackage.ExhaustSystemID) && IncludesExhaust) )
            {
                message = "System selection missing.";
                val = false;
            }
            return val;
        }
    }
}
