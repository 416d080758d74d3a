// Stand-in for the CAD host's managed API (not the real product), kept in memory: a drawing
// database of objects keyed by handle, its symbol tables, transactions and entities.
//
// Behaviour kept from the way the plug-in code uses it:
// - Every object added to a database gets the next handle (1, 2, 3 ...); an ObjectId refers to
//   the object itself, so two ids are equal when they name the same object.
// - A database-resident object can be changed only while it is open for write (opened ForWrite
//   in a transaction, or after UpgradeOpen); when the transaction ends it is closed again.
//   Objects not yet in a database can always be changed.
// - Abort (or Dispose without Commit) undoes what was changed through the transaction's
//   objects: appended objects are removed again, erasures, transforms, XData, Xrecord data,
//   dictionary entries and colours go back to what they were. Committing a nested transaction
//   hands its undo steps to the outer one.
// - DxfIn reads only LINE entities (points and colour) of the file's ENTITIES section.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public struct Handle : IEquatable<Handle>
    {
        public Handle(long value)
        {
            Value = value;
        }

        public long Value { get; }

        public bool Equals(Handle other) => Value == other.Value;
        public override bool Equals(object obj) => obj is Handle h && Equals(h);
        public override int GetHashCode() => Value.GetHashCode();

        /// <summary>Hexadecimal, as the plug-in stores and parses handles.</summary>
        public override string ToString() => Value.ToString("X");
    }

    public struct ObjectId : IEquatable<ObjectId>
    {
        private readonly DBObject target;

        internal ObjectId(DBObject target)
        {
            this.target = target;
        }

        internal DBObject Target => target;

        public bool IsNull => target == null;

        /// <summary>The id names an object that is (still) in its database.</summary>
        public bool IsValid => target != null && target.database != null;

        public Handle Handle => target == null ? new Handle() : target.Handle;

        /// <summary>Opens the object in the top transaction of its database.</summary>
        public DBObject GetObject(OpenMode mode)
        {
            if (!IsValid)
                throw new InvalidOperationException("The id does not name an object in a database.");
            Transaction top = target.database.TransactionManager.TopTransaction;
            if (top == null)
                throw new InvalidOperationException("No transaction is open.");
            return top.GetObject(this, mode);
        }

        public bool Equals(ObjectId other) => ReferenceEquals(target, other.target);
        public override bool Equals(object obj) => obj is ObjectId id && Equals(id);
        public override int GetHashCode() => target == null ? 0 : target.GetHashCode();
        public static bool operator ==(ObjectId a, ObjectId b) => a.Equals(b);
        public static bool operator !=(ObjectId a, ObjectId b) => !a.Equals(b);
        public override string ToString() => "(" + (target == null ? "0" : Handle.ToString()) + ")";
    }

    public enum OpenMode
    {
        ForRead,
        ForWrite
    }

    public enum DxfCode
    {
        ExtendedDataAsciiString = 1000
    }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value)
        {
            TypeCode = (short)typeCode;
            Value = value;
        }

        public short TypeCode { get; }
        public object Value { get; }

        public override string ToString() => "(" + TypeCode + "," + Value + ")";
    }

    public sealed class ResultBuffer : IEnumerable, IDisposable
    {
        private readonly List<TypedValue> values;

        public ResultBuffer(params TypedValue[] values)
        {
            this.values = new List<TypedValue>(values ?? new TypedValue[0]);
        }

        public void Add(TypedValue value)
        {
            values.Add(value);
        }

        public TypedValue[] AsArray() => values.ToArray();

        public ResultBufferEnumerator GetEnumerator() => new ResultBufferEnumerator(values);

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>Nothing to release; the values stay readable.</summary>
        public void Dispose()
        {
        }
    }

    public sealed class ResultBufferEnumerator : IEnumerator
    {
        private readonly List<TypedValue> values;
        private int index = -1;

        internal ResultBufferEnumerator(List<TypedValue> values)
        {
            this.values = values;
        }

        public TypedValue Current => values[index];

        object IEnumerator.Current => Current;

        public bool MoveNext()
        {
            if (index < values.Count)
                index++;
            return index < values.Count;
        }

        public void Reset()
        {
            index = -1;
        }
    }

    public struct Extents3d
    {
        internal Extents3d(Point3d min, Point3d max)
        {
            MinPoint = min;
            MaxPoint = max;
        }

        public Point3d MinPoint { get; }
        public Point3d MaxPoint { get; }

        internal static Extents3d? Union(Extents3d? a, Extents3d? b)
        {
            if (a == null)
                return b;
            if (b == null)
                return a;
            Extents3d x = a.Value, y = b.Value;
            return new Extents3d(
                new Point3d(Math.Min(x.MinPoint.X, y.MinPoint.X), Math.Min(x.MinPoint.Y, y.MinPoint.Y), Math.Min(x.MinPoint.Z, y.MinPoint.Z)),
                new Point3d(Math.Max(x.MaxPoint.X, y.MaxPoint.X), Math.Max(x.MaxPoint.Y, y.MaxPoint.Y), Math.Max(x.MaxPoint.Z, y.MaxPoint.Z)));
        }

        internal static Extents3d OfPoint(Point3d p) => new Extents3d(p, p);
    }

    public sealed class ObjectIdCollection : IEnumerable<ObjectId>
    {
        private readonly List<ObjectId> ids = new List<ObjectId>();

        public void Add(ObjectId id)
        {
            ids.Add(id);
        }

        public void Clear()
        {
            ids.Clear();
        }

        public IEnumerator<ObjectId> GetEnumerator() => ids.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public delegate void ObjectEventHandler(object sender, ObjectEventArgs e);

    public class ObjectEventArgs : EventArgs
    {
        internal ObjectEventArgs(DBObject dbObject)
        {
            DBObject = dbObject;
        }

        public DBObject DBObject { get; }
    }

    public abstract class DBObject : IDisposable
    {
        internal Database database;
        internal DBObject owner;
        internal bool writeEnabled;
        private Handle handle;
        private bool erased;
        private List<TypedValue> xdata = new List<TypedValue>();
        private ObjectId extensionDictionary;

        /// <summary>Null while the object is not in a database.</summary>
        public ObjectId ObjectId => database == null ? new ObjectId() : new ObjectId(this);

        public ObjectId Id => ObjectId;

        public Handle Handle => handle;

        public bool IsErased => erased;

        public ObjectId ExtensionDictionary => extensionDictionary;

        /// <summary>
        /// All XData, each application's part starting with its name (code 1001); null if none.
        /// Setting it replaces the parts of the applications named in the buffer; a part holding
        /// only the name removes that application's XData. The names must be registered.
        /// </summary>
        public ResultBuffer XData
        {
            get { return xdata.Count == 0 ? null : new ResultBuffer(xdata.ToArray()); }
            set
            {
                AssertWriteEnabled();
                TypedValue[] values = value == null ? new TypedValue[0] : value.AsArray();
                if (values.Length > 0 && values[0].TypeCode != AppNameCode)
                    throw new ArgumentException("XData must start with an application name (code 1001).");
                var result = new List<TypedValue>(xdata);
                for (int start = 0; start < values.Length;)
                {
                    int end = start + 1;
                    while (end < values.Length && values[end].TypeCode != AppNameCode)
                        end++;
                    string app = (string)values[start].Value;
                    if (database != null && !database.RegAppTable.Has(app))
                        throw new InvalidOperationException("The application name " + app + " is not registered.");
                    RemoveSection(result, app);
                    if (end - start > 1)
                        result.AddRange(values.Skip(start).Take(end - start));
                    start = end;
                }
                List<TypedValue> old = xdata;
                xdata = result;
                RecordUndo(() => xdata = old);
            }
        }

        public ResultBuffer GetXDataForApplication(string applicationName)
        {
            int start = FindSection(xdata, applicationName);
            if (start < 0)
                return null;
            int end = start + 1;
            while (end < xdata.Count && xdata[end].TypeCode != AppNameCode)
                end++;
            return new ResultBuffer(xdata.Skip(start).Take(end - start).ToArray());
        }

        public void CreateExtensionDictionary()
        {
            AssertWriteEnabled();
            if (database == null)
                throw new InvalidOperationException("The object is not in a database.");
            if (!extensionDictionary.IsNull)
                return;
            var dictionary = new DBDictionary();
            database.AddObject(dictionary, this, () => extensionDictionary = dictionary.ObjectId,
                () => extensionDictionary = new ObjectId());
        }

        public void UpgradeOpen()
        {
            if (writeEnabled || database == null)
                return;
            Transaction top = database.TransactionManager.TopTransaction;
            if (top == null)
                throw new InvalidOperationException("The object is not open in a transaction.");
            top.OpenForWrite(this);
        }

        public void DowngradeOpen()
        {
            writeEnabled = false;
        }

        public void Erase()
        {
            AssertWriteEnabled();
            if (erased)
                throw new InvalidOperationException("The object is already erased.");
            EraseInternal();
        }

        /// <summary>Nothing to release.</summary>
        public void Dispose()
        {
        }

        internal const short AppNameCode = 1001;

        internal void EraseInternal()
        {
            erased = true;
            RecordUndo(() => erased = false);
        }

        internal void SetIdentity(Database db, Handle h, DBObject ownerObject)
        {
            database = db;
            handle = h;
            owner = ownerObject;
        }

        internal void AssertWriteEnabled()
        {
            if (database != null && !writeEnabled)
                throw new InvalidOperationException("The object is not open for write.");
        }

        internal void RecordUndo(Action undo)
        {
            database?.TransactionManager.RecordUndo(undo);
        }

        /// <summary>A copy that is not in any database, with its own XData list.</summary>
        internal DBObject CloneDetached()
        {
            var copy = (DBObject)MemberwiseClone();
            copy.SetIdentity(null, new Handle(), null);
            copy.writeEnabled = false;
            copy.erased = false;
            copy.xdata = new List<TypedValue>(xdata);
            copy.extensionDictionary = new ObjectId();
            return copy;
        }

        private static int FindSection(List<TypedValue> values, string app)
        {
            for (int i = 0; i < values.Count; i++)
                if (values[i].TypeCode == AppNameCode && string.Equals((string)values[i].Value, app, StringComparison.OrdinalIgnoreCase))
                    return i;
            return -1;
        }

        private static void RemoveSection(List<TypedValue> values, string app)
        {
            int start = FindSection(values, app);
            if (start < 0)
                return;
            int end = start + 1;
            while (end < values.Count && values[end].TypeCode != AppNameCode)
                end++;
            values.RemoveRange(start, end - start);
        }
    }

    public abstract class Entity : DBObject
    {
        private int colorIndex = 256;

        /// <summary>Palette index; 256 (by layer) until set.</summary>
        public int ColorIndex
        {
            get { return colorIndex; }
            set
            {
                AssertWriteEnabled();
                int old = colorIndex;
                colorIndex = value;
                RecordUndo(() => colorIndex = old);
            }
        }

        public void TransformBy(Matrix3d transform)
        {
            AssertWriteEnabled();
            var before = (Entity)MemberwiseClone();
            ApplyTransform(transform);
            RecordUndo(() => CopyGeometryFrom(before));
        }

        /// <summary>Null when the entity has no geometry (for example an empty block).</summary>
        public Extents3d? Bounds => GetExtents(Matrix3d.Identity);

        public Extents3d GeometricExtents =>
            GetExtents(Matrix3d.Identity) ?? throw new InvalidOperationException("The entity has no extents.");

        internal abstract void ApplyTransform(Matrix3d transform);

        internal abstract void CopyGeometryFrom(Entity other);

        /// <summary>The extents of the entity after the given transform.</summary>
        internal abstract Extents3d? GetExtents(Matrix3d transform);

        internal Entity CloneTransformed(Matrix3d transform)
        {
            var copy = (Entity)CloneDetached();
            copy.ApplyTransform(transform);
            return copy;
        }
    }

    public class Line : Entity
    {
        public Line(Point3d pointer1, Point3d pointer2)
        {
            StartPoint = pointer1;
            EndPoint = pointer2;
        }

        public Point3d StartPoint { get; private set; }
        public Point3d EndPoint { get; private set; }

        internal override void ApplyTransform(Matrix3d transform)
        {
            StartPoint = StartPoint.TransformBy(transform);
            EndPoint = EndPoint.TransformBy(transform);
        }

        internal override void CopyGeometryFrom(Entity other)
        {
            var line = (Line)other;
            StartPoint = line.StartPoint;
            EndPoint = line.EndPoint;
        }

        internal override Extents3d? GetExtents(Matrix3d transform) =>
            Extents3d.Union(Extents3d.OfPoint(StartPoint.TransformBy(transform)), Extents3d.OfPoint(EndPoint.TransformBy(transform)));
    }

    /// <summary>Holds the shape of a frustum (the only solid the plug-in makes) and its placement.</summary>
    public class Solid3d : Entity
    {
        private double height, xRadius, yRadius, topXRadius;
        private bool created;
        private Matrix3d placement = Matrix3d.Identity;

        /// <summary>
        /// A frustum along Z centred on the origin: the base (radii xRadius, yRadius) at -height/2,
        /// the top (radius topXRadius in X, scaled alike in Y) at +height/2. A top radius of 0
        /// makes a cone.
        /// </summary>
        public void CreateFrustum(double height, double xRadius, double yRadius, double topXRadius)
        {
            AssertWriteEnabled();
            if (height <= 0 || xRadius <= 0 || yRadius <= 0 || topXRadius < 0)
                throw new ArgumentException("The frustum needs a positive height and base radii and a top radius of at least 0.");
            var before = (Solid3d)MemberwiseClone();
            this.height = height;
            this.xRadius = xRadius;
            this.yRadius = yRadius;
            this.topXRadius = topXRadius;
            created = true;
            placement = Matrix3d.Identity;
            RecordUndo(() => CopyGeometryFrom(before));
        }

        internal override void ApplyTransform(Matrix3d transform)
        {
            placement = transform.PostMultiplyBy(placement);
        }

        internal override void CopyGeometryFrom(Entity other)
        {
            var solid = (Solid3d)other;
            height = solid.height;
            xRadius = solid.xRadius;
            yRadius = solid.yRadius;
            topXRadius = solid.topXRadius;
            created = solid.created;
            placement = solid.placement;
        }

        /// <summary>The box around the transformed base and top ellipses.</summary>
        internal override Extents3d? GetExtents(Matrix3d transform)
        {
            if (!created)
                return null;
            Matrix3d m = transform.PostMultiplyBy(placement);
            double topYRadius = yRadius * topXRadius / xRadius;
            return Extents3d.Union(EllipseExtents(m, -height / 2, xRadius, yRadius), EllipseExtents(m, height / 2, topXRadius, topYRadius));
        }

        private static Extents3d EllipseExtents(Matrix3d m, double z, double rx, double ry)
        {
            Point3d c = new Point3d(0, 0, z).TransformBy(m);
            Vector3d u = new Vector3d(rx, 0, 0).TransformBy(m);
            Vector3d v = new Vector3d(0, ry, 0).TransformBy(m);
            double ex = Math.Sqrt(u.X * u.X + v.X * v.X), ey = Math.Sqrt(u.Y * u.Y + v.Y * v.Y), ez = Math.Sqrt(u.Z * u.Z + v.Z * v.Z);
            return new Extents3d(new Point3d(c.X - ex, c.Y - ey, c.Z - ez), new Point3d(c.X + ex, c.Y + ey, c.Z + ez));
        }
    }

    public class BlockReference : Entity
    {
        private readonly ObjectId blockTableRecord;
        private Matrix3d blockTransform;

        public BlockReference(Point3d position, ObjectId blockTableRecord)
        {
            this.blockTableRecord = blockTableRecord;
            blockTransform = Matrix3d.Displacement(position - Point3d.Origin);
        }

        public Point3d Position => Point3d.Origin.TransformBy(blockTransform);

        /// <summary>The name of the block definition.</summary>
        public string Name => (blockTableRecord.Target as BlockTableRecord)?.Name ?? "";

        /// <summary>
        /// Copies each entity of the block definition, placed as this reference places it, into
        /// the block table record that holds this reference. Each copy raises ObjectAppended;
        /// nested block references are copied as references.
        /// </summary>
        public void ExplodeToOwnerSpace()
        {
            var ownerSpace = owner as BlockTableRecord;
            if (database == null || ownerSpace == null)
                throw new InvalidOperationException("The block reference is not in a block table record.");
            foreach (Entity entity in Definition().ToList())
                ownerSpace.Append(entity.CloneTransformed(blockTransform));
        }

        internal override void ApplyTransform(Matrix3d transform)
        {
            blockTransform = transform.PostMultiplyBy(blockTransform);
        }

        internal override void CopyGeometryFrom(Entity other)
        {
            blockTransform = ((BlockReference)other).blockTransform;
        }

        internal override Extents3d? GetExtents(Matrix3d transform)
        {
            Matrix3d m = transform.PostMultiplyBy(blockTransform);
            Extents3d? result = null;
            foreach (Entity entity in Definition())
                result = Extents3d.Union(result, entity.GetExtents(m));
            return result;
        }

        private IEnumerable<Entity> Definition() =>
            (blockTableRecord.Target as BlockTableRecord)?.Entities ?? Enumerable.Empty<Entity>();
    }

    public abstract class SymbolTableRecord : DBObject
    {
        private string name = "";

        public string Name
        {
            get { return name; }
            set
            {
                AssertWriteEnabled();
                string old = name;
                name = value ?? "";
                RecordUndo(() => name = old);
            }
        }
    }

    public abstract class SymbolTable : DBObject
    {
        private readonly List<SymbolTableRecord> records = new List<SymbolTableRecord>();

        /// <summary>Names are compared without case; erased records do not count.</summary>
        public bool Has(string key) => Find(key) != null;

        /// <summary>
        /// A missing or erased name throws KeyNotFoundException in this stub. AutoCAD throws its
        /// own runtime exception with the eKeyNotFound status instead.
        /// </summary>
        public ObjectId this[string key] =>
            Find(key)?.ObjectId ?? throw new KeyNotFoundException("No record named " + key + ".");

        internal SymbolTableRecord Find(string key) =>
            records.FirstOrDefault(r => !r.IsErased && string.Equals(r.Name, key, StringComparison.OrdinalIgnoreCase));

        internal ObjectId AddRecord(SymbolTableRecord record)
        {
            if (string.IsNullOrEmpty(record.Name))
                throw new ArgumentException("A symbol table record needs a name.");
            if (Has(record.Name))
                throw new ArgumentException("A record named " + record.Name + " already exists.");
            database.AddObject(record, this, () => records.Add(record), () => records.Remove(record));
            return record.ObjectId;
        }
    }

    public sealed class BlockTable : SymbolTable
    {
    }

    public class BlockTableRecord : SymbolTableRecord, IEnumerable<ObjectId>
    {
        public const string ModelSpace = "*Model_Space";

        private readonly List<Entity> entities = new List<Entity>();

        internal IEnumerable<Entity> Entities => entities.Where(e => !e.IsErased);

        public ObjectId AppendEntity(Entity entity)
        {
            AssertWriteEnabled();
            if (database == null)
                throw new InvalidOperationException("The block table record is not in a database.");
            return Append(entity);
        }

        /// <summary>The ids of the entities in the record that are not erased.</summary>
        public IEnumerator<ObjectId> GetEnumerator() => Entities.Select(e => e.ObjectId).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal ObjectId Append(Entity entity)
        {
            database.AddObject(entity, this, () => entities.Add(entity), () => entities.Remove(entity));
            return entity.ObjectId;
        }

        internal void RemoveAll()
        {
            foreach (Entity entity in entities.ToList())
                database.RemoveObject(entity);
            entities.Clear();
        }
    }

    public sealed class RegAppTable : SymbolTable
    {
        public ObjectId Add(RegAppTableRecord value)
        {
            AssertWriteEnabled();
            return AddRecord(value);
        }
    }

    public sealed class RegAppTableRecord : SymbolTableRecord
    {
    }

    public sealed class ViewportTable : SymbolTable
    {
    }

    /// <summary>A tiled viewport; Editor.UpdateTiledViewportsInDatabase writes the current view into "*Active".</summary>
    public sealed class ViewportTableRecord : SymbolTableRecord
    {
        /// <summary>
        /// These view properties are read-only here and change only through CopyView. In AutoCAD
        /// they can be set directly on a ViewportTableRecord opened for write.
        /// </summary>
        public double Height { get; private set; }
        public double Width { get; private set; }
        public Point3d Target { get; private set; }
        public Vector3d ViewDirection { get; private set; }
        public double ViewTwist { get; private set; }

        internal void CopyView(ViewTableRecord view)
        {
            Height = view.Height;
            Width = view.Width;
            Target = view.Target;
            ViewDirection = view.ViewDirection;
            ViewTwist = view.ViewTwist;
        }
    }

    /// <summary>A view; the editor's current view is one (see Editor.SetCurrentView).</summary>
    public sealed class ViewTableRecord : SymbolTableRecord
    {
        public double Height { get; set; }
        public double Width { get; set; }
        public Point3d Target { get; set; }
        public Vector3d ViewDirection { get; set; }
        public double ViewTwist { get; set; }

        internal ViewTableRecord Copy()
        {
            var copy = (ViewTableRecord)CloneDetached();
            return copy;
        }
    }

    public sealed class DBDictionary : DBObject
    {
        private readonly Dictionary<string, DBObject> entries = new Dictionary<string, DBObject>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Adds the object to the database if needed; an entry under the same key is replaced and erased.</summary>
        public ObjectId SetAt(string searchKey, DBObject newValue)
        {
            AssertWriteEnabled();
            if (database == null)
                throw new InvalidOperationException("The dictionary is not in a database.");
            entries.TryGetValue(searchKey, out DBObject old);
            if (newValue.database == null)
                database.AddObject(newValue, this, null, null);
            entries[searchKey] = newValue;
            RecordUndo(() =>
            {
                if (old == null)
                    entries.Remove(searchKey);
                else
                    entries[searchKey] = old;
            });
            if (old != null && old != newValue)
                old.EraseInternal();
            return newValue.ObjectId;
        }

        public ObjectId GetAt(string entryName)
        {
            if (!entries.TryGetValue(entryName, out DBObject value) || value.IsErased || value.database == null)
                throw new KeyNotFoundException("No entry named " + entryName + ".");
            return value.ObjectId;
        }
    }

    public sealed class Xrecord : DBObject
    {
        private TypedValue[] data;

        /// <summary>A copy of the stored values; null until set.</summary>
        public ResultBuffer Data
        {
            get { return data == null ? null : new ResultBuffer(data); }
            set
            {
                AssertWriteEnabled();
                TypedValue[] old = data;
                data = value?.AsArray();
                RecordUndo(() => data = old);
            }
        }
    }

    public static class SymbolUtilityServices
    {
        private const string InvalidCharacters = "<>/\\\":;?*|,=`";

        /// <summary>The file name, without its extension when that is one of the given ones (comma separated).</summary>
        public static string GetSymbolNameFromPathName(string pathname, string extensions)
        {
            string name = Path.GetFileName(pathname ?? "");
            string extension = Path.GetExtension(name).TrimStart('.');
            bool listed = (extensions ?? "").Split(',').Any(e => string.Equals(e.Trim().TrimStart('.'), extension, StringComparison.OrdinalIgnoreCase));
            return listed && extension.Length > 0 ? Path.GetFileNameWithoutExtension(name) : name;
        }

        /// <summary>Replaces each character not allowed in a symbol name with an underscore.</summary>
        public static string RepairSymbolName(string symbolName, bool allowVerticalBar)
        {
            char[] chars = (symbolName ?? "").ToCharArray();
            for (int i = 0; i < chars.Length; i++)
                if (char.IsControl(chars[i]) || (InvalidCharacters.IndexOf(chars[i]) >= 0 && !(allowVerticalBar && chars[i] == '|')))
                    chars[i] = '_';
            return new string(chars);
        }
    }

    /// <summary>
    /// WorkingDatabase has no setter here, so it always follows the active document. In AutoCAD it
    /// can be set to another database, and then it need not be the active document's.
    /// </summary>
    public static class HostApplicationServices
    {
        /// <summary>The database of the active document.</summary>
        public static Database WorkingDatabase => ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
    }

    public sealed class Database : IDisposable
    {
        private readonly Dictionary<long, DBObject> objects = new Dictionary<long, DBObject>();
        private long nextHandle = 1;
        private readonly BlockTable blockTable = new BlockTable();
        private readonly ViewportTable viewportTable = new ViewportTable();

        /// <summary>
        /// Both forms make the same empty drawing: a block table with model and paper space, a
        /// registered-application table (empty) and a viewport table with "*Active".
        /// </summary>
        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            // Both constructor arguments are ignored here. In AutoCAD, buildDefaultDrawing false
            // gives a database without the default tables and records, meant to be filled by
            // ReadDwgFile. An AutoCAD default drawing also has more tables, such as layers and
            // text styles, than the three made here.
            TransactionManager = new TransactionManager(this);
            AddObject(blockTable, null, null, null);
            AddObject(RegAppTable, null, null, null);
            AddObject(viewportTable, null, null, null);
            blockTable.AddRecord(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
            blockTable.AddRecord(new BlockTableRecord { Name = "*Paper_Space" });
            ActiveViewport = new ViewportTableRecord { Name = "*Active" };
            viewportTable.AddRecord(ActiveViewport);
            ActiveViewport.CopyView(new ViewTableRecord { Height = 100.0, Width = 160.0, ViewDirection = Vector3d.ZAxis });
        }

        /// <summary>Raised after an object has been added to the database.</summary>
        public event ObjectEventHandler ObjectAppended;

        public TransactionManager TransactionManager { get; }

        public ObjectId BlockTableId => blockTable.ObjectId;
        public ObjectId RegAppTableId => RegAppTable.ObjectId;
        public ObjectId ViewportTableId => viewportTable.ObjectId;

        internal RegAppTable RegAppTable { get; } = new RegAppTable();
        internal ViewportTableRecord ActiveViewport { get; }

        /// <summary>The id of the object with this handle; an unknown handle throws ArgumentException.</summary>
        public ObjectId GetObjectId(bool createIfNotFound, Handle objHandle, int identifier)
        {
            // createIfNotFound and identifier are ignored here, so an unknown handle always
            // throws. In AutoCAD, createIfNotFound true returns an id for the handle instead of
            // failing.
            if (!objects.TryGetValue(objHandle.Value, out DBObject value))
                throw new ArgumentException("No object has the handle " + objHandle + ".", nameof(objHandle));
            return value.ObjectId;
        }

        /// <summary>Adds the LINE entities of the file's ENTITIES section to model space; the log file is not written.</summary>
        public void DxfIn(string fileName, string logFilename)
        {
            if (!File.Exists(fileName))
                throw new FileNotFoundException("The DXF file does not exist.", fileName);
            var modelSpace = (BlockTableRecord)blockTable.Find(BlockTableRecord.ModelSpace);
            string[] lines = File.ReadAllLines(fileName);
            string section = null, entity = null;
            var codes = new Dictionary<int, string>();
            for (int i = 0; i + 1 < lines.Length; i += 2)
            {
                if (!int.TryParse(lines[i].Trim(), out int code))
                    throw new InvalidDataException("Line " + (i + 1) + " of the DXF file is not a group code.");
                string value = lines[i + 1].Trim();
                if (code == 0)
                {
                    if (entity == "LINE" && section == "ENTITIES")
                        modelSpace.Append(LineFromCodes(codes));
                    entity = value;
                    codes.Clear();
                    if (value == "ENDSEC")
                        section = null;
                }
                else if (code == 2 && entity == "SECTION")
                    section = value;
                else
                    codes[code] = value;
            }
        }

        /// <summary>
        /// Copies the model-space entities of the source into the block table record named
        /// blockName, which is created, or emptied and refilled when it exists. The source is not
        /// changed. Returns the block table record's id.
        /// </summary>
        public ObjectId Insert(string blockName, Database dataBase, bool preserveSourceDatabase)
        {
            var block = (BlockTableRecord)blockTable.Find(blockName);
            if (block == null)
            {
                block = new BlockTableRecord { Name = blockName };
                blockTable.AddRecord(block);
            }
            else
            {
                block.RemoveAll();
            }
            var sourceModelSpace = (BlockTableRecord)dataBase.blockTable.Find(BlockTableRecord.ModelSpace);
            foreach (Entity entity in sourceModelSpace.Entities.ToList())
                block.Append(entity.CloneTransformed(Matrix3d.Identity));
            return block.ObjectId;
        }

        /// <summary>Nothing to release.</summary>
        public void Dispose()
        {
        }

        /// <summary>Gives the object the next handle, attaches it to its owner and raises ObjectAppended.</summary>
        internal void AddObject(DBObject value, DBObject owner, Action attach, Action detach)
        {
            if (value.database != null)
                throw new InvalidOperationException("The object is already in a database.");
            // The added object is left closed for write, so changing it after AppendEntity or
            // SetAt first needs GetObject ForWrite or UpgradeOpen. In AutoCAD, a newly created
            // object stays open for write after it is appended, until its transaction ends.
            value.SetIdentity(this, new Handle(nextHandle++), owner);
            objects.Add(value.Handle.Value, value);
            attach?.Invoke();
            TransactionManager.RecordUndo(() =>
            {
                detach?.Invoke();
                RemoveObject(value);
            });
            ObjectAppended?.Invoke(this, new ObjectEventArgs(value));
        }

        internal void RemoveObject(DBObject value)
        {
            objects.Remove(value.Handle.Value);
            value.database = null;
            value.owner = null;
            value.writeEnabled = false;
        }

        private static Line LineFromCodes(Dictionary<int, string> codes)
        {
            double Get(int code) =>
                codes.TryGetValue(code, out string text) ? double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture) : 0.0;
            var line = new Line(new Point3d(Get(10), Get(20), Get(30)), new Point3d(Get(11), Get(21), Get(31)));
            if (codes.TryGetValue(62, out string color))
                line.ColorIndex = int.Parse(color, CultureInfo.InvariantCulture);
            return line;
        }
    }

    public class TransactionManager
    {
        private readonly Database database;
        private readonly List<Transaction> open = new List<Transaction>();

        internal TransactionManager(Database database)
        {
            this.database = database;
        }

        internal Transaction TopTransaction => open.Count == 0 ? null : open[open.Count - 1];

        internal Database Database => database;

        public Transaction StartTransaction()
        {
            var transaction = new Transaction(this);
            open.Add(transaction);
            return transaction;
        }

        internal void RecordUndo(Action undo)
        {
            TopTransaction?.UndoSteps.Add(undo);
        }

        internal void End(Transaction transaction, bool commit)
        {
            if (TopTransaction != transaction)
                throw new InvalidOperationException("A transaction started inside this one is still open.");
            open.RemoveAt(open.Count - 1);
            if (commit)
                TopTransaction?.UndoSteps.AddRange(transaction.UndoSteps);
            else
                for (int i = transaction.UndoSteps.Count - 1; i >= 0; i--)
                    transaction.UndoSteps[i]();
        }
    }

    public class Transaction : IDisposable
    {
        private readonly TransactionManager manager;
        private readonly List<DBObject> openedForWrite = new List<DBObject>();
        private bool ended;

        internal Transaction(TransactionManager manager)
        {
            this.manager = manager;
        }

        internal List<Action> UndoSteps { get; } = new List<Action>();

        public DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false, false);

        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => GetObject(id, mode, openErased, false);

        /// <summary>Returns the object itself; an erased object opens only with openErased.</summary>
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            // forceOpenOnLockedLayer is ignored, as this stub has no layers. In AutoCAD, opening
            // an entity on a locked layer for write fails unless that argument is true.
            AssertOpen();
            if (id.IsNull)
                throw new ArgumentException("The object id is null.", nameof(id));
            DBObject value = id.Target;
            if (value.database != manager.Database)
                throw new ArgumentException("The object is not in this transaction's database.", nameof(id));
            if (value.IsErased && !openErased)
                throw new InvalidOperationException("The object was erased.");
            if (mode == OpenMode.ForWrite)
                OpenForWrite(value);
            return value;
        }

        /// <summary>
        /// This only checks that the object is already in this database. The add argument is
        /// ignored and nothing is taken into the transaction. In AutoCAD, add true makes the
        /// transaction own the new object and close it when the transaction ends.
        /// </summary>
        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            AssertOpen();
            if (obj.database != manager.Database)
                throw new InvalidOperationException("The object must be added to this database first.");
        }

        public void Commit()
        {
            Finish(true);
        }

        public void Abort()
        {
            Finish(false);
        }

        /// <summary>Aborts the transaction if it was neither committed nor aborted.</summary>
        public void Dispose()
        {
            if (!ended)
                Finish(false);
        }

        internal void OpenForWrite(DBObject value)
        {
            AssertOpen();
            if (value.writeEnabled)
                return;
            value.writeEnabled = true;
            openedForWrite.Add(value);
        }

        private void AssertOpen()
        {
            if (ended)
                throw new InvalidOperationException("The transaction has ended.");
        }

        private void Finish(bool commit)
        {
            AssertOpen();
            manager.End(this, commit);
            ended = true;
            foreach (DBObject value in openedForWrite)
                value.writeEnabled = false;
            openedForWrite.Clear();
        }
    }
}
