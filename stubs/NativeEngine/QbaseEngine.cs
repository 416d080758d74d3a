// Stand-in for the native product-data engine (see README and NativeHeap.cs). This file: its
// record database (CQbase), record buffers (CQbRec) and attribute lists (CQbAttributeInfo).
// A database is one file of this stand-in's own format, written whole on every save: records
// keyed by class id and object id, each with typed attributes and an optional attachment. The
// .ddq dictionary named at open is recorded in the file, not read.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Qbase;

/// <summary>
/// One attribute value: its type code (qbDatatypeId, with ArrayFlag for arrays) and its value
/// (byte, short, int, float, double, string, byte[] for a struct, or an array of these).
/// </summary>
internal sealed class QbValue
{
    public const int ArrayFlag = 0x100;

    public int Type;
    public object Value;

    public QbValue Clone() => new QbValue { Type = Type, Value = Value is Array a ? a.Clone() : Value };

    public string AsText()
    {
        if (Value is string s)
            return s;
        if (Value is IConvertible c && !(Value is Array))
            return c.ToString(CultureInfo.InvariantCulture);
        return null;
    }

    public bool SameAs(QbValue other)
    {
        if (other == null || other.Type != Type)
            return false;
        if (Value is Array a && other.Value is Array b)
            return a.Length == b.Length && Enumerable.Range(0, a.Length).All(i => Same(a.GetValue(i), b.GetValue(i)));
        return Same(Value, other.Value);
    }

    private static bool Same(object x, object y)
    {
        if (x is byte[] bx && y is byte[] by)
            return bx.SequenceEqual(by);
        return Equals(x, y);
    }
}

/// <summary>
/// One record: keys, attributes and attachment.
/// </summary>
internal sealed class QbRecordData
{
    public uint ClassId;
    public string ObjId = string.Empty;
    public SortedDictionary<short, QbValue> Attributes = new SortedDictionary<short, QbValue>();
    public byte[] Attachment;

    public bool HasData => ObjId.Length > 0;

    public QbRecordData Clone()
    {
        var copy = new QbRecordData { ClassId = ClassId, ObjId = ObjId, Attachment = (byte[])Attachment?.Clone() };
        foreach (var pair in Attributes)
            copy.Attributes[pair.Key] = pair.Value.Clone();
        return copy;
    }

    public bool SameAs(QbRecordData other)
    {
        return other != null && ClassId == other.ClassId && ObjId == other.ObjId
            && Attributes.Count == other.Attributes.Count
            && Attributes.All(a => other.Attributes.TryGetValue(a.Key, out QbValue v) && a.Value.SameAs(v))
            && (Attachment ?? new byte[0]).SequenceEqual(other.Attachment ?? new byte[0]);
    }
}

/// <summary>
/// The engine object behind a CQbRec: a record buffer.
/// </summary>
internal sealed class QbRecordBuffer
{
    public QbRecordData Record = new QbRecordData();
}

/// <summary>
/// The engine object behind a CQbAttributeInfo: the attribute ids and types of a record.
/// </summary>
internal sealed class QbAttributeList
{
    public readonly List<KeyValuePair<short, int>> Items = new List<KeyValuePair<short, int>>();
}

internal sealed class QbFilter
{
    public short AttId;
    public string Op;
    public string Value;

    public bool Matches(QbRecordData rec)
    {
        // No operator sets no condition; "!" asks for records without the attribute.
        if (string.IsNullOrEmpty(Op))
            return true;
        if (Op.Trim() == "!")
            return !rec.Attributes.ContainsKey(AttId);
        string text = rec.Attributes.TryGetValue(AttId, out QbValue v) ? v.AsText() ?? string.Empty : string.Empty;
        int cmp = double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double x)
            && double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double y)
            ? x.CompareTo(y) : string.Compare(text, Value ?? string.Empty, StringComparison.OrdinalIgnoreCase);
        switch (Op.Trim())
        {
            case "=": case "==": return cmp == 0;
            case "<>": case "!=": return cmp != 0;
            case "<": return cmp < 0;
            case "<=": return cmp <= 0;
            case ">": return cmp > 0;
            case ">=": return cmp >= 0;
            default: return false;
        }
    }
}

/// <summary>
/// The engine object behind a CQbase: one open database file.
/// </summary>
internal sealed class QbDatabase : IDisposable
{
    public const short ErrNone = 0, ErrNotOpen = -1, ErrNotFound = -2, ErrFile = -3, ErrType = -4, ErrLocked = -5, ErrNoRecord = -6;
    private const string Magic = "QPDS";

    private static readonly Dictionary<string, List<QbDatabase>> openFiles = new Dictionary<string, List<QbDatabase>>(StringComparer.OrdinalIgnoreCase);

    private IntPtr streamBlock;
    private IntPtr attachmentBlock;
    private IntPtr text;

    public string QpdPath;
    public string DdqName;
    public int UpdateVersionId;
    public SortedDictionary<string, QbRecordData> Records = new SortedDictionary<string, QbRecordData>(StringComparer.Ordinal);
    public readonly List<QbFilter> Filters = new List<QbFilter>();
    public readonly HashSet<string> PendingDeletes = new HashSet<string>();
    public QbRecordData Current;
    public short LastError;
    public int LockMode; // 0 none, 1 read, 2 update

    public bool IsOpen => QpdPath != null;

    public static string Key(uint classId, string objId) => classId.ToString("D10") + "\u0001" + objId;

    public bool Fail(short error)
    {
        LastError = error;
        return false;
    }

    public bool Ok()
    {
        LastError = ErrNone;
        return true;
    }

    public bool Open(string ddq, string qpd, bool create)
    {
        Close();
        try
        {
            if (create)
            {
                QpdPath = qpd;
                DdqName = Path.GetFileName(ddq);
                Records.Clear();
                Write();
            }
            else
            {
                if (!File.Exists(qpd))
                    return Fail(ErrFile);
                Read(File.ReadAllBytes(qpd));
                QpdPath = qpd;
            }
        }
        catch (Exception)
        {
            QpdPath = null;
            return Fail(ErrFile);
        }
        lock (openFiles)
        {
            if (!openFiles.TryGetValue(QpdPath, out var list))
                openFiles[QpdPath] = list = new List<QbDatabase>();
            list.Add(this);
        }
        return Ok();
    }

    public bool Close()
    {
        if (!IsOpen)
            return Fail(ErrNotOpen);
        EndLock();
        lock (openFiles)
            openFiles[QpdPath].Remove(this);
        QpdPath = null;
        Current = null;
        Filters.Clear();
        PendingDeletes.Clear();
        Records = new SortedDictionary<string, QbRecordData>(StringComparer.Ordinal);
        return Ok();
    }

    public bool Lock(int mode)
    {
        if (!IsOpen)
            return Fail(ErrNotOpen);
        lock (openFiles)
        {
            // An update lock excludes every other lock on the file; read locks share it.
            if (openFiles[QpdPath].Any(d => d != this && (d.LockMode == 2 || (mode == 2 && d.LockMode != 0))))
                return Fail(ErrLocked);
            LockMode = mode;
        }
        return Ok();
    }

    public bool EndLock()
    {
        if (LockMode == 0)
            return Fail(ErrLocked);
        LockMode = 0;
        return Ok();
    }

    /// <summary>
    /// Removes the records deleted since the last save, stores the current record (unless it is
    /// one of them) and writes the file.
    /// </summary>
    public bool Save()
    {
        if (!IsOpen)
            return Fail(ErrNotOpen);
        if ((Current == null || !Current.HasData) && PendingDeletes.Count == 0)
            return Fail(ErrNoRecord);
        lock (openFiles)
        {
            if (openFiles[QpdPath].Any(d => d != this && d.LockMode != 0))
                return Fail(ErrLocked);
        }
        foreach (string deleted in PendingDeletes)
            Records.Remove(deleted);
        if (Current != null && Current.HasData)
        {
            string key = Key(Current.ClassId, Current.ObjId);
            if (PendingDeletes.Contains(key))
                Current = null;
            else
                Records[key] = Current.Clone();
        }
        PendingDeletes.Clear();
        try
        {
            Write();
        }
        catch (IOException)
        {
            return Fail(ErrFile);
        }
        return Ok();
    }

    /// <summary>
    /// Makes a copy of rec the current record; a record not found leaves no current record.
    /// </summary>
    public bool Fetch(QbRecordData rec)
    {
        if (!IsOpen)
            return Fail(ErrNotOpen);
        if (rec == null)
        {
            Current = null;
            return Fail(ErrNotFound);
        }
        Current = rec.Clone();
        return Ok();
    }

    public IEnumerable<QbRecordData> Matching(uint? classId) =>
        Records.Values.Where(r => (classId == null || r.ClassId == classId) && Filters.All(f => f.Matches(r)));

    /// <summary>
    /// Fetches the record next to the current one (step 1 or -1) among those matching; from no
    /// current record, the first or last.
    /// </summary>
    public bool Step(int step, bool sameClass)
    {
        if (!IsOpen)
            return Fail(ErrNotOpen);
        var list = Matching(sameClass ? Current?.ClassId : null).ToList();
        int at = Current == null ? -1 : list.FindIndex(r => r.ClassId == Current.ClassId && r.ObjId == Current.ObjId);
        if (at < 0 && Current != null)
        {
            // The current record is not among the matches: continue from where it would stand.
            string key = Key(Current.ClassId, Current.ObjId);
            at = list.Count(r => string.CompareOrdinal(Key(r.ClassId, r.ObjId), key) < 0) - (step > 0 ? 1 : 0);
        }
        int next = at < 0 && Current == null ? (step > 0 ? 0 : list.Count - 1) : at + step;
        return next >= 0 && next < list.Count ? Fetch(list[next]) : Fail(ErrNotFound);
    }

    public QbValue Attribute(short attId)
    {
        if (Current == null)
        {
            Fail(ErrNoRecord);
            return null;
        }
        if (!Current.Attributes.TryGetValue(attId, out QbValue v))
        {
            Fail(ErrNotFound);
            return null;
        }
        Ok();
        return v;
    }

    public bool Set(short attId, int type, object value)
    {
        if (!IsOpen)
            return Fail(ErrNotOpen);
        if (Current == null || !Current.HasData)
            return Fail(ErrNoRecord);
        Current.Attributes[attId] = new QbValue { Type = type, Value = value };
        return Ok();
    }

    public T Number<T>(short attId, T fallback)
    {
        QbValue v = Attribute(attId);
        try
        {
            return v == null ? fallback : (T)Convert.ChangeType(v.Value, typeof(T), CultureInfo.InvariantCulture);
        }
        catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
        {
            Fail(ErrType);
            return fallback;
        }
    }

    public unsafe char* Text(string s) => s == null ? null : NativeHeap.WideString(ref text, s);

    /// <summary>
    /// The database's stream buffer (its file image) or attachment buffer, holding data.
    /// </summary>
    public unsafe CQbStreamBuffer* Buffer(byte[] data, bool attachment)
    {
        ref IntPtr block = ref (attachment ? ref attachmentBlock : ref streamBlock);
        if (block == IntPtr.Zero)
            block = (IntPtr)NativeHeap.Alloc(12);
        NativeHeap.Get<StreamBufferData>((void*)block).Assign(data);
        return (CQbStreamBuffer*)block;
    }

    public byte[] FileBytes()
    {
        using (var stream = new MemoryStream())
        {
            using (var w = new BinaryWriter(stream, Encoding.UTF8))
            {
                w.Write(Magic);
                w.Write(1);
                w.Write(DdqName ?? string.Empty);
                w.Write(UpdateVersionId);
                w.Write(Records.Count);
                foreach (QbRecordData r in Records.Values)
                {
                    w.Write(r.ClassId);
                    w.Write(r.ObjId);
                    w.Write(r.Attributes.Count);
                    foreach (var a in r.Attributes)
                    {
                        w.Write(a.Key);
                        w.Write(a.Value.Type);
                        WriteValue(w, a.Value.Value);
                    }
                    w.Write(r.Attachment != null);
                    if (r.Attachment != null)
                        WriteValue(w, r.Attachment);
                }
            }
            return stream.ToArray();
        }
    }

    private void Write() => File.WriteAllBytes(QpdPath, FileBytes());

    private void Read(byte[] bytes)
    {
        using (var r = new BinaryReader(new MemoryStream(bytes), Encoding.UTF8))
        {
            if (r.ReadString() != Magic || r.ReadInt32() != 1)
                throw new InvalidDataException("Not a product database.");
            DdqName = r.ReadString();
            UpdateVersionId = r.ReadInt32();
            Records.Clear();
            for (int n = r.ReadInt32(); n > 0; n--)
            {
                var rec = new QbRecordData { ClassId = r.ReadUInt32(), ObjId = r.ReadString() };
                for (int a = r.ReadInt32(); a > 0; a--)
                {
                    short id = r.ReadInt16();
                    rec.Attributes[id] = new QbValue { Type = r.ReadInt32(), Value = ReadValue(r) };
                }
                if (r.ReadBoolean())
                    rec.Attachment = (byte[])ReadValue(r);
                Records[Key(rec.ClassId, rec.ObjId)] = rec;
            }
        }
    }

    private static readonly Type[] valueTypes =
    {
        typeof(byte), typeof(short), typeof(int), typeof(float), typeof(double), typeof(string), typeof(byte[]),
    };

    private static void WriteValue(BinaryWriter w, object value)
    {
        if (value is Array array && !(value is byte[]))
        {
            w.Write((byte)(0x80 | Array.IndexOf(valueTypes, array.GetType().GetElementType())));
            w.Write(array.Length);
            foreach (object item in array)
                WriteValue(w, item);
            return;
        }
        w.Write((byte)Array.IndexOf(valueTypes, value.GetType()));
        switch (value)
        {
            case byte b: w.Write(b); break;
            case short s: w.Write(s); break;
            case int i: w.Write(i); break;
            case float f: w.Write(f); break;
            case double d: w.Write(d); break;
            case string s: w.Write(s); break;
            case byte[] bytes: w.Write(bytes.Length); w.Write(bytes); break;
        }
    }

    private static object ReadValue(BinaryReader r)
    {
        byte tag = r.ReadByte();
        if ((tag & 0x80) != 0)
        {
            Array array = Array.CreateInstance(valueTypes[tag & 0x7F], r.ReadInt32());
            for (int i = 0; i < array.Length; i++)
                array.SetValue(ReadValue(r), i);
            return array;
        }
        switch (tag)
        {
            case 0: return r.ReadByte();
            case 1: return r.ReadInt16();
            case 2: return r.ReadInt32();
            case 3: return r.ReadSingle();
            case 4: return r.ReadDouble();
            case 5: return r.ReadString();
            default: return r.ReadBytes(r.ReadInt32());
        }
    }

    public void Dispose()
    {
        if (IsOpen)
            Close();
        unsafe
        {
            NativeHeap.Free((void*)streamBlock);
            NativeHeap.Free((void*)attachmentBlock);
        }
        streamBlock = attachmentBlock = IntPtr.Zero;
        if (text != IntPtr.Zero)
            Marshal.FreeHGlobal(text);
        text = IntPtr.Zero;
    }
}

internal static unsafe partial class SafeNativeMethods
{
    private static QbDatabase Db(CQbase* qb) => NativeHeap.Get<QbDatabase>(qb);

    private static QbRecordData Rec(CQbRec* rec) => NativeHeap.Get<QbRecordBuffer>(rec).Record;

    private static string Str(char* s) => s == null ? null : new string(s);

    internal static void* CQbase_new() => NativeHeap.Construct<CQbase, QbDatabase>((CQbase*)NativeHeap.Alloc(16));

    internal static void CQbase_Destructor(CQbase* qb) => NativeHeap.Destruct(qb);

    internal static bool CQbase_openDatabase(CQbase* qb, char* ddq, char* qpd, bool create) => Db(qb).Open(Str(ddq), Str(qpd), create);

    internal static bool CQbase_closeDatabase(CQbase* qb) => Db(qb).Close();

    internal static bool CQbase_createFile(CQbase* qb)
    {
        QbDatabase db = Db(qb);
        return db.IsOpen ? db.Open(db.DdqName, db.QpdPath, true) : db.Fail(QbDatabase.ErrNotOpen);
    }

    internal static bool CQbase_isFileOpen(CQbase* qb) => Db(qb).IsOpen;

    internal static bool CQbase_setUpdateVersionId(CQbase* qb, int verId)
    {
        QbDatabase db = Db(qb);
        if (!db.IsOpen)
            return db.Fail(QbDatabase.ErrNotOpen);
        db.UpdateVersionId = verId;
        return db.Ok();
    }

    internal static bool CQbase_lockForRead(CQbase* qb) => Db(qb).Lock(1);

    internal static bool CQbase_lockForUpdate(CQbase* qb) => Db(qb).Lock(2);

    internal static bool CQbase_endLock(CQbase* qb) => Db(qb).EndLock();

    /// <summary>
    /// Adds the records of src that dst lacks.
    /// </summary>
    internal static bool CQbase_mergeUserDataInfo(CQbase* dst, CQbase* src)
    {
        QbDatabase to = Db(dst), from = Db(src);
        if (!to.IsOpen || !from.IsOpen)
            return to.Fail(QbDatabase.ErrNotOpen);
        foreach (var pair in from.Records.Where(p => !to.Records.ContainsKey(p.Key)).ToList())
        {
            to.Current = pair.Value.Clone();
            if (!to.Save())
                return false;
        }
        return to.Ok();
    }

    /// <summary>
    /// Replaces every record of dst with those of src.
    /// </summary>
    internal static bool CQbase_copyAllDataFrom(CQbase* dst, CQbase* src)
    {
        QbDatabase to = Db(dst), from = Db(src);
        if (!to.IsOpen || !from.IsOpen)
            return to.Fail(QbDatabase.ErrNotOpen);
        to.Records.Clear();
        foreach (QbRecordData rec in from.Records.Values)
        {
            to.Current = rec.Clone();
            if (!to.Save())
                return false;
        }
        to.Current = null;
        return to.Ok();
    }

    internal static short CQbase_getCharsetId(CQbase* qb, short attId) => (short)qbCharsetId.cs_utf8;

    internal static short CQbase_getLastError(CQbase* qb) => Db(qb).LastError;

    internal static void CQbase_resetFilters(CQbase* qb) => Db(qb).Filters.Clear();

    internal static bool CQbase_setFilter(CQbase* qb, short attId, char* op, char* value)
    {
        QbDatabase db = Db(qb);
        if (!db.IsOpen)
            return db.Fail(QbDatabase.ErrNotOpen);
        db.Filters.Add(new QbFilter { AttId = attId, Op = Str(op), Value = Str(value) });
        return db.Ok();
    }

    internal static bool CQbase_fetchFirstRec(CQbase* qb) => First(Db(qb), null, 1);

    internal static bool CQbase_fetchLastRec(CQbase* qb) => First(Db(qb), null, -1);

    internal static bool CQbase_fetchNextRec(CQbase* qb) => Db(qb).Step(1, false);

    internal static bool CQbase_fetchPrevRec(CQbase* qb) => Db(qb).Step(-1, false);

    internal static bool CQbase_fetchFirstMember(CQbase* qb, uint classId) => First(Db(qb), classId, 1);

    internal static bool CQbase_fetchNextMember(CQbase* qb) => Db(qb).Current == null ? Db(qb).Fail(QbDatabase.ErrNoRecord) : Db(qb).Step(1, true);

    internal static bool CQbase_fetchPrevMember(CQbase* qb) => Db(qb).Current == null ? Db(qb).Fail(QbDatabase.ErrNoRecord) : Db(qb).Step(-1, true);

    private static bool First(QbDatabase db, uint? classId, int direction)
    {
        if (!db.IsOpen)
            return db.Fail(QbDatabase.ErrNotOpen);
        var matches = db.Matching(classId);
        return db.Fetch(direction > 0 ? matches.FirstOrDefault() : matches.LastOrDefault());
    }

    internal static bool CQbase_fetchEqualRec(CQbase* qb, uint classId, char* objId)
    {
        QbDatabase db = Db(qb);
        if (!db.IsOpen)
            return db.Fail(QbDatabase.ErrNotOpen);
        db.Records.TryGetValue(QbDatabase.Key(classId, Str(objId)), out QbRecordData rec);
        return db.Fetch(rec);
    }

    internal static bool CQbase_createRec(CQbase* qb, uint classId, char* objId)
    {
        QbDatabase db = Db(qb);
        if (!db.IsOpen)
            return db.Fail(QbDatabase.ErrNotOpen);
        if (string.IsNullOrEmpty(Str(objId)))
            return db.Fail(QbDatabase.ErrNoRecord);
        db.Current = new QbRecordData { ClassId = classId, ObjId = Str(objId) };
        return db.Ok();
    }

    /// <summary>
    /// Marks the record for removal by the next save.
    /// </summary>
    internal static bool CQbase_deleteRec(CQbase* qb, uint classId, char* objId)
    {
        QbDatabase db = Db(qb);
        if (!db.IsOpen)
            return db.Fail(QbDatabase.ErrNotOpen);
        string key = QbDatabase.Key(classId, Str(objId));
        if (!db.Records.ContainsKey(key))
            return db.Fail(QbDatabase.ErrNotFound);
        db.PendingDeletes.Add(key);
        return db.Ok();
    }

    internal static bool CQbase_saveRec(CQbase* qb) => Db(qb).Save();

    internal static bool CQbase_copyRecTo(CQbase* qb, CQbRec* rec)
    {
        QbDatabase db = Db(qb);
        if (db.Current == null)
            return db.Fail(QbDatabase.ErrNoRecord);
        NativeHeap.Get<QbRecordBuffer>(rec).Record = db.Current.Clone();
        return db.Ok();
    }

    internal static bool CQbase_copyRecFrom(CQbase* qb, CQbRec* rec)
    {
        QbDatabase db = Db(qb);
        if (!db.IsOpen)
            return db.Fail(QbDatabase.ErrNotOpen);
        if (!Rec(rec).HasData)
            return db.Fail(QbDatabase.ErrNoRecord);
        db.Current = Rec(rec).Clone();
        return db.Ok();
    }

    internal static bool CQbase_isRecEqualTo(CQbase* qb, CQbRec* rec) => Db(qb).Current?.SameAs(Rec(rec)) == true;

    internal static bool CQbase_getAttributeIterator(CQbase* qb, CQbAttributeInfo* info)
    {
        QbDatabase db = Db(qb);
        if (db.Current == null)
            return db.Fail(QbDatabase.ErrNoRecord);
        var list = NativeHeap.Get<QbAttributeList>(info).Items;
        list.Clear();
        list.AddRange(db.Current.Attributes.Select(a => new KeyValuePair<short, int>(a.Key, a.Value.Type)));
        return db.Ok();
    }

    internal static bool CQbase_getObjId(CQbase* qb, char** objId)
    {
        QbDatabase db = Db(qb);
        if (db.Current == null)
            return db.Fail(QbDatabase.ErrNoRecord);
        *objId = db.Text(db.Current.ObjId);
        return db.Ok();
    }

    internal static bool CQbase_getClassId(CQbase* qb, uint* classId)
    {
        QbDatabase db = Db(qb);
        if (db.Current == null)
            return db.Fail(QbDatabase.ErrNoRecord);
        *classId = db.Current.ClassId;
        return db.Ok();
    }

    internal static bool CQbase_setObjId(CQbase* qb, uint objId)
    {
        string id = objId.ToString(CultureInfo.InvariantCulture);
        fixed (char* p = id)
            return CQbase_setObjIdStr(qb, p);
    }

    /// <summary>
    /// Gives the current record another object id; the next save stores it under that id.
    /// </summary>
    internal static bool CQbase_setObjIdStr(CQbase* qb, char* objId)
    {
        QbDatabase db = Db(qb);
        if (db.Current == null)
            return db.Fail(QbDatabase.ErrNoRecord);
        if (string.IsNullOrEmpty(Str(objId)))
            return db.Fail(QbDatabase.ErrNotFound);
        db.Current.ObjId = Str(objId);
        return db.Ok();
    }

    internal static bool CQbase_setByte(CQbase* qb, short attId, byte value) => Db(qb).Set(attId, (int)qbDatatypeId.ty_byte, value);

    internal static bool CQbase_setShort(CQbase* qb, short attId, short value) => Db(qb).Set(attId, (int)qbDatatypeId.ty_short, value);

    internal static bool CQbase_setLong(CQbase* qb, short attId, int value) => Db(qb).Set(attId, (int)qbDatatypeId.ty_long, value);

    internal static bool CQbase_setFloat(CQbase* qb, short attId, float value) => Db(qb).Set(attId, (int)qbDatatypeId.ty_float, value);

    internal static bool CQbase_setDouble(CQbase* qb, short attId, double value) => Db(qb).Set(attId, (int)qbDatatypeId.ty_double, value);

    internal static bool CQbase_setStr(CQbase* qb, short attId, char* value) => Db(qb).Set(attId, (int)qbDatatypeId.ty_string, Str(value) ?? string.Empty);

    internal static bool CQbase_getShort(CQbase* qb, short attId, short* value)
    {
        QbDatabase db = Db(qb);
        short v = db.Number<short>(attId, 0);
        *value = v;
        return db.LastError == QbDatabase.ErrNone;
    }

    internal static char* CQbase_getStr(CQbase* qb, short attId)
    {
        QbDatabase db = Db(qb);
        QbValue v = db.Attribute(attId);
        string s = v?.AsText();
        if (v != null && s == null)
            db.Fail(QbDatabase.ErrType);
        return db.Text(s);
    }

    internal static bool CQbase_setStrArray(CQbase* qb, short attId, int count) =>
        Db(qb).Set(attId, (int)qbDatatypeId.ty_string | QbValue.ArrayFlag, Enumerable.Repeat(string.Empty, count).ToArray());

    internal static bool CQbase_setStrArrayItem(CQbase* qb, short attId, int index, char* value)
    {
        QbDatabase db = Db(qb);
        if (!(db.Attribute(attId)?.Value is string[] items) || index < 0 || index >= items.Length)
            return db.Fail(QbDatabase.ErrType);
        items[index] = Str(value) ?? string.Empty;
        return db.Ok();
    }

    /// <summary>
    /// The string array attribute as a new native array, or null.
    /// </summary>
    internal static Qutil.CWszArray* CQbase_getStrArray(CQbase* qb, short attId)
    {
        QbDatabase db = Db(qb);
        QbValue v = db.Attribute(attId);
        if (v == null)
            return null;
        if (!(v.Value is string[] items))
        {
            db.Fail(QbDatabase.ErrType);
            return null;
        }
        return NativeArray<StringHolder>.Create<Qutil.CWszArray>(items.Select(s => new StringHolder(s)));
    }

    /// <summary>
    /// Stores the struct at ptr; its size is that of the block it was allocated in.
    /// </summary>
    internal static bool CQbase_setStruct(CQbase* qb, short attId, void* ptr)
    {
        QbDatabase db = Db(qb);
        long size = NativeHeap.SizeOf(ptr);
        if (size <= 0)
            return db.Fail(QbDatabase.ErrType);
        var bytes = new byte[size];
        Marshal.Copy((IntPtr)ptr, bytes, 0, bytes.Length);
        return db.Set(attId, (int)qbDatatypeId.ty_binary, bytes);
    }

    /// <summary>
    /// A struct attribute holds one or more records: the first of them, in a block of at least
    /// size bytes, or null.
    /// </summary>
    internal static void* CQbase_getStruct(CQbase* qb, short attId, int size)
    {
        byte[][] items = StructItems(Db(qb), attId);
        return items != null && items.Length > 0 ? Block(items[0], size) : null;
    }

    private static byte[][] StructItems(QbDatabase db, short attId)
    {
        QbValue v = db.Attribute(attId);
        if (v != null && !(v.Value is byte[]) && !(v.Value is byte[][]))
            db.Fail(QbDatabase.ErrType);
        return v?.Value is byte[] single ? new[] { single } : v?.Value as byte[][];
    }

    internal static bool CQbase_setStructArray(CQbase* qb, short attId, int count) =>
        Db(qb).Set(attId, (int)qbDatatypeId.ty_binary | QbValue.ArrayFlag, Enumerable.Repeat(new byte[0], count).ToArray());

    internal static bool CQbase_setStructArrayItem(CQbase* qb, short attId, int index, void* ptr, int size)
    {
        QbDatabase db = Db(qb);
        if (!(db.Attribute(attId)?.Value is byte[][] items) || index < 0 || index >= items.Length || ptr == null)
            return db.Fail(QbDatabase.ErrType);
        items[index] = new byte[size];
        Marshal.Copy((IntPtr)ptr, items[index], 0, size);
        return db.Ok();
    }

    internal static int CQbase_getStructArrayCount(CQbase* qb, short attId) => StructItems(Db(qb), attId)?.Length ?? -1;

    internal static void* CQbase_getStructArrayItem(CQbase* qb, short attId, int index, int size)
    {
        byte[][] items = StructItems(Db(qb), attId);
        return items != null && index >= 0 && index < items.Length ? Block(items[index], size) : null;
    }

    private static void* Block(byte[] bytes, int size)
    {
        void* block = NativeHeap.Alloc((ulong)Math.Max(bytes.Length, size));
        Marshal.Copy(bytes, 0, (IntPtr)block, bytes.Length);
        return block;
    }

    internal static bool CQbase_removeAttribute(CQbase* qb, short attId)
    {
        QbDatabase db = Db(qb);
        if (db.Current == null)
            return db.Fail(QbDatabase.ErrNoRecord);
        return db.Current.Attributes.Remove(attId) ? db.Ok() : db.Fail(QbDatabase.ErrNotFound);
    }

    internal static bool CQbase_removeAllAttributes(CQbase* qb)
    {
        QbDatabase db = Db(qb);
        if (db.Current == null)
            return db.Fail(QbDatabase.ErrNoRecord);
        db.Current.Attributes.Clear();
        return db.Ok();
    }

    internal static bool CQbase_setAttachment(CQbase* qb, byte* data, int length)
    {
        QbDatabase db = Db(qb);
        if (db.Current == null)
            return db.Fail(QbDatabase.ErrNoRecord);
        db.Current.Attachment = new byte[length];
        Marshal.Copy((IntPtr)data, db.Current.Attachment, 0, length);
        return db.Ok();
    }

    internal static bool CQbase_removeAttachment(CQbase* qb)
    {
        QbDatabase db = Db(qb);
        if (db.Current == null)
            return db.Fail(QbDatabase.ErrNoRecord);
        db.Current.Attachment = null;
        return db.Ok();
    }

    /// <summary>
    /// The current record's attachment as a stream buffer, or null when it has none.
    /// </summary>
    internal static CQbStreamBuffer* CQbase_getAttachment(CQbase* qb)
    {
        QbDatabase db = Db(qb);
        if (db.Current == null)
        {
            db.Fail(QbDatabase.ErrNoRecord);
            return null;
        }
        if (db.Current.Attachment == null)
        {
            db.Fail(QbDatabase.ErrNotFound);
            return null;
        }
        db.Ok();
        return db.Buffer(db.Current.Attachment, true);
    }

    /// <summary>
    /// The whole database file as a stream buffer.
    /// </summary>
    internal static CQbStreamBuffer* CQbase_writeStreamBuffer(CQbase* qb)
    {
        QbDatabase db = Db(qb);
        if (!db.IsOpen)
        {
            db.Fail(QbDatabase.ErrNotOpen);
            return null;
        }
        db.Ok();
        return db.Buffer(db.FileBytes(), false);
    }
}

internal static unsafe partial class Module1
{
    // Record buffers.
    internal static CQbRec* pw(CQbRec* rec) => NativeHeap.Construct<CQbRec, QbRecordBuffer>(rec);
    internal static void px(CQbRec* rec) => NativeHeap.Destruct(rec);
    internal static void py(CQbRec* rec) => NativeHeap.Get<QbRecordBuffer>(rec).Record = new QbRecordData();
    internal static bool pz(CQbRec* rec) => NativeHeap.Get<QbRecordBuffer>(rec).Record.HasData;
    internal static bool qa(CQbRec* rec, CQbRec* other) => NativeHeap.Get<QbRecordBuffer>(rec).Record.SameAs(NativeHeap.Get<QbRecordBuffer>(other).Record);

    internal static bool qc(CQbRec* rec, CQbRec* from)
    {
        NativeHeap.Get<QbRecordBuffer>(rec).Record = NativeHeap.Get<QbRecordBuffer>(from).Record.Clone();
        return true;
    }

    // Attribute lists.
    internal static CQbAttributeInfo* tr(CQbAttributeInfo* info) => NativeHeap.Construct<CQbAttributeInfo, QbAttributeList>(info);
    internal static void ts(CQbAttributeInfo* info) => NativeHeap.Destruct(info);
    internal static void tt(CQbAttributeInfo* info) => NativeHeap.Get<QbAttributeList>(info).Items.Clear();
    internal static int tu(CQbAttributeInfo* info) => NativeHeap.Get<QbAttributeList>(info).Items.Count;
}
