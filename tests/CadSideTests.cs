/*
 * Runs CAD-side helpers against a document created inside the test. AddLine commits a line in
 * model space and returns its handle string, which the XData and Xrecord helpers then use to find
 * the entity. The second fact fills the host plug-in with attribute paths through SetPartAtt and
 * checks that MagiComUtils answers system, duct-series and device queries from those values. Tests
 * in the same xUnit collection never run in parallel, and MagiCOM keeps static state that Reset
 * clears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using BelviLix.Plugins;
using BelviLix.Plugins.AutoCAD.BL.Utils;
using Xunit;

namespace BelviLix.Tests
{
    /// <summary>
    /// The CAD side (014) on the stand-ins for the CAD host and the host plug-in. Code that names
    /// WPF types (points and vectors of parts, message boxes, customer data) is compiled, not run:
    /// that includes the ventilation service's inserts and the device install.
    /// </summary>
    [Collection("CAD host")]
    public class CadSideTests
    {
        /// <summary>
        /// Only model space is opened for write. The handle is read after Commit, once the line
        /// belongs to the database.
        /// </summary>
        internal static string AddLine(Document doc)
        {
            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                var blocks = (BlockTable)tr.GetObject(doc.Database.BlockTableId, OpenMode.ForRead);
                var model = (BlockTableRecord)tr.GetObject(blocks[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                var line = new Line(new Point3d(0, 0, 0), new Point3d(1, 0, 0));
                model.AppendEntity(line);
                tr.AddNewlyCreatedDBObject(line, true);
                tr.Commit();
                return line.Handle.ToString();
            }
        }

        [Fact]
        public void LongStringsAreKeptInXDataChunksAndReadBack()
        {
            Document doc = Application.DocumentManager.Add("");
            string handle = AddLine(doc);
            // A single XData string holds far fewer than 70000 characters, so SetXData must split
            // the text and GetXData must join the pieces again.
            string shuntXml = "<shunt>" + new string('x', 70000) + "</shunt>";

            XDataUtils.SetXData(handle, "BelviLixShunt", "data", shuntXml);
            Assert.Equal(shuntXml, XDataUtils.GetXData(handle, "BelviLixShunt", "data"));
            // An application name with no data yields an empty string rather than null.
            Assert.Equal(string.Empty, XDataUtils.GetXData(handle, "OtherApp", "data"));
            // Writing and then overwriting a second key leaves the long data key intact.
            XDataUtils.SetXData(handle, "BelviLixShunt", "calc", "ok");
            XDataUtils.SetXData(handle, "BelviLixShunt", "calc", "new");
            Assert.Equal(shuntXml, XDataUtils.GetXData(handle, "BelviLixShunt", "data"));
            Assert.Equal("new", XDataUtils.GetXData(handle, "BelviLixShunt", "calc"));
            // RemoveXData drops every key of that application.
            XDataUtils.RemoveXData(handle, "BelviLixShunt");
            Assert.Equal(string.Empty, XDataUtils.GetXData(handle, "BelviLixShunt", "data"));

            // An Xrecord holds the same long string, but a missing key gives null, unlike the
            // empty string from GetXData.
            XDataUtils.SetXrecord(handle, "BelviLixShunt", "calc", shuntXml);
            Assert.Equal(shuntXml, XDataUtils.GetXrecord(handle, "BelviLixShunt", "calc"));
            Assert.Null(XDataUtils.GetXrecord(handle, "BelviLixShunt", "missing"));
        }

        [Fact]
        public void HostPluginAnswersPartAndProjectQueriesFromWhatItWasGiven()
        {
            // Clears the static attributes and requests left by earlier tests.
            MagiCOM.Reset();
            var host = new MagiCOM();
            // An empty part id sets project-level attributes. The indexed paths describe one
            // heating system and one duct series with two sizes.
            host.SetPartAtt("", "/dwg/epjfilename", "project.epj");
            host.SetPartAtt("", "/project/heating/system[0]/id", "H1");
            host.SetPartAtt("", "/project/heating/system[0]/name", "Heating 1");
            host.SetPartAtt("", "/project/heating/system[0]/usercode", "LV1");
            host.SetPartAtt("", "/project/heating/system[0]/temp/supply", "60");
            host.SetPartAtt("", "/project/heating/system[0]/temp/return", "40");
            host.SetPartAtt("", "/project/ductwork/ductserie[0]/ID", "D1");
            host.SetPartAtt("", "/project/ductwork/ductserie[0]/name", "Round");
            host.SetPartAtt("", "/project/ductwork/ductserie[0]/size[0]/name", "125");
            host.SetPartAtt("", "/project/ductwork/ductserie[0]/size[1]/name", "160");
            MagiComUtils utils = MagiComUtils.GetMagiComUtilsInstance();

            Assert.True(utils.IsBelviLixLoaded(20151100));
            Assert.False(utils.IsBelviLixLoaded(20990100));
            // The temperatures come back as doubles parsed from "60" and "40". The heating kind
            // maps to both the system type and the pipe system type enums.
            BelviLixProjectSystem heating = utils.GetSystems("heating").Single();
            Assert.Equal(new object[] { "H1", "Heating 1", "LV1", 60.0, 40.0 },
                new object[] { heating.ID, heating.Name, heating.UserCode, heating.SupplyTemperature, heating.ReturnTemperature });
            Assert.Equal(MagiDefines.EWA_SystemType.EWA_SYSTEMTYPE_HEAT, heating.SystemTypeID);
            Assert.Equal(Utils.PipeSystemType.HEATING, heating.PipeSystemType);
            MagiProjDuctSerie serie = utils.GetDuctSeries().Single();
            Assert.Equal(new[] { "125", "160" }, serie.Sizes.Select(s => s.Name));

            // Each device add returns 0. Variant V2 of family F1 gets index 1, and the last
            // request sent to the host carries the file name in a Filename element.
            Assert.Equal(0, utils.AddDeviceToBelviLixProject("C:\\temp\\device.qpd", "dSupplyType", "SD1", "F1", "V1"));
            Assert.Equal(0, utils.AddDeviceToBelviLixProject("C:\\temp\\device.qpd", "dSupplyType", "SD2", "F1", "V2"));
            Assert.Equal(1u, utils.FindVariantSizeIndexFromFamily("dSupplyType", "F1", "V2"));
            Assert.Contains("<Filename>C:\\temp\\device.qpd</Filename>", MagiCOM.Requests.Last().Value);
            // An unknown part yields the supplied default, 0.
            Assert.Equal(0, utils.GetPartAttribute<int>("nopart", "/part/type/id", 0));
        }
    }
}
