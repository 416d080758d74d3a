/*
 * Checks that QPDManager turns air device families, hood modules and shunts into product database
 * files, and that CQbaseFile reads them back. Each test builds a model object, has a manager open
 * a temporary database for it with OpenTempDb, writes or copies records, and closes the manager.
 * The test then opens the resulting file with Open, using the MagiQPD.ddq path in the per-test
 * folder, and checks the records attribute by attribute. Every file name the manager reports is
 * collected in tempFiles and deleted in Dispose together with the folder. WriteAirDevice also
 * keeps a copy named devices.qpd, so the lookup test can open the folder itself as a database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Hood;
using BelviLix.Plugins.Models.Shunt;
using BelviLix.Plugins.Models.Ventilation;
using BelviLix.Plugins.QPD;
using Magiqpd;
using Qbase;
using Xunit;

namespace BelviLix.Tests
{
    /// <summary>
    /// Temporary product databases written by QPDManager on the engine stand-in, read back
    /// through the wrapper.
    /// </summary>
    [Collection("QPDManager")]
    public sealed class QpdManagerTests : IDisposable
    {
        /// <summary>
        /// The record calls take class ids as uint, so the enum value is cast once here.
        /// </summary>
        private const uint Supply = (uint)MagiqpdClass.MAGIQPD_SUPPLY;
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own uniquely named
        /// folder.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "qpdm-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Holds database files named by the manager, which can lie outside dir. They are
        /// registered before any write that can throw, so a failing test still has them removed.
        /// </summary>
        private readonly List<string> tempFiles = new List<string>();

        public QpdManagerTests() => Directory.CreateDirectory(dir);

        public void Dispose()
        {
            // File.Delete does not throw for a missing file. A name that is registered twice, or a
            // file that was never created, therefore does not stop the folder from being removed.
            tempFiles.ForEach(File.Delete);
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// The wrapper's getters and setters take attribute ids as short.
        /// </summary>
        private static short Id(QPDAttributeId id) => (short)id;

        /// <summary>
        /// Returns null when getStr reports failure, so an absent attribute stays distinguishable
        /// from an empty string.
        /// </summary>
        private static string Str(CQbaseFile db, QPDAttributeId id)
        {
            string value = null;
            return db.getStr(Id(id), ref value) ? value : null;
        }

        /// <summary>
        /// The getShort result is ignored and the value starts at -1. Asserts therefore compare
        /// against -1 where a record is expected to carry no value.
        /// </summary>
        private static short Short(CQbaseFile db, QPDAttributeId id)
        {
            short value = -1;
            db.getShort(Id(id), ref value);
            return value;
        }

        /// <summary>
        /// Every readback opens the file against the same dictionary path in dir. The caller
        /// disposes the returned database.
        /// </summary>
        private CQbaseFile Open(string qpd)
        {
            var db = new CQbaseFile();
            Assert.True(db.openDatabase(Path.Combine(dir, "MagiQPD.ddq"), qpd));
            return db;
        }

        /// <summary>
        /// Builds one size of a family: a product code valid in all areas, geometry parameters "D="
        /// plus the size, a pressure curve with FlowRef at half the size, and one sound point. For
        /// size 160, FlowRef is 80, which the readback expects as the curve's Qv.
        /// </summary>
        private static AirDeviceVariant Variant(string id, string code, short size, bool selected = false) => new AirDeviceVariant
        {
            ID = id,
            Selected = selected ? "1" : null,
            ProductCodes = new List<ProductCode> { new ProductCode { Area = "ALL", Value = code } },
            GeometryModelParams = "D=" + size,
            AirDeviceDimData = new AirDeviceDimData { Function = 3, D1 = size },
            DpCurve = new DpCurve { FlowRef = size / 2f, DpRef = 20 },
            AirDpExponent = 2,
            SoundGeneration = new List<QvDpLwPoint> { new QvDpLwPoint { Flow = 10, Dp = 20, Lw63 = 35 } },
            Dlw = new QvDpLwPoint { Lw63 = 5, Lw8000 = 9 },
        };

        /// <summary>
        /// Builds a family F1 with an "ALL" and a "FIN" product code, geometry model M1 holding
        /// three encoded bytes, a flow range of 10 to 100, and two sizes, V1 (125) and V2 (160).
        /// Each call returns a fresh instance, so a test can change one device without affecting
        /// the others.
        /// </summary>
        private AirDevice NewAirDevice() => new AirDevice
        {
            ID = "F1",
            Class = "dSupplyType",
            GeometryModelID = "M1",
            GeometryModel64bitEncoded = Convert.ToBase64String(new byte[] { 9, 8, 7 }),
            ProductCodes = new List<ProductCode> { new ProductCode { Area = "ALL", Value = "ATD" }, new ProductCode { Area = "FIN", Value = "ATD-FI" } },
            WebLinks = new List<MarketAreaWebLink> { new MarketAreaWebLink { MarketArea = "ALL", WebLink = "http://127.0.0.1/atd" } },
            AirDeviceDimData = new AirDeviceDimData { Function = 3, FlowMin = 10, FlowMax = 100, D1 = 125 },
            Variants = new List<AirDeviceVariant> { Variant("V1", "ATD-125", 125), Variant("V2", "ATD-160", 160) },
        };

        /// <summary>
        /// An air device written to a temporary database; the database is kept in dir as devices.qpd.
        /// </summary>
        private AirDevice WriteAirDevice()
        {
            // Order matters here: the part class name is set before the temporary database is
            // opened, and the temporary file is registered before records are written. The copy is
            // taken only after CloseDB, which is the same point at which the other test compares
            // QpdMemoryStream with the file.
            var device = NewAirDevice();
            var manager = new QPDManager();
            manager.SetAirDevicePartClassName(ref device);
            manager.OpenTempDb(ref device);
            tempFiles.Add(device.QpdTempFileName);
            manager.CreateAirDeviceRecords(device);
            manager.CloseDB();
            File.Copy(device.QpdTempFileName, Path.Combine(dir, "devices.qpd"));
            return device;
        }

        [Fact]
        public void AirDeviceBecomesATemporaryDatabaseThatReadsBackAsWritten()
        {
            AirDevice device = WriteAirDevice();
            // "dSupplyType" maps to the supply part class. The memory stream must hold exactly the
            // bytes of the closed file.
            Assert.Equal("PARTCLASS_MAGIQPD_SUPPLY", device.PartClassName);
            Assert.Equal(File.ReadAllBytes(device.QpdTempFileName), device.QpdMemoryStream.ToArray());

            var db = Open(device.QpdTempFileName);
            // The family record is stored under the family ID. Its plain product code is the "ALL"
            // code, and each area code also gets its own attribute.
            Assert.True(db.fetchEqualRec(Supply, "F1"));
            Assert.Equal("ATD", Str(db, QPDAttributeId.qAID_PRODUCT_CODE));
            Assert.Equal("ATD", Str(db, QPDAttributeId.qAID_PRODUCT_CODE_ALL));
            Assert.Equal("ATD-FI", Str(db, QPDAttributeId.qAID_PRODUCT_CODE_FIN));
            Assert.Equal("M1", Str(db, QPDAttributeId.qAID_QMODEL_ID_13));
            Assert.Equal("http://127.0.0.1/atd", Str(db, QPDAttributeId.qAID_WEBLINK_MASTER));
            Assert.Equal((short)enSizingMode.SIZING_MODE_AUTO, Short(db, QPDAttributeId.qAID_SIZING_MODE));
            string[] sizes = null;
            Assert.True(db.getStrArray(Id(QPDAttributeId.qAID_WIP_ATD_SIZE_LIST), ref sizes));
            // The size list holds the variant IDs in variant order.
            Assert.Equal(new[] { "V1", "V2" }, sizes);
            var familyDim = (CAirDeviceDimData[])db.getStructArray(Id(QPDAttributeId.qAID_AIR_DEV_DIM_DATA), typeof(CAirDeviceDimData));
            // The family keeps its flow range but not its size: D1 125 is written as d1 0, while
            // FlowMax 100 becomes qvmax.
            Assert.Equal(0, familyDim.Single().d1);
            Assert.Equal(100f, familyDim[0].qvmax);

            // Each variant is a record of its own under its ID, pointing back to the family. Its
            // size 160 reappears as d1, its half-size reference flow as Qv 80, and its sound and
            // dLw values as given. It carries no sizing mode, so Short returns -1.
            Assert.True(db.fetchEqualRec(Supply, "V2"));
            Assert.Equal("F1", Str(db, QPDAttributeId.qAID_FAMILY_ID));
            Assert.Equal("D=160", Str(db, QPDAttributeId.qAID_QMODEL_PARAMS));
            Assert.Equal(160, ((CAirDeviceDimData[])db.getStructArray(Id(QPDAttributeId.qAID_AIR_DEV_DIM_DATA), typeof(CAirDeviceDimData)))[0].d1);
            Assert.Equal(80f, ((CDpCurve[])db.getStructArray(Id(QPDAttributeId.qAID_DP_CURVE), typeof(CDpCurve)))[0].Qv);
            Assert.Equal(35, ((CQvDpLwPoints[])db.getStructArray(Id(QPDAttributeId.qAID_QDPLW), typeof(CQvDpLwPoints)))[0].Lw63);
            Assert.Equal(9, ((CdLw)db.getStruct(Id(QPDAttributeId.qAID_DLW), typeof(CdLw))).dLw8000);
            Assert.Equal(-1, Short(db, QPDAttributeId.qAID_SIZING_MODE));

            // The geometry model becomes a record of its own whose attachment is the
            // base64-decoded bytes.
            Assert.True(db.fetchEqualRec((uint)MagiqpdClass.MAGIQPD_QMODEL, "M1"));
            var model = new MemoryStream();
            Assert.True(db.getAttachment(ref model));
            Assert.Equal(new byte[] { 9, 8, 7 }, model.ToArray());
            db.Dispose();

            // A family without an "ALL" code, and an exponent on a statically modelled device.
            var noAll = NewAirDevice();
            // Index 0 is the "ALL" code, so only the "FIN" code is left.
            noAll.ProductCodes.RemoveAt(0);
            var staticDevice = NewAirDevice();
            // Function 1 on every variant, combined with the AirDpExponent of 2 that Variant sets,
            // must be rejected.
            staticDevice.Variants.ForEach(v => v.AirDeviceDimData.Function = 1);
            foreach (AirDevice bad in new[] { noAll, staticDevice })
            {
                var manager = new QPDManager();
                // A foreach iteration variable cannot be passed by ref, so the device is copied
                // into a local first.
                AirDevice d = bad;
                manager.OpenTempDb(ref d);
                tempFiles.Add(d.QpdTempFileName);
                // xUnit's Assert.Throws matches the exact type, so the manager must throw a plain
                // Exception with exactly this message.
                Assert.Equal("Database handling error.", Assert.Throws<Exception>(() => manager.CreateAirDeviceRecords(d)).Message);
                manager.CloseDB();
            }
        }

        [Fact]
        public void ProductsAreFoundByProductCodeWithTheirModelAndCopiedIntoATemporaryDatabase()
        {
            WriteAirDevice();
            var lookup = new QPDManager();
            // The folder, which holds devices.qpd, is opened as the lookup database.
            lookup.OpenDb(dir);
            // A family code resolves to the family ID and a size code to the variant ID. An
            // unknown code, or a class with no matching product, yields an empty string rather
            // than null.
            Assert.Equal("F1", lookup.FindRecordIDWithProductCode("ATD", "dSupplyType"));
            Assert.Equal("V1", lookup.FindRecordIDWithProductCode("ATD-125", "dSupplyType"));
            Assert.Equal(string.Empty, lookup.FindRecordIDWithProductCode("ATD-999", "dSupplyType"));
            Assert.Equal(string.Empty, lookup.FindRecordIDWithProductCode("ATD", "noSuchClass"));
            // F1's model is found through its geometry model ID. An unknown record yields an empty
            // stream rather than an exception.
            Assert.Equal(new byte[] { 9, 8, 7 }, lookup.GetQmodelStreamForRecord(Supply, "F1").ToArray());
            Assert.Equal(0, lookup.GetQmodelStreamForRecord(Supply, "F9").Length);
            // The connection and sound readers work on the record last fetched, so V2 must be
            // fetched first. Its d1 of 160 comes back as the first dimension, with shape 0.
            Assert.True(lookup.FetchEqualRec(Supply, "V2"));
            int shape = -1;
            double d1 = 0, d2 = 0;
            lookup.GetConnectionInfoFromAirDeviceDimData(ref shape, ref d1, ref d2);
            Assert.Equal(new[] { 0.0, 160 }, new[] { shape, d1 });
            Assert.Equal(35, lookup.GetSoundGenerationAttribute().Single().Lw63);
            Assert.True(lookup.CloseDatabase());

            // A device that already exists in the database, identified only by its class and
            // product codes, with the wanted size marked by its code and Selected "1".
            var existing = new AirDevice
            {
                Class = "dSupplyType",
                DatabaseExistent = true,
                ProductCodes = new List<ProductCode> { new ProductCode { Area = "ALL", Value = "ATD" } },
                Variants = new List<AirDeviceVariant> { new AirDeviceVariant { Selected = "1", ProductCodes = new List<ProductCode> { new ProductCode { Area = "ALL", Value = "ATD-160" } } } },
            };
            var manager = new QPDManager();
            manager.OpenTempDb(ref existing);
            tempFiles.Add(existing.QpdTempFileName);
            // The copy fills in the model from the database. The family ID is found by the "ALL"
            // code, and the selected size becomes V2 at index 1 of the size list V1, V2. That
            // size's geometry parameters and the family's sizing mode are copied across, and the
            // temporary file receives both sizes plus the model record.
            manager.CopyAirDeviceRecords(ref existing, dir);
            manager.CloseDB();
            Assert.Equal("F1", existing.ID);
            Assert.Equal("V2", existing.GetSelectedVariantId());
            Assert.Equal(1u, existing.VariantSizeIndex);
            Assert.Equal("D=160", existing.Variants[0].GeometryModelParams);
            Assert.Equal((short)enSizingMode.SIZING_MODE_AUTO, existing.SizingMode);
            var copy = Open(existing.QpdTempFileName);
            Assert.True(copy.fetchEqualRec(Supply, "F1") && copy.fetchEqualRec(Supply, "V1") && copy.fetchEqualRec(Supply, "V2"));
            Assert.True(copy.fetchEqualRec((uint)MagiqpdClass.MAGIQPD_QMODEL, "M1"));
            copy.Dispose();

            // With a family code that does not exist, the copy throws, and the message starts with
            // "Product not found".
            existing.ProductCodes[0].Value = "OTHER";
            Assert.StartsWith("Database handling error. Product not found", Assert.Throws<Exception>(() => manager.CopyAirDeviceRecords(ref existing, dir)).Message);
        }

        /// <summary>
        /// Creates a record, lets the caller set its attributes, and saves it. Asserting both calls
        /// keeps a failed write from surfacing later as a missing record.
        /// </summary>
        private static void Record(CQbaseFile db, uint classId, string id, Action<CQbaseFile> set)
        {
            Assert.True(db.createRec(classId, id));
            set(db);
            Assert.True(db.saveRec());
        }

        /// <summary>
        /// Builds n items from their index. For example, Array(3, f) calls f with 0, 1 and 2.
        /// </summary>
        private static T[] Array<T>(int n, Func<int, T> item) => Enumerable.Range(0, n).Select(item).ToArray();

        [Fact]
        public void HoodModulesAreCopiedAndNarrowedFromTheHoodDatabase()
        {
            // The manager reads <plugin folder>\Databases\ as one name; on Linux that is a
            // folder beside the plugin folder.
            string databases = Path.GetDirectoryName(typeof(QPDManager).Assembly.Location) + @"\Databases\";
            // The folder must exist before the source database is created in it. The finally block
            // removes it because it lies outside dir.
            Directory.CreateDirectory(databases);
            try
            {
                var source = new CQbaseFile();
                Assert.True(source.openDatabase(Path.Combine(dir, "MagiQPD.ddq"), Path.Combine(databases, "hoods.qpd"), true));
                // The hood record is matched through its product code H1. Its device templates
                // produce the part IDs: with separator type FT, "EXT-<erotin type>" becomes
                // EXT-FT, and with HGT=400, "SUP-<height>" becomes SUP-400.
                Record(source, 5264463u, "HOOD1", db =>
                {
                    db.setStr(Id(QPDAttributeId.qAID_PRODUCT_CODE), "H1");
                    db.setStr(Id(QPDAttributeId.qAID_HOOD_DEVICES), "EXT-<erotin type>;SUP-<height>");
                    db.setStr(Id(QPDAttributeId.qAID_QMODEL_ID), "HM");
                    db.setStr(Id(QPDAttributeId.qAID_QMODEL_ID_SUPPLY), "SM");
                });
                // Three curves with a values 0, 1 and 1200, six sound points with Qv 0 to 5, and a
                // d1 of 100. Each copy narrows these differently.
                Action<CQbaseFile> curves = db =>
                {
                    db.setStructArray(Id(QPDAttributeId.qAID_ADP_CURVES), Array(3, i => new CaDpCurves { a = i == 2 ? 1200 : i, Qv = 10 * i }));
                    db.setStructArray(Id(QPDAttributeId.qAID_QDPLW), Array(6, i => new CQvDpLwPoints { Qv = i }));
                    db.setStructArray(Id(QPDAttributeId.qAID_AIR_DEV_DIM_DATA), new[] { new CAirDeviceDimData { d1 = 100 } });
                };
                Record(source, (uint)MagiqpdClass.MAGIQPD_EXTRACT, "EXT-FT", db =>
                {
                    db.setStr(Id(QPDAttributeId.qAID_PRODUCT_CODE), "EXT-FT");
                    db.setShort(Id(QPDAttributeId.qAID_SIZING_MODE), 1);
                    db.setStrArray(Id(QPDAttributeId.qAID_WIP_ATD_SIZE_LIST), new[] { "EXT-FT" });
                    curves(db);
                });
                // The base supply record SUP carries the manufacturer and sizing mode, while the
                // height-specific record SUP-400 carries the curves. The copy must combine both.
                Record(source, Supply, "SUP", db =>
                {
                    db.setStr(Id(QPDAttributeId.qAID_PRODUCT_CODE), "SUP");
                    db.setShort(Id(QPDAttributeId.qAID_SIZING_MODE), 1);
                    db.setStr(Id(QPDAttributeId.qAID_MANUFACTURER), "Maker");
                });
                Record(source, Supply, "SUP-400", db =>
                {
                    db.setStr(Id(QPDAttributeId.qAID_PRODUCT_CODE), "SUP-400");
                    curves(db);
                });
                foreach (string model in new[] { "HM", "SM" })
                    Record(source, (uint)MagiqpdClass.MAGIQPD_QMODEL, model, db => db.setAttachment(new MemoryStream(new byte[] { 1, (byte)model[0] })));
                // The source is closed before the manager reads it.
                Assert.True(source.closeDatabase());

                var hood = new Hood
                {
                    HoodModules = new List<HoodModule>
                    {
                        new HoodModule
                        {
                            // Dimensions and counts are read from these parameters. The part IDs
                            // append "-WDTxDPTxHGT-(countxsize)", which gives
                            // "EXT-FT-1200x900x400-(2x250)" for the extract part.
                            ProductId = "H1",
                            QModelParameters = "WDT=1200;DPT=900;HGT=400;ENR=2;ESZ=250;SNR=1;SSZ=160",
                            HoodSeparators = new List<HoodSeparator> { new HoodSeparator { SeparatorType = "FT", Number = 1 } },
                        },
                    },
                };
                var manager = new QPDManager();
                manager.OpenTempDb(ref hood);
                // For hoods the manager reports the file in QpdFileName rather than
                // QpdTempFileName.
                tempFiles.Add(hood.QpdFileName);
                manager.CopyHoodRecords(ref hood);
                manager.CloseDB();

                HoodModule module = hood.HoodModules[0];
                Assert.Equal("EXT-FT-1200x900x400-(2x250)", module.ExtractDeviceId);
                Assert.Equal("SUP-400-1200x900x400-(1x160)", module.SupplyDeviceId);
                // The extract record's source sizing mode 1 is handed back on the module, while
                // its copy in the temporary database is switched off.
                Assert.Equal(1, module.ExtractDeviceSizingMode);
                Assert.NotNull(hood.QpdMemoryStream);
                var temp = Open(hood.QpdFileName);
                // The copied parts are stored only under their new IDs. The extract copy keeps
                // curves a 0 and 1 and the first four sound points, takes d1 from ESZ (250), and
                // has no size list.
                Assert.False(temp.fetchEqualRec((uint)MagiqpdClass.MAGIQPD_EXTRACT, "EXT-FT"));
                Assert.True(temp.fetchEqualRec((uint)MagiqpdClass.MAGIQPD_EXTRACT, module.ExtractDeviceId));
                Assert.Equal(module.ExtractDeviceId, Str(temp, QPDAttributeId.qAID_PRODUCT_CODE));
                Assert.Equal((short)enSizingMode.SIZING_MODE_OFF, Short(temp, QPDAttributeId.qAID_SIZING_MODE));
                Assert.Equal(new[] { 0f, 1f }, ((CaDpCurves[])temp.getStructArray(Id(QPDAttributeId.qAID_ADP_CURVES), typeof(CaDpCurves))).Select(c => c.a));
                Assert.Equal(new[] { 0f, 1f, 2f, 3f }, ((CQvDpLwPoints[])temp.getStructArray(Id(QPDAttributeId.qAID_QDPLW), typeof(CQvDpLwPoints))).Select(p => p.Qv));
                Assert.Equal(250, ((CAirDeviceDimData[])temp.getStructArray(Id(QPDAttributeId.qAID_AIR_DEV_DIM_DATA), typeof(CAirDeviceDimData)))[0].d1);
                string[] sizes = null;
                Assert.False(temp.getStrArray(Id(QPDAttributeId.qAID_WIP_ATD_SIZE_LIST), ref sizes));

                // The supply copy takes its manufacturer from SUP, curves a 0 and 1200, and d1 160
                // from SSZ. Only its own model SM is checked here.
                Assert.False(temp.fetchEqualRec(Supply, "SUP"));
                Assert.True(temp.fetchEqualRec(Supply, module.SupplyDeviceId));
                Assert.Equal("Maker", Str(temp, QPDAttributeId.qAID_MANUFACTURER));
                Assert.Equal(new[] { 0f, 1200f }, ((CaDpCurves[])temp.getStructArray(Id(QPDAttributeId.qAID_ADP_CURVES), typeof(CaDpCurves))).Select(c => c.a));
                Assert.Equal(160, ((CAirDeviceDimData[])temp.getStructArray(Id(QPDAttributeId.qAID_AIR_DEV_DIM_DATA), typeof(CAirDeviceDimData)))[0].d1);
                Assert.True(temp.fetchEqualRec((uint)MagiqpdClass.MAGIQPD_QMODEL, "SM"));
                temp.Dispose();
            }
            finally
            {
                // This runs even when an assertion fails, because the folder sits beside the
                // plugin folder and is not covered by Dispose.
                Directory.Delete(databases, true);
            }
        }

        [Fact]
        public void ShuntBecomesATemporaryDatabaseWithItsPipeConnectionsAndModel()
        {
            // The model file is named in upper case, matching the stored model ID SHUNTMODEL,
            // which is the upper-cased form of "shuntmodel".
            File.WriteAllBytes(Path.Combine(dir, "SHUNTMODEL.qmd"), new byte[] { 4, 2 });
            var shunt = new Shunt
            {
                ProductID = "SHUNT-PRODUCT-ID-THAT-IS-LONGER-THAN-THIRTY",
                ProductCode = "SHUNT-CODE",
                QModelID = "shuntmodel",
                QModelParams = "SID=L;D=25",
                Manufacturer = "Maker",
                CValve = new ControlValve { Position = 1 },
            };
            // QmdPath is dir with a trailing separator, the folder the model file is written to.
            var manager = new QPDManager { QmdPath = dir + Path.DirectorySeparatorChar };
            manager.OpenTempDb(ref shunt);
            tempFiles.Add(shunt.QpdFileName);
            manager.CreateShuntRecords(shunt);
            // The stream is taken while the database is still open, and the test expects it to
            // equal the file's bytes once the database is closed.
            manager.GetDatabaseStream(ref shunt);
            manager.CloseDB();
            Assert.Equal(File.ReadAllBytes(shunt.QpdFileName), shunt.QpdMemoryStream.ToArray());

            var db = Open(shunt.QpdFileName);
            // The record ID is the product ID cut to 30 characters. The given ID is longer than
            // that, so the cut is actually exercised.
            Assert.True(db.fetchEqualRec((uint)MagiqpdClass.MAGIQPD_SHUNTSTATION, shunt.LengthLimitedProductID(30)));
            Assert.Equal(30, shunt.LengthLimitedProductID(30).Length);
            Assert.Equal("SHUNTMODEL", Str(db, QPDAttributeId.qAID_QMODEL_ID_13));
            Assert.Equal(1, Short(db, QPDAttributeId.qAID_C_VALVE_POSITION));
            // One call yields four pipe connections, 301 to 304, with functions 10, 11, 20 and 21.
            // Each takes its nominal diameter 25 from "D=25".
            var pipes = (CqpdPipeConnectionInfo[])db.getStructArray(Id(QPDAttributeId.qAID_PIPE_CONN_INFO), typeof(CqpdPipeConnectionInfo));
            Assert.Equal(new short[] { 301, 302, 303, 304 }, pipes.Select(p => p.connId));
            Assert.Equal(new short[] { 10, 11, 20, 21 }, pipes.Select(p => p.functionId));
            Assert.All(pipes, p => Assert.Equal(25f, p.dn));
            Assert.True(db.fetchEqualRec((uint)MagiqpdClass.MAGIQPD_QMODEL, "SHUNTMODEL"));
            db.Dispose();

            // Without a "D=" parameter, CreateShuntRecords throws this exact message. A fresh
            // manager and its temporary file are used so the first file stays intact.
            shunt.QModelParams = "SID=L";
            var again = new QPDManager { QmdPath = manager.QmdPath };
            again.OpenTempDb(ref shunt);
            tempFiles.Add(shunt.QpdFileName);
            Assert.Equal("Database handling error (7).", Assert.Throws<Exception>(() => again.CreateShuntRecords(shunt)).Message);
            again.CloseDB();
        }
    }
}
