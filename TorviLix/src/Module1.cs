/*
 * Moves data between native containers and managed arrays through raw pointers. Each Read method
 * takes the element count from the container's first four bytes, sizes the managed array to that
 * count, and fills it index by index through a Module1 accessor. Each Write method makes one call
 * on the container and then passes every managed element, in order, to a per-element call.
 * CopySolidFromNative uses the same length and element readers to move a solid's ids and parameter
 * into a managed CSolid. The To… helpers reinterpret one native pointer type as another without
 * copying.
 */
using System;
using System.Runtime.Versioning;
using System.Security;
using Qbase;
using Qutil;

internal static partial class Module1
{
    [SecurityCritical]
    unsafe internal static void ReadWideStrings(CWszArray* wszArr, ref string[] strArr)
    {
        int cnt = GetWszArrayLength(wszArr);

        if (strArr == null)
            strArr = new string[cnt];
        else
            Array.Resize(ref strArr, cnt);

        if (strArr != null) {
            for (int i=0; i<cnt; ++i)
                strArr[i] = new string(ov(wszArr,i));
        }
    }

    [SecurityCritical]
    unsafe internal static void ReadInt16Array(CInt16Array* a, ref short[] ma)
    {
        int cnt = GetInt16ArrayLength(a);

        if (ma == null)
            ma = new short[cnt];
        else
            Array.Resize(ref ma, cnt);

        if (ma != null) {
            for (int i=0; i<cnt; ++i)
                ma[i] = oo(a,i);
        }
    }

    [SecurityCritical]
    unsafe internal static void WriteInt16Array(CInt16Array* a, short[] ma)
    {
        // om is called on the container before any element is passed to op. ma must not be null,
        // because ma.Length is read without a check.
        om(a);
        for (int i=0; i<ma.Length; ++i)
            op(a,ma[i]);
    }

    [SecurityCritical]
    unsafe internal static void ReadInt32Array(CInt32Array* a, ref int[] ma)
    {
        int cnt = GetInt32ArrayLength(a);

        if (ma == null)
            ma = new int[cnt];
        else
            Array.Resize(ref ma, cnt);

        if (ma != null) {
            for (int i=0; i<cnt; ++i)
                ma[i] = ok(a,i);
        }
    }

    [SecurityCritical]
    unsafe internal static void WriteInt32Array(CInt32Array* a, int[] ma)
    {
        oj(a);
        for (int i=0; i<ma.Length; ++i)
            ol(a,ma[i]);
    }

    [SecurityCritical]
    unsafe internal static void ReadFloatArray(CFloatArray* a, ref float[] ma)
    {
        int cnt = GetFloatArrayLength(a);

        if (ma == null)
            ma = new float[cnt];
        else
            Array.Resize(ref ma, cnt);

        if (ma != null) {
            for (int i=0; i<cnt; ++i)
                ma[i] = oh(a,i);
        }
    }

    [SecurityCritical]
    unsafe internal static void WriteFloatArray(CFloatArray* a, float[] ma)
    {
        og(a);
        for (int i=0; i<ma.Length; ++i)
            oi(a,ma[i]);

    }

    [SecurityCritical]
    unsafe internal static void ReadDoubleArray(CDoubleArray* a, ref double[] ma)
    {
        int cnt = GetDoubleArrayLength(a);

        if (ma == null)
            ma = new double[cnt];
        else
            Array.Resize(ref ma, cnt);

        if (ma != null) {
            for (int i=0; i<cnt; ++i)
                ma[i] = oe(a,i);
        }
    }

    [SecurityCritical]
    unsafe internal static void WriteDoubleArray(CDoubleArray* a, double[] ma)
    {
        od(a);
        for (int i=0; i<ma.Length; ++i)
            of(a,ma[i]);
    }

    [SecurityCritical]
    unsafe internal static int GetWszArrayLength(CWszArray* a)
    {
        return *(int*)a;
    }

    /// <summary>
    /// Returns a pointer to the buffer's data.
    /// </summary>
    [SecurityCritical]
    unsafe internal static byte* GetByteBufferPointer(CByteBuffer* a)      
    { 
        // Dereferences the object's first field as a byte pointer; no data is copied.
        return *(byte**)a;
    }

    [SecurityCritical]
    unsafe internal static int GetInt16ArrayLength(CInt16Array* a)
    {
        return *(int*)a;
    }

    [SecurityCritical]
    unsafe internal static int GetInt32ArrayLength(CInt32Array* a)
    {
        return *(int*)a;
    }

    [SecurityCritical]
    unsafe internal static int GetFloatArrayLength(CFloatArray* a)
    {
        return *(int*)a;
    }

    [SecurityCritical]
    unsafe internal static int GetDoubleArrayLength(CDoubleArray* a)
    {
        return *(int*)a;
    }

    [SecurityCritical]
    unsafe internal static void CopySolidFromNative(CQmrSolid* sNat, ref Qmodel.CSolid sMg)
    {
        // The scalar fields are copied first, so the type id is already set when isExtrusion and
        // isRevolve are tested below.
        sMg.setId(zh(sNat));
        sMg.setTypeId((sbyte)zi(sNat));
        sMg.setMaterialId(zq(sNat));
        sMg.setPathId(zm(sNat));
        sMg.setIsVoidCutter(zj(sNat));

        // Extrusions take the parameter from zn and revolves from zo. For any other kind of solid,
        // no parameter value is set.
        if (sMg.isExtrusion) {
            sMg.setParameterValue(zn(sNat));
        }
        else if (sMg.isRevolve) {
            sMg.setParameterValue(zo(sNat));
        }

        {
            CInt32Array* nativeArr = zk(sNat);
            // The length is read again on each pass, and each id is handed to addProfileId in
            // native order; the cutter loop below works the same way.
            for (int i=0; i<GetInt32ArrayLength(nativeArr); ++i)
                sMg.addProfileId(ok(nativeArr,i));
        }

        {
            CInt32Array* nativeArr = zl(sNat);
            for (int i=0; i<GetInt32ArrayLength(nativeArr); ++i)
                sMg.addCutterId(ok(nativeArr,i));
        }
    }

    unsafe internal static GmPointNative* ToGmPointNative(CGmPoint* a)
    {
        return (GmPointNative*)a;
    }

    unsafe internal static GmVectorNative* ToGmVectorNative(CGmVector* a)
    {
        return (GmVectorNative*)a;
    }

    unsafe internal static int GetConnectionPointCount(CGmConnectionPointArray* a)
    {
        return *(int*)a;
    }

    unsafe internal static gm_model* ToGmModelNative(CGmModel* a)
    {
        return (gm_model*)a;
    }

    /// <summary>
    /// This is the same cast as ToGmModelNative, so both helpers return identical pointers.
    /// </summary>
    unsafe internal static gm_model* ToGmModelHandle(CGmModel* a)
    {
        return (gm_model*)a;
    }

    unsafe internal static int GetMaterialCount(CQmdMaterialArray* a)
    {
        return *(int*)a;
    }

    unsafe internal static int GetTagCount(CQmdTagArray* a)
    {
        return *(int*)a;
    }

    unsafe internal static CQmodel* ToQmodelNative(CQ3dGeometry* a)
    {
        return (CQmodel*)a;
    }

    [SecurityCritical]
    unsafe internal static void ReadUnitIds(CInt16Array* natIds, ref TorviLix.unitId[] mngIds)
    {
        // Reads the count straight from the container's first four bytes, as GetInt16ArrayLength
        // does.
        int numNativeIds = *(int*)natIds;
        // With a count of 3, the array is resized to three entries and each short from oo is cast
        // to unitId. A count of zero or less leaves an empty array.
        if (numNativeIds > 0) {
            Array.Resize(ref mngIds, numNativeIds);

            for (int i=0; i<numNativeIds; ++i)
                mngIds[i] = (TorviLix.unitId)oo(natIds, i);
        }
        else {
            Array.Resize(ref mngIds, 0);
        }
    }
}
