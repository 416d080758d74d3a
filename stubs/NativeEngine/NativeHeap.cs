// Stand-in for the native product-data engine that was linked into the TorviLix assembly (see
// README). This file: the native types the wrapper holds by pointer, the engine's memory
// functions, its native arrays and its stream buffer. Each native object is a block of
// unmanaged memory, as the wrapper expects (it reads array counts at offset 0); the engine's
// state for a block is a managed object kept under the block's address.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

public struct CQbase { }
public struct CQbRec { }
public struct CQbAttributeInfo { }
public struct CQmodelRfa { }
public struct CQmrSolid { }
public struct CQmrProfileCurve { }
public struct CQmrMaterial { }
public struct CQmodel { }
public struct CQ3dGeometry { }
public struct CGmModel { }
public struct gm_model { }
public struct CGmPoint { }
public struct CGmVector { }
public struct GmPointNative { }
public struct GmVectorNative { }
public struct CQDiagram { }
public struct CQpdProductCalculator { }
public struct CQpdFlowProductCalculator { }
public struct CQpdAHUCalculator { }
public struct CQpdPumpCalculator { }
public struct CQpdRadiatorCalculator { }
public struct CQpdProductSearch { }
public struct qd_handle_type { }
public struct HWND__ { }

namespace Qutil
{
    public struct CWszArray { }
    public struct CInt16Array { }
    public struct CInt32Array { }
    public struct CFloatArray { }
    public struct CDoubleArray { }
    public struct CByteBuffer { }
    public struct CQmdMaterialArray { }
    public struct CQmdTagArray { }
    public struct CGmConnectionPointArray { }
}

namespace NativeQpd
{
    public enum systemTypeId { }
    public enum partClassId { }
}

namespace qpdUnit
{
    public enum unitId { }
}

/// <summary>
/// The engine's heap: unmanaged blocks, and the engine object that lives in each of them.
/// </summary>
internal static unsafe class NativeHeap
{
    private static readonly Dictionary<IntPtr, long> sizes = new Dictionary<IntPtr, long>();
    private static readonly Dictionary<IntPtr, object> objects = new Dictionary<IntPtr, object>();

    public static void* Alloc(ulong size)
    {
        lock (sizes)
        {
            IntPtr p = Marshal.AllocHGlobal((IntPtr)(long)Math.Max(size, 16UL));
            for (long i = 0; i < (long)Math.Max(size, 16UL); i++)
                ((byte*)p)[i] = 0;
            sizes[p] = (long)size;
            return (void*)p;
        }
    }

    public static void Free(void* p)
    {
        if (p == null)
            return;
        lock (sizes)
        {
            if (objects.TryGetValue((IntPtr)p, out object o) && o is IDisposable d)
                d.Dispose();
            objects.Remove((IntPtr)p);
            if (sizes.Remove((IntPtr)p))
                Marshal.FreeHGlobal((IntPtr)p);
        }
    }

    /// <summary>
    /// Size the block was allocated with; 0 for an address the engine did not allocate.
    /// </summary>
    public static long SizeOf(void* p)
    {
        lock (sizes)
            return sizes.TryGetValue((IntPtr)p, out long size) ? size : 0;
    }

    /// <summary>
    /// The engine object in block p, made on first use.
    /// </summary>
    public static T Get<T>(void* p) where T : class, new()
    {
        lock (sizes)
        {
            if (!objects.TryGetValue((IntPtr)p, out object o) || !(o is T))
                objects[(IntPtr)p] = o = new T();
            return (T)o;
        }
    }

    /// <summary>
    /// Constructs the engine object of type T in block p and returns p, as a placement new does.
    /// </summary>
    public static TPtr* Construct<TPtr, T>(TPtr* p) where TPtr : unmanaged where T : class, new()
    {
        if (p == null)
            return null;
        lock (sizes)
            objects[(IntPtr)p] = new T();
        return p;
    }

    public static void Destruct(void* p)
    {
        lock (sizes)
        {
            if (objects.TryGetValue((IntPtr)p, out object o) && o is IDisposable d)
                d.Dispose();
            objects.Remove((IntPtr)p);
        }
    }

    /// <summary>
    /// A null-terminated UTF-16 copy of s that stays valid until the owner asks for the next one.
    /// </summary>
    public static char* WideString(ref IntPtr owner, string s)
    {
        if (owner != IntPtr.Zero)
            Marshal.FreeHGlobal(owner);
        owner = Marshal.StringToHGlobalUni(s ?? string.Empty);
        return (char*)owner;
    }
}

/// <summary>
/// A native array: its element count stands at offset 0 of its block, the elements here.
/// </summary>
internal sealed class NativeArray<T>
{
    public readonly List<T> Items = new List<T>();

    public static unsafe NativeArray<T> Of(void* block) => NativeHeap.Get<NativeArray<T>>(block);

    public unsafe void Clear(void* block)
    {
        Items.Clear();
        *(int*)block = 0;
    }

    public unsafe void Add(void* block, T item)
    {
        Items.Add(item);
        *(int*)block = Items.Count;
    }

    public unsafe void Set(void* block, IEnumerable<T> items)
    {
        Clear(block);
        foreach (T item in items)
            Add(block, item);
    }

    /// <summary>
    /// A new native array block holding items.
    /// </summary>
    public static unsafe TPtr* Create<TPtr>(IEnumerable<T> items) where TPtr : unmanaged
    {
        void* block = NativeHeap.Alloc(16);
        Of(block).Set(block, items);
        return (TPtr*)block;
    }
}

/// <summary>
/// The bytes of a native stream buffer, with an unmanaged copy for callers that read its data
/// pointer.
/// </summary>
internal sealed class StreamBufferData : IDisposable
{
    private IntPtr native;

    public byte[] Data { get; private set; } = new byte[0];

    public unsafe byte* Pointer
    {
        get
        {
            if (native == IntPtr.Zero && Data.Length > 0)
            {
                native = Marshal.AllocHGlobal(Data.Length);
                Marshal.Copy(Data, 0, native, Data.Length);
            }
            return (byte*)native;
        }
    }

    public void Assign(byte[] data)
    {
        Dispose();
        Data = data ?? new byte[0];
    }

    public void Dispose()
    {
        if (native != IntPtr.Zero)
            Marshal.FreeHGlobal(native);
        native = IntPtr.Zero;
    }
}

internal static partial class Module1
{
    internal static unsafe void* @new(ulong size) => NativeHeap.Alloc(size);

    internal static unsafe void delete(void* p) => NativeHeap.Free(p);

    // Native arrays.
    internal static unsafe void od(Qutil.CDoubleArray* a) => NativeArray<double>.Of(a).Clear(a);
    internal static unsafe double oe(Qutil.CDoubleArray* a, int i) => NativeArray<double>.Of(a).Items[i];
    internal static unsafe void of(Qutil.CDoubleArray* a, double v) => NativeArray<double>.Of(a).Add(a, v);
    internal static unsafe void og(Qutil.CFloatArray* a) => NativeArray<float>.Of(a).Clear(a);
    internal static unsafe float oh(Qutil.CFloatArray* a, int i) => NativeArray<float>.Of(a).Items[i];
    internal static unsafe void oi(Qutil.CFloatArray* a, float v) => NativeArray<float>.Of(a).Add(a, v);
    internal static unsafe void oj(Qutil.CInt32Array* a) => NativeArray<int>.Of(a).Clear(a);
    internal static unsafe int ok(Qutil.CInt32Array* a, int i) => NativeArray<int>.Of(a).Items[i];
    internal static unsafe void ol(Qutil.CInt32Array* a, int v) => NativeArray<int>.Of(a).Add(a, v);
    internal static unsafe void om(Qutil.CInt16Array* a) => NativeArray<short>.Of(a).Clear(a);
    internal static unsafe short oo(Qutil.CInt16Array* a, int i) => NativeArray<short>.Of(a).Items[i];
    internal static unsafe void op(Qutil.CInt16Array* a, short v) => NativeArray<short>.Of(a).Add(a, v);
    internal static unsafe char* ov(Qutil.CWszArray* a, int i) => NativeArray<StringHolder>.Of(a).Items[i].Pointer;

    // Stream buffers.
    internal static unsafe void pd(CQbStreamBuffer* a, CQbStreamBuffer* b) => NativeHeap.Get<StreamBufferData>(a).Assign(NativeHeap.Get<StreamBufferData>(b).Data);
    internal static unsafe void pe(CQbStreamBuffer* a) => NativeHeap.Get<StreamBufferData>(a).Assign(null);
    internal static unsafe int pf(CQbStreamBuffer* a) => a == null ? 0 : NativeHeap.Get<StreamBufferData>(a).Data.Length;
    internal static unsafe byte* ph(CQbStreamBuffer* a) => NativeHeap.Get<StreamBufferData>(a).Pointer;

    /// <summary>
    /// Writes len bytes from data to the stream, after emptying it when reset is set.
    /// </summary>
    internal static unsafe bool iw(ref MemoryStream stream, byte* data, int len, bool reset)
    {
        if (stream == null || data == null || len < 0)
            return false;
        if (reset)
            stream.SetLength(0);
        var bytes = new byte[len];
        Marshal.Copy((IntPtr)data, bytes, 0, len);
        stream.Write(bytes, 0, len);
        return true;
    }
}

/// <summary>
/// A string kept as native UTF-16 for as long as the array that holds it.
/// </summary>
internal sealed class StringHolder
{
    private IntPtr native;

    public StringHolder(string value)
    {
        native = Marshal.StringToHGlobalUni(value ?? string.Empty);
    }

    public unsafe char* Pointer => (char*)native;
}

internal static unsafe partial class SafeNativeMethods
{
    internal static void* malloc(ulong size) => NativeHeap.Alloc(size);

    internal static void free(void* p) => NativeHeap.Free(p);

    internal static void delete(CQbase* p) => NativeHeap.Free(p);
}

internal static unsafe partial class NativeMethods
{
    internal static void* @new(ulong size) => NativeHeap.Alloc(size);

    internal static void delete(void* p) => NativeHeap.Free(p);
}
