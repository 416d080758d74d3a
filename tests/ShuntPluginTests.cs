/*
 * Tests the recalculation of shunts through a sizing web service, and the reading of project
 * systems and shunt circuit values from the CAD host. The first test points the plug-in's service
 * setting at a local ShuntSizingService and checks the sized valve, pressure and model against the
 * standard Kv arithmetic for the input flow and pressure. The second test resets the static
 * MagiCOM host state, sets project and part attributes, and adds two drawing lines. It then has
 * the application list systems, pick one through a queued editor answer, and fill a shunt from the
 * host. The "CAD host" collection keeps these tests from running in parallel with others that use
 * the same host.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using BelviLix.Plugins;
using BelviLix.Plugins.Products.AutoCAD.Shunt;
using BelviLix.Plugins.Models.Shunt;
using BelviLix.Plugins.Siemens.CM;
using SizingService;
using Xunit;

namespace BelviLix.Tests
{
    /// <summary>
    /// The shunt plug-in (004 + 007 on 014). Its start (the plug-in's constructor sets customer
    /// data, which names WPF colours), its dialogs and the shunt parts (placed by WPF points) are
    /// compiled, not run; the web service sizing and the host data that the commands read run.
    /// </summary>
    [Collection("CAD host")]
    public class ShuntPluginTests
    {
        /// <summary>
        /// Builds one shunt with an adjustable valve, the given primary flow (l/s) and driving
        /// pressure (Pa), and the given secondary flow. Its info rows hold DN 25 and Kvs 1, which
        /// sizing is expected to replace.
        /// </summary>
        private static Shunt Unit(double primaryFlow, double drivingPressure, double secondaryFlow) => new Shunt
        {
            UserCode = "SH1",
            CalcToolData = "<Shunt>0</Shunt><MaxVattenhastighet>1</MaxVattenhastighet>",
            CValve = new ControlValve { Type = (int)Valve.ValveType.Adjustable },
            PrimCircuit = new PrimaryCircuit { Flow_ls = primaryFlow, DrivingPressure_Pa = drivingPressure },
            SecCircuit = new SecondaryCircuit { Flow_ls = secondaryFlow, PressureDrop_pa = 5000 },
            ProductInfo = { new ProductInfoItem { Item = "DN", Value = "25" }, new ProductInfoItem { Item = "Kvs", Value = "1" } },
        };

        [Fact]
        public void ShuntsAreRecalculatedByTheSizingWebService()
        {
            using (var service = new ShuntSizingService())
            {
                // The generated settings class is reached by reflection through its full name.
                // Overwriting the service URL setting makes the client call the local service for
                // the rest of the test.
                var settings = (ApplicationSettingsBase)typeof(SiemensCM).Assembly
                    .GetType("BelviLix.Plugins.Siemens.CM.Properties.Settings").GetProperty("Default").GetValue(null);
                settings["BelviLix_Plugins_Siemens_CM_BelreNiaWS_belreNia_x0020_Service"] = service.Url;
                int code = 0;
                string message = null;

                var shunts = new Shunts { Unit(0.5, 20000, 0.8) };
                // Worked numbers: 0.5 l/s is 1.8 m³/h and 20000 Pa is 0.2 bar, so KVSMin is
                // 1.8/√0.2 ≈ 4.02. With the chosen Kvs of 6.3, the valve drop is (1.8/6.3)² bar ≈
                // 8.16 kPa.
                Shunt sized = Assert.Single(new SiemensCM().StartRecalculateOperation(new Version(1, 0), "Shunt", shunts, ref code, ref message));
                Assert.Equal(0, code);
                Assert.Equal("EASY_DN32-KVS6.3", sized.ProductCode);
                Assert.Equal(6.3, sized.CValve.KVSMax);
                Assert.Equal(1.8 / Math.Sqrt(0.2), sized.CValve.KVSMin, 4);
                Assert.Equal(100 * Math.Pow(1.8 / 6.3, 2), sized.PrimCircuit.DrivingPressure_kPa, 4);
                Assert.Equal("SIEMENS_EASYSHUNT_001", sized.QModelID);
                Assert.Equal("L=620;W=160;H=440;D=32", sized.QModelParams);
                Assert.Equal(new[] { "32", "6.3" }, sized.ProductInfo.Select(row => row.Value));
                // The input shunt's valve keeps KVSMax 0, so the result does not write back into
                // the list passed in.
                Assert.Equal(0, shunts[0].CValve.KVSMax);

                // With zero primary flow the operation returns null and sets code 1.
                Assert.Null(new SiemensCM().StartRecalculateOperation(new Version(1, 0), "Shunt", new Shunts { Unit(0, 20000, 0.8) }, ref code, ref message));
                Assert.Equal(1, code);
            }
        }
    
        [Fact]
        public void ThePrimarySystemAndTheShuntCircuitsAreReadFromTheHost()
        {
            // Resets the static host state so that attributes from earlier tests do not leak into
            // the system lists.
            MagiCOM.Reset();
            var host = new MagiCOM();
            host.SetPartAtt("", "/project/heating/system[0]/id", "H1");
            host.SetPartAtt("", "/project/heating/system[0]/temp/supply", "60");
            host.SetPartAtt("", "/project/heating/system[0]/temp/return", "40");
            host.SetPartAtt("", "/project/heating/system[1]/id", "H2");
            host.SetPartAtt("", "/project/heating/system[1]/temp/supply", "45");
            host.SetPartAtt("", "/project/heating/system[1]/temp/return", "35");
            host.SetPartAtt("", "/project/cooling/system[0]/id", "C1");
            Document doc = Application.DocumentManager.Add("");
            // Handles come back as hexadecimal strings, which is why the pipe's handle is parsed
            // in base 16 for the editor answer.
            string pipe = CadSideTests.AddLine(doc), shuntPart = CadSideTests.AddLine(doc);
            host.SetPartAtt(pipe, "/Part/System/ID", "H1");
            host.SetPartAtt(shuntPart, "/Part/Shunt/Primary/Qv/ls", "0.5");
            host.SetPartAtt(shuntPart, "/Part/Shunt/Secondary/dp/Pa", "7000");

            var application = new ShuntACADApplication("Shunt", null);
            var systems1 = new List<BelviLixProjectSystem>();
            var systems2 = new List<BelviLixProjectSystem>();
            application.GetHeatingAndCoolingSystems(ref systems1, ref systems2);
            Assert.Equal(new[] { "H1", "H2" }, systems1.Select(system => system.ID));
            // The cooling system has only an ID and no temperatures, and the test expects it to be
            // left out.
            Assert.Empty(systems2);
            // The queued answer selects the pipe, whose system ID H1 is returned. The second call
            // has no answer left and returns an empty list.
            doc.Editor.Answers.Enqueue(new[] { doc.Database.GetObjectId(false, new Handle(Convert.ToInt64(pipe, 16)), 0) });
            Assert.Equal(new[] { "H1" }, application.PrimarySystemSelection(systems1, systems2));
            Assert.Empty(application.PrimarySystemSelection(systems1, systems2));

            var shunt = new Shunt
            {
                Handle = shuntPart,
                PrimCircuit = new PrimaryCircuit { SystemId1 = "H1", Flow_ls = 0.1 },
                SecCircuit = new SecondaryCircuit { SystemId1 = "H2", Flow_ls = 0.8 },
            };
            // Temperatures come as strings from the systems named on each circuit. The primary
            // flow 0.1 is replaced by the part's 0.5, the secondary flow 0.8 is kept, and the
            // part's pressure drop "7000" becomes 7000.0.
            new ShuntACADService(application).UpdateShuntData(ref shunt, systems1, systems2);
            Assert.Equal(new object[] { "60", "40", 0.5, "45", "35", 0.8, 7000.0 }, new object[] { shunt.PrimCircuit.TempSupply,
                shunt.PrimCircuit.TempReturn, shunt.PrimCircuit.Flow_ls, shunt.SecCircuit.TempSupply, shunt.SecCircuit.TempReturn,
                shunt.SecCircuit.Flow_ls, shunt.SecCircuit.PressureDrop_pa });
        }
    }
}
