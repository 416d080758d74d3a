/*
 * Holds one project system's id, name, type and user code, plus a pipe system type and supply and
 * return temperatures for pipe systems. All properties can be set after construction.
 */
namespace BelviLix.Plugins
{
    /// <summary>
    /// A duct or pipe system of the building-services project.
    /// </summary>
    public class BelviLixProjectSystem
    {
        /// <summary>
        /// For systems without pipe data: the pipe system type is NONE and both temperatures are 0.
        /// </summary>
        public BelviLixProjectSystem(string id, string name, MagiDefines.EWA_SystemType systemTypeID, string userCode)
            : this(id, name, systemTypeID, userCode, Utils.PipeSystemType.NONE, 0, 0)
        {
        }

        public BelviLixProjectSystem(string id, string name, MagiDefines.EWA_SystemType systemTypeID, string userCode,
            Utils.PipeSystemType pipeSystemType, double supplyTemperature, double returnTemperature)
        {
            ID = id;
            Name = name;
            SystemTypeID = systemTypeID;
            UserCode = userCode;
            PipeSystemType = pipeSystemType;
            SupplyTemperature = supplyTemperature;
            ReturnTemperature = returnTemperature;
        }

        public string ID { get; set; }

        public string Name { get; set; }

        public MagiDefines.EWA_SystemType SystemTypeID { get; set; }

        public string UserCode { get; set; }

        public Utils.PipeSystemType PipeSystemType { get; set; }

        /// <summary>
        /// The shunt service writes these temperatures into a circuit as invariant-culture text.
        /// </summary>
        public double SupplyTemperature { get; set; }

        public double ReturnTemperature { get; set; }

        /// <summary>
        /// The name, as lists show it.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
