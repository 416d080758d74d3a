/*
 * Checks product model classes and the drawing converter through their public calls: XML round
 * trips of air devices, silencers, hoods and shunts, shunt flow and valve sizing arithmetic, the
 * shunt update decision through a recording service subclass, schema validation of product XML, a
 * tolerance comparison, and conversion of a small DXF file into a base64 node string. Each test
 * builds its input inline, so every expected number can be traced from the literals in the same
 * method.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelviLix.Plugins;
using BelviLix.Plugins.Common;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Hood;
using BelviLix.Plugins.Models.Shunt;
using BelviLix.Plugins.Models.Ventilation;
using BelviLix.Plugins.Schemas;
using ModelConverter;
using Xunit;

namespace BelviLix.Tests
{
    /// <summary>
    /// Product models (011) and the DXF converter (005). Models that name WPF types (roof inlet,
    /// customer data, AHU, spaces) do not load under Mono and are compiled only.
    /// </summary>
    public class ModelTests
    {
        /// <summary>
        /// One device with two variants, where only the first carries selected="1". That variant
        /// has its own ALL-area product code, a decimal airflow and one additional parameter, so
        /// tests can tell the selected variant's values apart from the device-level ATD-ALL code.
        /// The schema test reuses this string and breaks it by text replacement.
        /// </summary>
        private const string AirDeviceXml =
            "<air_device><id>ATD1</id><class>dSupplyType</class>" +
            "<product_codes><product_code area=\"ALL\" value=\"ATD-ALL\" /></product_codes>" +
            "<air_device_dim_data><flow_min_ls>10</flow_min_ls><function>1</function></air_device_dim_data>" +
            "<variants><variant selected=\"1\"><id>ATD1-125</id><product_codes><product_code area=\"ALL\" value=\"ATD-125\" /></product_codes>" +
            "<airflow_ls>35.5</airflow_ls><additional_params><param key=\"colour\" value=\"white\" /></additional_params></variant>" +
            "<variant><id>ATD1-160</id><airflow_ls>60</airflow_ls></variant></variants></air_device>";

        [Fact]
        public void ProductXmlRoundTrips()
        {
            var device = XmlSerializeUtils.DeserializeObject<AirDevice>(AirDeviceXml);
            // The ALL code comes from the selected variant, not from the device, so ATD-125 is
            // expected rather than ATD-ALL.
            Assert.Equal("ATD-125", device.GetSelectedVariantProductCodeAll());
            // Variants is read through a cast to AirDeviceVariant to reach AirFlow, which is
            // parsed as 35.5 from airflow_ls.
            Assert.Equal(35.5f, ((AirDeviceVariant)device.Variants[0]).AirFlow);
            Assert.Equal("white", device.Variants[0].AdditionalProperties.Single().Value);
            // Serializing and parsing again must keep the variant order, the parameter key and the
            // dimension data. The second variant has no selected flag and still survives.
            var again = XmlSerializeUtils.DeserializeObject<AirDevice>(XmlSerializeUtils.SerializeObject(device));
            Assert.Equal(new[] { "ATD1-125", "ATD1-160" }, again.Variants.Select(v => v.ID));
            Assert.Equal("colour", again.Variants[0].AdditionalProperties[0].Key);
            Assert.Equal(1, again.AirDeviceDimData.Function);

            var silencer = new Silencer { ID = "S1", UserCode = "SIL1", Variants = new List<AirDeviceVariant>() };
            string silencerXml = XmlSerializeUtils.SerializeObject(silencer);
            // The silencer writes its own root element, so parsing that text as an AirDevice
            // through TryDeserialize fails and leaves the out value null rather than throwing.
            Assert.Contains("<silencer", silencerXml);
            Assert.Equal("SIL1", XmlSerializeUtils.DeserializeObject<Silencer>(silencerXml).UserCode);
            Assert.False(XmlSerializeUtils.TryDeserialize(silencerXml, null, out AirDevice notAnAirDevice));
            Assert.Null(notAnAirDevice);

            // The module ids are derived from the qmodel_params pairs. WDT, DPT and HGT join as
            // 1200x900x400, then ENR and ESZ give (2x250) for extract and SNR and SSZ give (1x160)
            // for supply.
            var hood = XmlSerializeUtils.DeserializeObject<Hood>(
                "<hood><hood_modules><hood_module><product_id>H1</product_id>" +
                "<qmodel_params>WDT=1200;DPT=900;HGT=400;ENR=2;ESZ=250;SNR=1;SSZ=160</qmodel_params>" +
                "<exhaust_air_flow>300</exhaust_air_flow></hood_module></hood_modules></hood>");
            // The module is read after a serialize and parse round trip, so the derived ids and
            // the extract flow must still come out on the second parse, not just the first.
            HoodModule module = XmlSerializeUtils.DeserializeObject<Hood>(XmlSerializeUtils.SerializeObject(hood)).HoodModules.Single();
            Assert.Equal("-1200x900x400-(2x250)", module.DbIdExtract);
            Assert.Equal("-1200x900x400-(1x160)", module.DbIdSupply);
            Assert.Equal(300, module.ExtractAirFlow);

            var shunt = new Shunt
            {
                UserCode = "SH1",
                QModelID = "model-a",
                QModelParams = "SID=L;D=25",
                CValve = new ControlValve { Type = (int)Valve.ValveType.PressureIndependent, DPMin_Pa = 5000, KVSMin = 1 },
                PrimCircuit = new PrimaryCircuit { Flow_ls = 0.5, FlowFunction = (int)PrimaryCircuit.FlowType.Variable },
            };
            // For a pressure-independent control valve dp_min is written but kvs_min is left out.
            // Switching the type to Adjustable at the end makes kvs_min appear with value 1.
            string shuntXml = XmlSerializeUtils.SerializeObject(shunt);
            Assert.Contains("<dp_min>5000</dp_min>", shuntXml);
            Assert.DoesNotContain("kvs_min", shuntXml);
            Shunt shuntBack = XmlSerializeUtils.DeserializeObject<Shunt>(shuntXml);
            // QModelID comes back upper-cased, yet Equals still holds against the original, which
            // has model-a in lower case.
            Assert.Equal("MODEL-A", shuntBack.QModelID);
            Assert.True(shuntBack.Equals(shunt));
            shunt.CValve.Type = (int)Valve.ValveType.Adjustable;
            Assert.Contains("<kvs_min>1</kvs_min>", XmlSerializeUtils.SerializeObject(shunt));
        }

        [Fact]
        public void ShuntRulesBalanceFlowsAndSizeTheBalancingValve()
        {
            // The primary circuit at 60/40 gives a 20 degree difference and the secondary at 50/40
            // gives 10. The control valve sits on the primary side with a 9000 Pa drop out of
            // 25000 Pa driving pressure.
            var shunt = new Shunt
            {
                PrimCircuit = new PrimaryCircuit { TempSupply = "60", TempReturn = "40", DrivingPressure_Pa = 25000 },
                SecCircuit = new SecondaryCircuit { Flow_ls = 1.0, TempSupply = "50", TempReturn = "40" },
                CValve = new ControlValve { Position = (short)ControlValve.ValvePosition.Primary, PressureDrop_Pa = 9000 },
                BValve = new BalancingValve(),
            };
            // The primary flow scales the secondary flow by the ratio of the temperature
            // differences: 1.0 l/s × 10 / 20 = 0.5 l/s.
            shunt.PrimCircuit.CalculateFlow(shunt.SecCircuit);
            Assert.Equal(0.5, shunt.PrimCircuit.Flow_ls, 6);
            // Kv follows q / sqrt(dp). 0.5 l/s is 1.8 m³/h, the pressure left for the balancing
            // valve is 25000 − 9000 = 16000 Pa or 0.16 bar, and 1.8 / 0.4 = 4.5. The shunt is
            // passed into its own method as the argument.
            shunt.CalculateBValveKV(shunt);
            Assert.Equal(4.5, shunt.BValve.KV, 6);
            shunt.BValve.KV = 2.5;
            // With Kv 2.5 the minimum drop is (1.8 / 2.5)² = 0.5184 bar, returned as 51.84 in kPa.
            // The maximum uses 2.375, which is 95 % of the Kv, giving about 57.4. A valve with no
            // Kv set returns 0.
            Assert.Equal(51.84, shunt.BValve.CalcMinPressureDropWithKv(0.5), 6);
            Assert.Equal(Math.Pow(18 / 2.375, 2), shunt.BValve.CalcMaxPressureDropWithKv(0.5), 6);
            Assert.Equal(0, new BalancingValve().CalcMinPressureDropWithKv(0.5));
            // DeltaT reports the primary difference of 20, not the secondary 10.
            Assert.Equal(20, shunt.DeltaT());

            shunt.CValve.Type = (int)Valve.ValveType.ControlAndBalancing;
            Assert.True(shunt.IsControlAndBalancingValveShunt());
            shunt.CValve.Type = (int)Valve.ValveType.PressureIndependent;
            Assert.False(shunt.IsControlAndBalancingValveShunt());
            // This check holds for this manufacturer and product code when CalcToolData is empty.
            Assert.True(new Shunt { Manufacturer = "Prema", ProductCode = "PRU-2-25", CalcToolData = "" }.IsPremaShuntWithoutMainPump());
        }

        /// <summary>
        /// Subclass that records which unit operation the update logic picks and lets a test force
        /// success or failure. The data and pressure-requirement hooks do nothing, and insert
        /// throws, so any insert on these paths would fail the test.
        /// </summary>
        private class RecordingShuntService : ShuntService
        {
            public List<string> Calls { get; } = new List<string>();

            public bool Succeeds { get; set; } = true;

            public override bool InsertShunt(Shunt shunt) => throw new NotSupportedException();

            public override bool UpdateShuntUnit(Shunt belviLixShunt, Shunt updatedShunt)
            {
                // Putting the user code in each entry lets tests assert both the operation chosen
                // and the order of the units.
                Calls.Add("update " + updatedShunt.UserCode);
                return Succeeds;
            }

            public override bool ReplaceShuntUnit(Shunt belviLixShunt, Shunt updatedShunt)
            {
                Calls.Add("replace " + updatedShunt.UserCode);
                return Succeeds;
            }

            public override void UpdateShuntData(ref Shunt shunt, List<BelviLixProjectSystem> systems1, List<BelviLixProjectSystem> systems2) { }

            public override void UpdateShuntPressureReq(ref Shunt shunt, double? primaryPressure) { }
        }

        /// <summary>
        /// Units differ only by user code, model id and calculation status. Every unit gets the
        /// same QModelParams, so the model id alone decides between update and replace.
        /// </summary>
        private static Shunt Unit(string userCode, string model, short status = 0) =>
            new Shunt { UserCode = userCode, QModelID = model, QModelParams = "SID=R;D=20", CalcStatus = status };

        [Fact]
        public void ShuntsAreUpdatedInPlaceOrReplacedByTheirProductData()
        {
            var service = new RecordingShuntService();
            // An unchanged model id takes the in-place path, and the message joins two lines with
            // CRLF.
            Assert.Equal(ShuntService.UpdateStatus.AutoUpdate, service.UpdateSingleShunt(Unit("A", "M1"), Unit("A", "M1"), out string message));
            Assert.Equal("Shunt A updated successfully.\r\nNo changes in shunt unit geometry.", message);
            // A changed model id takes the replace path, and the message ends with the new unit's
            // ProductCode.
            Assert.Equal(ShuntService.UpdateStatus.ReplaceUpdate, service.UpdateSingleShunt(Unit("B", "M1"), Unit("B", "M2"), out message));
            Assert.EndsWith("New unit is " + Unit("B", "M2").ProductCode + ".", message);
            service.Succeeds = false;
            // With Succeeds false, both the update path and the replace path report Failure.
            Assert.Equal(ShuntService.UpdateStatus.Failure, service.UpdateSingleShunt(Unit("C", "M1"), Unit("C", "M1"), out message));
            Assert.Equal("Shunt C update failed.", message);
            Assert.Equal(ShuntService.UpdateStatus.Failure, service.UpdateSingleShunt(Unit("C", "M1"), Unit("C", "M2"), out message));
            service.Succeeds = true;
            // Calls is cleared so the later assertion sees only the batch run.
            service.Calls.Clear();

            // Results follow the five updated units. D (success) and G (status 0) are updated in
            // place, and E (warning, new model) is replaced. F (error) is left alone with no call.
            // H has no counterpart among the four current units, so it fails without a call.
            List<int> results = service.UpdateMultipleShunts(
                new List<Shunt> { Unit("D", "M1"), Unit("E", "M1"), Unit("F", "M1"), Unit("G", "M1") },
                new List<Shunt>
                {
                    Unit("D", "M1", (short)Shunt.CalcStatusValue.Success),
                    Unit("E", "M2", (short)Shunt.CalcStatusValue.Warning),
                    Unit("F", "M1", (short)Shunt.CalcStatusValue.Error),
                    Unit("G", "M1"),
                    Unit("H", "M1"),
                });
            Assert.Equal(new[] { ShuntService.UpdateStatus.AutoUpdate, ShuntService.UpdateStatus.ReplaceUpdate, ShuntService.UpdateStatus.NotUpdated,
                ShuntService.UpdateStatus.AutoUpdate, ShuntService.UpdateStatus.Failure }, results);
            Assert.Equal(new[] { "update D", "replace E", "update G" }, service.Calls);
        }

        [Fact]
        public void SchemaValidationAcceptsAGoodAirDeviceAndRefusesABadOne()
        {
            // The validator names the schema with a Windows path; on Linux that is one file name.
            string dir = Path.GetDirectoryName(typeof(ProductXmlSchemaValidator).Assembly.Location);
            // Creating a file whose name contains the backslash lets the validator find the
            // schema. The copy is made only when that file is absent.
            string windowsName = Path.Combine(dir, @"XmlSchemas\AirDeviceSchema.xsd");
            if (!File.Exists(windowsName))
                File.Copy(Path.Combine(dir, "XmlSchemas", "AirDeviceSchema.xsd"), windowsName);
            var validator = new ProductXmlSchemaValidator();
            string message = null;

            // On success the message stays null.
            Assert.True(validator.Validate(AirDeviceXml, ProductXmlSchemaValidator.ValidationClass.AirDevice, ref message));
            Assert.Null(message);
            // Removing the device id fails validation with a message that mentions id. Replacing
            // 35.5 with text then fails on the numeric airflow.
            Assert.False(validator.Validate(AirDeviceXml.Replace("<id>ATD1</id>", ""), ProductXmlSchemaValidator.ValidationClass.AirDevice, ref message));
            Assert.Contains("id", message);
            Assert.False(validator.Validate(AirDeviceXml.Replace("35.5", "lots"), ProductXmlSchemaValidator.ValidationClass.AirDevice, ref message));
            // The heating-device class accepts even a bare element.
            Assert.True(validator.Validate("<anything />", ProductXmlSchemaValidator.ValidationClass.HeatingDevice, ref message));
        }

        [Fact]
        public void ApproximateEqualityUsesTheTolerance()
        {
            // A tolerance of 1.0 accepts a difference of 0.9 and refuses a difference of 1.1.
            Assert.True(1.0.IsApproximatelyEqualTo(1.9, 1.0));
            Assert.False(1.0.IsApproximatelyEqualTo(2.1, 1.0));
        }

        /// <summary>
        /// Joins DXF group codes and values one per line with a trailing newline, which is the line
        /// layout a DXF file uses.
        /// </summary>
        private static string Dxf(params string[] pairs) => string.Join("\n", pairs) + "\n";

        [Fact]
        public void DxfDrawingBecomesAMeshModelString()
        {
            // A unique temp name keeps separate runs apart, and the finally block deletes the
            // file.
            string file = Path.Combine(Path.GetTempPath(), "drawing-" + Guid.NewGuid().ToString("N") + ".dxf");
            File.WriteAllText(file, Dxf(
                "0", "SECTION", "2", "BLOCKS",
                "0", "BLOCK", "2", "FAN", "10", "0", "20", "0", "30", "0",
                "0", "LWPOLYLINE", "90", "2", "10", "0", "20", "0", "10", "1", "20", "0",
                "0", "ENDBLK",
                "0", "ENDSEC",
                "0", "SECTION", "2", "ENTITIES",
                "0", "LINE", "10", "1", "20", "2", "30", "3", "11", "4", "21", "5", "31", "6",
                "0", "3DFACE", "10", "0", "20", "0", "30", "0", "11", "1", "21", "0", "31", "0", "12", "1", "22", "1", "32", "0", "13", "0", "23", "1", "33", "0",
                "0", "CIRCLE", "10", "5", "20", "5", "30", "0", "40", "2",
                "0", "INSERT", "2", "FAN", "10", "10", "20", "20", "30", "0",
                "0", "SPLINE", "71", "1", "10", "0", "20", "0", "30", "0", "10", "2", "20", "2", "30", "0",
                "0", "ENDSEC", "0", "EOF"));
            try
            {
                // Every node takes 28 bytes of the decoded string, so the byte length divided by
                // 28 must equal the returned count.
                int nodes = ModelHelper.ToGmModelString(file, out string model, true, true, true, true, true);
                byte[] bytes = Convert.FromBase64String(model);
                Assert.Equal(bytes.Length / 28, nodes);
                // colour 1; insert 1 + 2; face 1 + 4; line 1 + 2; spline 1 + 3; circle 2
                Assert.Equal(1 + 3 + 5 + 3 + 4 + 2, nodes);
                // Following the order in the comment above, node 0 is the colour, node 1 is the
                // insert's own node and node 2 is its first vertex. That vertex is the block
                // polyline's start (0,0) moved to the insert point (10,20,0). The three floats
                // start 4 bytes into each node.
                float[] insertVertex = Enumerable.Range(0, 3).Select(i => BitConverter.ToSingle(bytes, 2 * 28 + 4 + 4 * i)).ToArray();
                Assert.Equal(new[] { 10f, 20f, 0f }, insertVertex);
                // Nodes 12 to 15 belong to the spline, so node 14 is its middle point (1,1,0). It
                // lies halfway between the control points (0,0,0) and (2,2,0).
                float[] splineMiddle = Enumerable.Range(0, 3).Select(i => BitConverter.ToSingle(bytes, 14 * 28 + 4 + 4 * i)).ToArray();
                Assert.Equal(new[] { 1f, 1f, 0f }, splineMiddle);

                // With only the fourth flag set, the count falls to 1 + 3.
                Assert.Equal(1 + 3, ModelHelper.ToGmModelString(file, out model, false, false, false, true, false));
                // A missing file yields a zero count and an empty model string rather than an
                // exception.
                Assert.Equal(0, ModelHelper.ToGmModelString(file + ".missing", out model, true, true, true, true, true));
                Assert.Equal(string.Empty, model);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
