/*
 * Keeps the airflow and pressure-drop figures of ventilation systems on one side of a unit, split
 * by system type into two lists: supply and extract entries go to SystemsIn, outdoor and exhaust
 * entries go to SystemsOut, and any other type is dropped. Callers fill it through AddSystem and
 * then query it. The lookups return the first entry of a type, or 0.0 or an empty string when
 * there is none, and the pressure-drop summaries take the largest absolute drop in a list via
 * GetMaxDP. ClearSystems empties both lists so the object can be refilled.
 */
using System;
using System.Collections.Generic;

namespace BelviLix.Plugins.Models
{
    public class AirSide
    {
        /// <summary>
        /// Both lists start empty rather than null, so every query below can run before any
        /// AddSystem call.
        /// </summary>
        public AirSide()
        {
            SystemsIn = new List<SystemData>();
            SystemsOut = new List<SystemData>();
        }

        public List<SystemData> SystemsIn {get;set;}
        public  List<SystemData> SystemsOut { get; set; }

        /// <summary>
        /// Appends without checking for an existing SystemID, so adding the same system twice
        /// stores two entries, and the first-match lookups keep returning the earlier one.
        /// </summary>
        public void AddSystem(string systemID, MagiDefines.EWA_SystemType systemTypeID, double airFlow_ls, double pressureDrop_Pa)
        {
            SystemData data=new SystemData();
            data.AirFlow_ls = airFlow_ls;
            data.PressureDrop_pa = pressureDrop_Pa;
            data.SystemType = systemTypeID;
            data.SystemID = systemID;
            switch (systemTypeID)
            {
                case MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_SUPPLY:
                case MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_EXTRACT:
                    SystemsIn.Add(data);
                    break;
                case MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_OUTDOOR:
                case MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_EXHAUST:
                    SystemsOut.Add(data);
                    break;
            }
        }


        

        /// <summary>
        /// Adds up the airflow of SystemsIn only; outdoor and exhaust entries in SystemsOut do not
        /// count. An empty list gives 0.0.
        /// </summary>
        public double SumAirFlowValues()
        {
            double retVal = 0.0;
            foreach (var item in SystemsIn)
            {
                retVal += item.AirFlow_ls;
            }
            return retVal;
        }

        /// <summary>
        /// This is not a sum over all entries: it takes the largest absolute drop of each list and
        /// adds the two. For In drops 120 and -150 and an Out drop of 40, the result is 150 + 40 =
        /// 190.
        /// </summary>
        public double SumPressureDropValues()
        {
            double dpIn = GetMaxDP(SystemsIn);
           double dpOut = GetMaxDP(SystemsOut);
           return dpIn + dpOut;
        }

        /// <summary>
        /// Matches on type in either list and is true as soon as one entry of that type exists.
        /// </summary>
        public bool SystemFound(MagiDefines.EWA_SystemType systemTypeId)
        {
            if(SystemsIn.Find(sys=>sys.SystemType==systemTypeId)==null &&
                SystemsOut.Find(sys => sys.SystemType == systemTypeId) == null)
            {
                return false; ;
            }

            return true;
        }

        /// <summary>
        /// SystemsIn is searched before SystemsOut, so an ID from the In list wins. string.Empty
        /// means no entry of that type was added.
        /// </summary>
        public string GetFirstSystemID(MagiDefines.EWA_SystemType systemTypeID)
        {
            SystemData data=SystemsIn.Find(sys => sys.SystemType == systemTypeID);
            if(data!=null)
            {
                return data.SystemID;
            }
            data = SystemsOut.Find(sys => sys.SystemType == systemTypeID);
            if (data != null)
            {
                return data.SystemID;
            }
            return string.Empty;
        }

        /// <summary>
        /// Compares IDs with string ==, which is ordinal and case-sensitive.
        /// </summary>
        public bool ContainsSystem(String systemID)
        {
            if(SystemsIn.Find(sys=>sys.SystemID==systemID)==null &&
                SystemsOut.Find(sys => sys.SystemID == systemID) == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gives the same value as GetExtractPressureDrop: the largest absolute drop over all of
        /// SystemsIn, whether those entries are supply or extract.
        /// </summary>
        public double GetSupplyPressureDrop()
        {
            return GetMaxDP(SystemsIn);
        }

        /// <summary>
        /// Returns the drop of the first supply entry as stored, sign included, unlike the
        /// GetMaxDP-based methods, which use absolute values. Returns 0.0 when there is no supply
        /// entry.
        /// </summary>
        public double GetSupplySystemPressureDrop()
        {
            foreach (var item in SystemsIn)
            {
                if (item.SystemType == MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_SUPPLY)
                {
                    return item.PressureDrop_pa;
                }
            }
            return 0.0;
        }

        public double GetSupplySystemAirFlow()
        {
            foreach (var item in SystemsIn)
            {
                if (item.SystemType == MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_SUPPLY)
                {
                    return item.AirFlow_ls;
                }
            }
            return 0.0;
        }


        public double GetExtractSystemPressureDrop()
        {
            foreach (var item in SystemsIn)
            {
                if (item.SystemType == MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_EXTRACT)
                {
                    return item.PressureDrop_pa;
                }
            }
            return 0.0;
        }

        public double GetExtractSystemAirFlow()
        {
            foreach (var item in SystemsIn)
            {
                if (item.SystemType == MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_EXTRACT)
                {
                    return item.AirFlow_ls;
                }
            }
            return 0.0;
        }

        public double GetOutdoorSystemPressureDrop()
        {
            foreach (var item in SystemsOut)
            {
                if (item.SystemType == MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_OUTDOOR)
                {
                    return item.PressureDrop_pa;
                }
            }
            return 0.0;
        }

        public double GetExhaustSystemPressureDrop()
        {
            foreach (var item in SystemsOut)
            {
                if (item.SystemType == MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_EXHAUST)
                {
                    return item.PressureDrop_pa;
                }
            }
            return 0.0;
        }
        /// <summary>
        /// GetExhaustPressureDrop returns the same value; both take the largest absolute drop over
        /// all of SystemsOut.
        /// </summary>
        public double GetOutDoorPressureDrop()
        {
            return GetMaxDP(SystemsOut);
        }
        public double GetExtractPressureDrop()
        {
            return GetMaxDP(SystemsIn);
        }
        public double GetExhaustPressureDrop()
        {
            return GetMaxDP(SystemsOut);
        }

        public void ClearSystems()
        {
            SystemsIn.Clear();
            SystemsOut.Clear();
        }

        /// <summary>
        /// Returns the largest absolute pressure drop in the list, or 0.0 for an empty list. Every
        /// absolute value is at least zero, so the first branch and the Math.Max branch reach the
        /// same maximum: drops -120 and 80 give 120, then Max(120, 80) = 120.
        /// </summary>
        private double GetMaxDP(List<SystemData> systems)
        {
            double retVal = 0.0;
            foreach (var item in systems)
            {
                if(retVal==0.0)
                {
                    retVal = System.Math.Abs(item.PressureDrop_pa);
                }else
                {
                    retVal = System.Math.Max(retVal, System.Math.Abs(item.PressureDrop_pa));
                }
            }
            return retVal;
        }
    }
}
