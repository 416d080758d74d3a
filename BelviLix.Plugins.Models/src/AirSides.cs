/*
 * Holds two AirSide instances and routes each system by type: supply and outdoor go to
 * SupplyAirSide, extract and exhaust go to ExtractAirSide, and other types are dropped. Combined
 * with AirSide's own split, supply ends up in SupplyAirSide.SystemsIn, outdoor in its SystemsOut,
 * extract in ExtractAirSide.SystemsIn and exhaust in its SystemsOut.
 */
using System;

namespace BelviLix.Plugins.Models
{
    public class AirSides
    {
        public AirSides()
        {
            SupplyAirSide = new AirSide();
            ExtractAirSide = new AirSide();
        }

        /// <summary>
        /// These are get-only, so each AirSides keeps the same two instances for its lifetime;
        /// their contents can still be changed or cleared.
        /// </summary>
        public AirSide SupplyAirSide { get; }
        public AirSide ExtractAirSide { get; }

        public void AddSystem(String systemID, MagiDefines.EWA_SystemType systemTypeId, double airFlowLs, double pressureDropPa)
        {
            switch (systemTypeId)
            {
                case MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_SUPPLY:
                case MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_OUTDOOR:
                    SupplyAirSide.AddSystem(systemID, systemTypeId, airFlowLs, pressureDropPa);
                    break;
                case MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_EXTRACT:
                case MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_EXHAUST:
                    ExtractAirSide.AddSystem(systemID, systemTypeId, airFlowLs, pressureDropPa);
                    break;
            }
        }

        public bool ContainsSystem(String systemId)
        {
            if (SupplyAirSide.ContainsSystem(systemId) || ExtractAirSide.ContainsSystem(systemId))
            {
                return true;
            }
            return false;
        }
    }
}
