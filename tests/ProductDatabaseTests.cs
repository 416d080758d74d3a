/*
 * Drives the product database wrapper through several cycles: create, write, close, reopen and
 * read, then record copy, rename, delete and locking between handles. It also checks the vector,
 * profile and solid geometry the wrapper computes. Every database file lives in a per-test temp
 * folder that Dispose removes. Reads fetch a record first and then call typed getters on that
 * current record, so the call order matters.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Qbase;
using Qdraw;
using Qmodel;
using Xunit;

namespace BelviLix.Tests
{
    /// <summary>
    /// The wrapper's product database, on the engine stand-in, and the geometry the wrapper
    /// computes itself.
    /// </summary>
    public sealed class ProductDatabaseTests : IDisposable
    {
        /// <summary>
        /// Class and attribute ids used for every record here. The Sizes + 10 lookup below relies
        /// on no attribute having that id.
        /// </summary>
        private const uint DeviceClass = 7;
        private const short Code = 1, Size = 2, Flow = 3, Sizes = 4, Curve = 5, Points = 6;

        /// <summary>
        /// Sequential layout keeps the two floats in declared order, so the struct has the fixed
        /// eight-byte shape that setStruct and getStruct marshal.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct CurvePoint
        {
            public float Qv;
            public float Dp;
        }

        private readonly string dir = Path.Combine(Path.GetTempPath(), "qpd-" + Guid.NewGuid().ToString("N"));

        public ProductDatabaseTests() => Directory.CreateDirectory(dir);

        public void Dispose() => Directory.Delete(dir, true);

        /// <summary>
        /// A record is created, filled and saved in that order. Each step is asserted so a failure
        /// points at that step.
        /// </summary>
        private static void Device(CQbaseFile db, string id, string code, short size, double flow)
        {
            Assert.True(db.createRec(DeviceClass, id));
            Assert.True(db.setStr(Code, code));
            Assert.True(db.setShort(Size, size));
            Assert.True(db.setDouble(Flow, flow));
            Assert.True(db.saveRec());
        }

        [Fact]
        public void DatabaseIsWrittenClosedReopenedAndReadBack()
        {
            string qpd = Path.Combine(dir, "devices.qpd"), ddq = Path.Combine(dir, "MagiQPD.ddq");
            var db = new CQbaseFile();
            // The last argument, true, creates the files; without it, a missing database fails to
            // open.
            Assert.True(db.openDatabase(ddq, qpd, true));
            Device(db, "D200", "ALL-200", 200, 0.5);
            Device(db, "D125", "ALL-125", 125, 0.25);
            Device(db, "D160", "ALL-160", 160, 0.25);
            // The array, struct, struct array and attachment values are added to an existing
            // record after fetching it, then saved once.
            Assert.True(db.fetchEqualRec(DeviceClass, "D125"));
            Assert.True(db.setStrArray(Sizes, new[] { "125", "160" }));
            Assert.True(db.setStruct(Curve, new CurvePoint { Qv = 10, Dp = 20 }));
            Assert.True(db.setStructArray(Points, new[] { new CurvePoint { Qv = 1, Dp = 2 }, new CurvePoint { Qv = 3, Dp = 4 } }));
            Assert.True(db.setAttachment(new MemoryStream(new byte[] { 1, 2, 3 })));
            Assert.True(db.saveRec());
            // Closing and disposing before reopening with a new handle shows the data was written
            // to the file.
            Assert.True(db.closeDatabase());
            db.Dispose();

            var read = new CQbaseFile();
            Assert.True(read.openDatabase(ddq, qpd));
            Assert.True(read.fetchEqualRec(DeviceClass, "D125"));
            string text = null, id = null;
            short size = 0;
            string[] sizes = null;
            Assert.True(read.getStr(Code, ref text));
            Assert.Equal("ALL-125", text);
            Assert.True(read.getShort(Size, ref size));
            Assert.Equal(125, size);
            Assert.True(read.getStrArray(Sizes, ref sizes));
            Assert.Equal(new[] { "125", "160" }, sizes);
            // getStruct and getStructArray take the element type and return object, so their
            // results are cast back.
            Assert.Equal(20f, ((CurvePoint)read.getStruct(Curve, typeof(CurvePoint))).Dp);
            var points = (CurvePoint[])read.getStructArray(Points, typeof(CurvePoint));
            Assert.Equal(new[] { 1f, 3f }, new[] { points[0].Qv, points[1].Qv });
            var attachment = new MemoryStream();
            Assert.True(read.getAttachment(ref attachment));
            Assert.Equal(new byte[] { 1, 2, 3 }, attachment.ToArray());
            CQbAttributeIterator attributes = null;
            Assert.True(read.getAttributeIterator(ref attributes));
            // Six attributes were set on D125, and the attachment is not counted among them.
            Assert.Equal(6, attributes.nmbOfAttributes());

            // A filter picks the members of the class that match, in object id order.
            read.resetFilters();
            // D125 and D160 both have flow 0.25 and come back in id order, although D200 was saved
            // first and D125 before D160.
            Assert.True(read.setFilter(Flow, "=", "0.25"));
            Assert.True(read.fetchFirstMember(DeviceClass));
            Assert.True(read.getObjId(ref id));
            Assert.Equal("D125", id);
            Assert.True(read.fetchNextMember());
            Assert.True(read.getObjId(ref id));
            Assert.Equal("D160", id);
            Assert.False(read.fetchNextMember());
            // The size filter is added without resetFilters, so both conditions apply and only
            // D160 remains.
            Assert.True(read.setFilter(Size, ">", "150"));
            Assert.True(read.fetchFirstMember(DeviceClass));
            Assert.True(read.getObjId(ref id));
            Assert.Equal("D160", id);

            // A record that isn't there, and an attribute that isn't there.
            Assert.False(read.fetchEqualRec(DeviceClass, "D999"));
            // A failed fetch leaves a nonzero error code.
            Assert.NotEqual(0, read.getLastError());
            // Asking for an unused attribute id fails, and reading a string attribute as a struct
            // array yields null.
            Assert.False(read.getStr(Sizes + 10, ref text));
            Assert.Null(read.getStructArray(Code, typeof(CurvePoint)));
            Assert.False(new CQbaseFile().openDatabase(ddq, Path.Combine(dir, "missing.qpd")));
            read.Dispose();
        }

        [Fact]
        public void RecordsAreCopiedRenamedAndDeletedBetweenDatabases()
        {
            string ddq = Path.Combine(dir, "MagiQPD.ddq");
            var source = new CQbaseFile();
            var target = new CQbaseFile();
            Assert.True(source.openDatabase(ddq, Path.Combine(dir, "source.qpd"), true));
            Assert.True(target.openDatabase(ddq, Path.Combine(dir, "target.qpd"), true));
            Device(source, "D100", "ALL-100", 100, 0.1);

            CQbRecord rec = null;
            // copyRecTo fills a separate CQbRecord from the source's current record, which here is
            // D100, just saved.
            Assert.True(source.copyRecTo(ref rec));
            Assert.True(rec.dataOk());
            Assert.True(target.copyRecFrom(rec));
            Assert.True(target.isRecEqualTo(rec));
            Assert.True(target.saveRec());
            Assert.True(target.fetchEqualRec(DeviceClass, "D100"));
            // Renaming and saving leaves the original D100 in place, so it is deleted separately
            // and that deletion is saved too.
            Assert.True(target.setObjId("D100-copy"));
            Assert.True(target.saveRec());
            Assert.True(target.deleteRec(DeviceClass, "D100"));
            Assert.True(target.saveRec());

            var stream = new MemoryStream();
            // The stream buffer holds the same bytes the file has after closing.
            Assert.True(target.writeStreamBuffer(ref stream));
            Assert.True(target.closeDatabase());
            Assert.Equal(File.ReadAllBytes(Path.Combine(dir, "target.qpd")), stream.ToArray());
            Assert.True(target.openDatabase(ddq, Path.Combine(dir, "target.qpd")));
            Assert.False(target.fetchEqualRec(DeviceClass, "D100"));
            Assert.True(target.fetchEqualRec(DeviceClass, "D100-copy"));
            string code = null;
            Assert.True(target.getStr(Code, ref code));
            Assert.Equal("ALL-100", code);

            // An update lock keeps another handle on the same file from writing.
            var other = new CQbaseFile();
            Assert.True(other.openDatabase(ddq, Path.Combine(dir, "target.qpd")));
            // While target holds the update lock, other can neither take a read lock nor save,
            // though fetching still works. After endLock the save goes through.
            Assert.True(target.lockForUpdate());
            Assert.False(other.lockForRead());
            Assert.True(other.fetchEqualRec(DeviceClass, "D100-copy"));
            Assert.False(other.saveRec());
            Assert.True(target.endLock());
            Assert.True(other.saveRec());
            other.Dispose();
            target.Dispose();
            source.Dispose();
        }

        [Fact]
        public void VectorsProfilesAndSolidsComputeTheirDerivedGeometry()
        {
            var x = new C3dVector();
            x.set(0, 1, 0);
            var z = new C3dVector();
            z.set(0, 0, 2);
            // z × x = (0·0 − 2·1, 2·0 − 0·0, 0·1 − 0·0) = (−2, 0, 0). A null argument gives null,
            // and a zero vector cannot be normalized.
            C3dVector cross = z.crossProductWith(x);
            Assert.Equal(new[] { -2.0, 0, 0 }, new[] { cross.dx, cross.dy, cross.dz });
            Assert.Null(z.crossProductWith(null));
            Assert.False(new C3dVector().normalize());

            var profile = new CProfile();
            // A new profile starts with y along (0,1,0). After x and z are set, y is the unit
            // vector of z × x, so (−2,0,0) scales to (−1,0,0).
            Assert.Equal(new[] { 0.0, 1, 0 }, new[] { profile.yDirection.dx, profile.yDirection.dy, profile.yDirection.dz });
            profile.setVx(0, 1, 0);
            profile.setVz(0, 0, 2);
            Assert.Equal(new[] { -1.0, 0, 0 }, new[] { profile.yDirection.dx, profile.yDirection.dy, profile.yDirection.dz });
            // A corner count alone leaves the profile a curve with no polygon corners. Only after
            // the polygon type is set are the six corners reported.
            profile.setNmbOfCorners(6);
            Assert.True(profile.isCurve);
            Assert.Equal(0, profile.nPolygonCorners);
            profile.setTypeId((sbyte)profileTypeId.prPolygon);
            Assert.True(profile.isPolygon);
            Assert.Equal(6, profile.nPolygonCorners);

            var solid = new CSolid();
            Assert.Equal(solidTypeId.solidUnknown, solid.typeId);
            solid.setTypeId((sbyte)solidTypeId.solidExtrusion);
            // For an extrusion the first id is the outer profile and the rest are holes. So the
            // holes are 11 and 12, and there is no end profile.
            solid.addProfileId(10);
            solid.addProfileId(11);
            solid.addProfileId(12);
            Assert.Equal(new[] { 11, 12 }, solid.holeProfileIds);
            Assert.Equal(0, solid.endProfileId);
            // Switching to a blend rereads the same ids: the second id becomes the end profile and
            // there are no holes.
            solid.setTypeId((sbyte)solidTypeId.solidBlend);
            Assert.Equal(11, solid.endProfileId);
            Assert.Null(solid.holeProfileIds);
        }
    }
}
