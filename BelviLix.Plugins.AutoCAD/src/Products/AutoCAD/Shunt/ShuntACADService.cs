using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using BelviLix.Plugins.AutoCAD.BL;
using BelviLix.Plugins.AutoCAD.BL.Utils;
using BelviLix.Plugins.Models.Shunt;
using BelviLix.Plugins.QPD;
using BelviLix.Plugins.UI;

namespace BelviLix.Plugins.Products.AutoCAD.Shunt
{
    /// <summary>
    /// Shunt units in an AutoCAD drawing: each unit is a host shunt part whose product data comes
    /// from a temporary product database, and whose shunt XML is kept on the part (an Xrecord
    /// under the application's XRecordApplicationName). The circuit values are read from the
    /// parts the host calculates.
    /// </summary>
    public class ShuntACADService : ShuntService
    {
        private const string ShuntKey = "shunt";
        private const string ShuntClassName = "hShuntStationType";

        private readonly ShuntApplication application;

        public ShuntACADService(ShuntApplication application)
        {
            this.application = application;
        }

        private static MagiComUtils MagiCom => MagiComUtils.GetMagiComUtilsInstance();

        private string AppName => application.CustomerData.XRecordApplicationName;

        private static string Invariant(double value) => value.ToString(CultureInfo.InvariantCulture);

        public override bool InsertShunt(Models.Shunt.Shunt shunt)
        {
            if (!ACADUtils.AcquirePoint3d("Select insertion point of the shunt unit", out var point))
            {
                return false;
            }
            return CreateShuntPart(shunt, new Point3D(point.X, point.Y, point.Z), new Vector3D(1, 0, 0), new Vector3D(0, 0, 1)) != null;
        }

        /// <summary>
        /// The geometry stays: the part keeps its place and gets the new sizing values and data.
        /// </summary>
        public override bool UpdateShuntUnit(Models.Shunt.Shunt belviLixShunt, Models.Shunt.Shunt updatedShunt)
        {
            updatedShunt.Handle = belviLixShunt.Handle;
            int rv = MagiCom.SetPartAttribute(updatedShunt.Handle, "/Part/Shunt/Qv_Sizing/ls", Invariant(updatedShunt.SecCircuit.Flow_ls))
                | MagiCom.SetPartAttribute(updatedShunt.Handle, "/Part/Shunt/DrivingPressure/min/Pa", Invariant(updatedShunt.PrimCircuit.DrivingPressure_Pa));
            XDataUtils.SetXrecord(updatedShunt.Handle, AppName, ShuntKey, XmlSerializeUtils.SerializeObject(updatedShunt));
            return rv == 0;
        }

        /// <summary>
        /// The geometry changed: the old part is erased and the new unit takes its place.
        /// </summary>
        public override bool ReplaceShuntUnit(Models.Shunt.Shunt belviLixShunt, Models.Shunt.Shunt updatedShunt)
        {
            Point3D position = MagiCom.GetPartAttribute<Point3D>(belviLixShunt.Handle, "/part/position/wcs");
            Vector3D direction = MagiCom.GetPartAttribute<Vector3D>(belviLixShunt.Handle, "/part/direction/wcs");
            Vector3D normal = MagiCom.GetPartAttribute<Vector3D>(belviLixShunt.Handle, "/part/normal/wcs");
            MagiCom.ErasePart(belviLixShunt.Handle);
            return CreateShuntPart(updatedShunt, position, direction, normal) != null;
        }

        /// <summary>
        /// Temperatures from the shunt's systems; flows and pressures as the host calculated
        /// them on the shunt part.
        /// </summary>
        public override void UpdateShuntData(ref Models.Shunt.Shunt shunt, List<BelviLixProjectSystem> systems1, List<BelviLixProjectSystem> systems2)
        {
            List<BelviLixProjectSystem> systems = systems1.Concat(systems2).ToList();
            string primaryId = shunt.PrimCircuit.SystemId1, secondaryId = shunt.SecCircuit.SystemId1;
            SetTemperatures(shunt.PrimCircuit, systems.Find(system => system.ID == primaryId));
            SetTemperatures(shunt.SecCircuit, systems.Find(system => system.ID == secondaryId));
            shunt.PrimCircuit.Flow_ls = MagiCom.GetPartAttribute<double>(shunt.Handle, "/Part/Shunt/Primary/Qv/ls", shunt.PrimCircuit.Flow_ls);
            shunt.PrimCircuit.DrivingPressure_Pa = MagiCom.GetPartAttribute<double>(shunt.Handle, "/Part/Shunt/Primary/dp/Pa", shunt.PrimCircuit.DrivingPressure_Pa);
            shunt.SecCircuit.Flow_ls = MagiCom.GetPartAttribute<double>(shunt.Handle, "/Part/Shunt/Secondary/Qv/ls", shunt.SecCircuit.Flow_ls);
            shunt.SecCircuit.PressureDrop_pa = MagiCom.GetPartAttribute<double>(shunt.Handle, "/Part/Shunt/Secondary/dp/Pa", shunt.SecCircuit.PressureDrop_pa);
        }

        public override void UpdateShuntPressureReq(ref Models.Shunt.Shunt shunt, double? primaryPressure)
        {
            shunt.PrimCircuit.PressureReq_Pa = primaryPressure ?? 0;
        }

        public override PrimaryCircuit ReadPrimaryCircuitDataFromSystem(List<BelviLixProjectSystem> systems1,
            List<BelviLixProjectSystem> systems2, List<string> systemIds)
        {
            BelviLixProjectSystem system = systems1.Concat(systems2).FirstOrDefault(s => s.ID == systemIds[0]);
            if (system == null)
            {
                return null;
            }
            var primCircuit = new PrimaryCircuit { SystemId1 = system.ID, SystemId2 = system.ID };
            SetTemperatures(primCircuit, system);
            return primCircuit;
        }

        /// <summary>
        /// The user picks the secondary supply pipe; its system gives the temperatures and the pipe
        /// the flow and pressure drop, which must be balanced.
        /// </summary>
        public override SecondaryCircuit ReadSecCircuitPipeData(List<BelviLixProjectSystem> systems1, List<BelviLixProjectSystem> systems2)
        {
            string pipe = BelviLixMgr.SelectPart("Select the supply pipe of the secondary circuit");
            if (pipe == null)
            {
                return null;
            }
            string systemId = MagiCom.GetPartAttribute<string>(pipe, "/Part/System/ID");
            var secCircuit = new SecondaryCircuit
            {
                SystemId1 = systemId,
                SystemId2 = systemId,
                Flow_ls = MagiCom.GetPartAttribute<double>(pipe, "/Part/Qv/ls"),
                PressureDrop_pa = MagiCom.GetPartAttribute<double>(pipe, "/Part/dp/Pa"),
            };
            SetTemperatures(secCircuit, systems1.Concat(systems2).FirstOrDefault(s => s.ID == systemId));
            try
            {
                double.TryParse(secCircuit.TempSupply, NumberStyles.Float, CultureInfo.InvariantCulture, out double temperature);
                CheckSecCircuitBalancing(secCircuit.PressureDrop_pa, temperature, secCircuit.Flow_ls);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, application.CustomerData.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return null;
            }
            return secCircuit;
        }

        /// <summary>
        /// The pressure difference between the outermost parts of the primary supply and return
        /// pipes that the user picks; null when either pick is cancelled.
        /// </summary>
        public override double? ReadPrimCircuitPipeData(List<BelviLixProjectSystem> systems)
        {
            string supply = BelviLixMgr.SelectPart("Select the outermost part of the primary supply pipe");
            string returnPipe = supply == null ? null : BelviLixMgr.SelectPart("Select the outermost part of the primary return pipe");
            if (returnPipe == null)
            {
                return null;
            }
            return MagiCom.GetPartAttribute<double>(supply, "/Part/Pressure/Pa") - MagiCom.GetPartAttribute<double>(returnPipe, "/Part/Pressure/Pa");
        }

        /// <summary>
        /// The shunt unit the user picks, from the shunt XML on its part; null when nothing or no
        /// shunt unit is picked.
        /// </summary>
        public override Models.Shunt.Shunt ShuntSelection(string prompt)
        {
            string handle = BelviLixMgr.SelectPart(prompt);
            string shuntXml = handle == null ? null : XDataUtils.GetXrecord(handle, AppName, ShuntKey);
            if (string.IsNullOrEmpty(shuntXml))
            {
                return null;
            }
            Models.Shunt.Shunt shunt = XmlSerializeUtils.DeserializeObject<Models.Shunt.Shunt>(shuntXml);
            shunt.Handle = handle;
            shunt.PrimCircuit.SystemId1 = shunt.PrimCircuit.SystemId2 = MagiCom.GetPartAttribute<string>(handle, "/Part/System/ID");
            shunt.SecCircuit.SystemId1 = shunt.SecCircuit.SystemId2 = MagiCom.GetPartAttribute<string>(handle, "/SecondaryHeatingSystem/ID");
            return shunt;
        }

        private static void SetTemperatures(PipeCircuitData circuit, BelviLixProjectSystem system)
        {
            if (system != null)
            {
                circuit.TempSupply = Invariant(system.SupplyTemperature);
                circuit.TempReturn = Invariant(system.ReturnTemperature);
            }
        }

        /// <summary>
        /// Adds the shunt's product to the project from a temporary product database and creates
        /// the shunt part for its valve configuration (3001 control and balancing valve, 3002
        /// adjustable control valve, 3003 pressure independent control valve), with the shunt
        /// XML kept on it. Returns the part's handle, or null.
        /// </summary>
        private string CreateShuntPart(Models.Shunt.Shunt shunt, Point3D position, Vector3D direction, Vector3D normal)
        {
            var qpdManager = new QPDManager();
            qpdManager.OpenTempDb(ref shunt);
            qpdManager.CreateShuntRecords(shunt);
            qpdManager.CloseDB();
            string productId = shunt.LengthLimitedProductID(30);
            int added = MagiCom.AddDeviceToBelviLixProject(shunt.QpdFileName, ShuntClassName, shunt.UserCode, productId, productId);
            qpdManager.DeleteDB(shunt.QpdFileName);
            if (added != 0)
            {
                return null;
            }

            string qv = Invariant(shunt.SecCircuit.Flow_ls);
            string dp = Invariant(shunt.PrimCircuit.DrivingPressure_Pa);
            string deltaTMode = ((int)Models.Shunt.Shunt.DeltaTMode.BySystem).ToString();
            string deltaT = Invariant(shunt.DeltaT());
            string qvTol = Invariant(Models.Shunt.Shunt.QvTolPrs);
            string dpTol = Invariant(Models.Shunt.Shunt.DpTolPrs);
            string handle;
            switch ((Valve.ValveType)shunt.CValve.Type)
            {
                case Valve.ValveType.Adjustable:
                    // The larger kv gives the minimum pressure drop.
                    handle = MagiCom.CreateAdjustableControlValveShunt(shunt.UserCode, productId, productId, shunt.PrimCircuit.SystemId1, shunt.SecCircuit.SystemId1,
                        string.Empty, qv, dp, Invariant(shunt.CValve.KVSMax), Invariant(shunt.CValve.KVSMin), deltaTMode, deltaT, qvTol, dpTol, position, direction, normal);
                    break;
                case Valve.ValveType.PressureIndependent:
                    handle = MagiCom.CreatePressureIndependentControlValveShunt(shunt.UserCode, productId, productId, shunt.PrimCircuit.SystemId1, shunt.SecCircuit.SystemId1,
                        string.Empty, qv, dp, Invariant(shunt.CValve.DPMin_Pa), Invariant(shunt.CValve.DPMax_Pa), deltaTMode, deltaT, qvTol, dpTol, position, direction, normal);
                    break;
                default:
                    handle = MagiCom.CreateControlAndBalancingValveShunt(shunt.UserCode, productId, productId, shunt.PrimCircuit.SystemId1, shunt.SecCircuit.SystemId1,
                        string.Empty, qv, dp, Invariant(shunt.BValve?.KvForMinDp ?? 0), Invariant(shunt.BValve?.KvForMaxDp ?? 0), Invariant(shunt.CValve.KV),
                        deltaTMode, deltaT, qvTol, dpTol, position, direction, normal);
                    break;
            }
            if (string.IsNullOrEmpty(handle))
            {
                return null;
            }
            shunt.Handle = handle;
            XDataUtils.SetXrecord(handle, AppName, ShuntKey, XmlSerializeUtils.SerializeObject(shunt));
            return handle;
        }
    }
}
