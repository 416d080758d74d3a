/*
 * Wraps one native database object in a managed class. The constructor allocates the object. Each
 * forwarding method tests the handle and then calls a matching SafeNativeMethods function.
 * Disposal closes the database, destroys and frees the object, and clears the handle. With a null
 * handle, the bool methods return false and the others do nothing or return null or -15, so calls
 * after Dispose reach no native code. Strings are pinned and passed as UTF-16 pointers, structs
 * are copied through short-lived malloc buffers, and MemoryStreams are filled from or copied into
 * native buffers.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Security;

namespace Qbase
{

/// <summary>
/// Owns the native object behind NativeHandle exclusively; it is freed exactly once, by whichever
/// of Dispose or the finalizer runs first.
/// </summary>
public class CQbaseFile : IDisposable
{
    /// <summary>
    /// Null before a successful allocation and after release; every forwarding method tests it
    /// first, so a released object answers false instead of calling into freed memory.
    /// </summary>
    protected unsafe CQbase * NativeHandle;

    public unsafe CQbaseFile()
    {
        // The result is stored unchecked; if the native allocation yields null, the object simply
        // behaves like a disposed one.
        NativeHandle = (CQbase *) SafeNativeMethods.CQbase_new();
    }



    /// <summary>
    /// The finalizer runs the same release as Dispose, so an undisposed file still has its database
    /// closed and its native object freed when it is collected.
    /// </summary>
    ~CQbaseFile() { Dispose(false); }

    private void jCQbaseFile_Destructor() { jCQbaseFile_FinalRelease(); }

    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::closeDatabase()
    */
    [return: MarshalAs(UnmanagedType.U1)]  public unsafe bool closeDatabase()
    {
        // Closing leaves the native object allocated; only the release in jCQbaseFile_FinalRelease
        // frees it.
        if (NativeHandle != null) { return SafeNativeMethods.CQbase_closeDatabase (NativeHandle); } else { return false; }
    }

    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::setUpdateVersionId()
    */
    [return: MarshalAs(UnmanagedType.U1)]  public unsafe bool setUpdateVersionId (int verId)
    {
        if (NativeHandle != null) { return SafeNativeMethods.CQbase_setUpdateVersionId (NativeHandle, verId); } else { return false; }
    }

    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::createFile()
    */
    [return: MarshalAs(UnmanagedType.U1)]  public unsafe bool createFile()
    {
        if (NativeHandle != null) { return SafeNativeMethods.CQbase_createFile (NativeHandle); } else { return false; }
    }

    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::isFileOpen()
    */
    [return: MarshalAs(UnmanagedType.U1)]  public unsafe bool isFileOpen()
    {
        if (NativeHandle != null) { return SafeNativeMethods.CQbase_isFileOpen (NativeHandle); } else { return false; }
    }

    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::lockForRead()
    */
    [return: MarshalAs(UnmanagedType.U1)]  public unsafe bool lockForRead()
    {
        if (NativeHandle != null) { return SafeNativeMethods.CQbase_lockForRead(NativeHandle); } else { return false; }
    }

    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::lockForUpdate()
    */
    [return: MarshalAs(UnmanagedType.U1)]  public unsafe bool lockForUpdate()
    {
        if (NativeHandle != null) { return SafeNativeMethods.CQbase_lockForUpdate(NativeHandle); } else { return false; }
    }


    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::endLock()
    */
    [return: MarshalAs(UnmanagedType.U1)]  public unsafe bool endLock()
    {
        if (NativeHandle != null) { return SafeNativeMethods.CQbase_endLock(NativeHandle);} else { return false; }
    }


    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::mergeUserDataInfo()
    */
    [return: MarshalAs(UnmanagedType.U1)] public unsafe bool mergeUserDataInfo (ref CQbaseFile qbFrom)
    {
        CQbase * qbSrc;
        CQbase * qbDst;

        // qbFrom is dereferenced before any test, so it must not be null. A source that was
        // already disposed has a null handle and makes the method return false without a native
        // call.
        qbSrc = (CQbase *) qbFrom.NativeHandle;
        qbDst = (CQbase *) NativeHandle;
        if (qbDst != null && qbSrc != null) {
            // This object is passed as the destination and qbFrom as the source, in that argument
            // order.
            return SafeNativeMethods.CQbase_mergeUserDataInfo (qbDst, qbSrc);
        }
        return false;
    }

    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::copyAllDataFrom()
    */
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool copyAllDataFrom(ref CQbaseFile qbFrom)
    {
        CQbase * qbThis;
        CQbase * qbSrc;

        // Same contract as mergeUserDataInfo: qbFrom must be non-null, and both handles must be
        // live for the native copy to run.
        qbSrc = (CQbase *) qbFrom.NativeHandle;
        qbThis = (CQbase *) NativeHandle;
        if (qbThis != null && qbSrc != null) {
            return SafeNativeMethods.CQbase_copyAllDataFrom (qbThis, qbSrc);
        }
        return false;
    }

    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::getCharsetId()
    */
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool getCharsetId(Int16 attId, ref qbCharsetId csId)
    {
        if (NativeHandle != null) {
            // Success is reported whenever the handle exists; the native value is cast to
            // qbCharsetId without any range check.
            csId = (qbCharsetId)SafeNativeMethods.CQbase_getCharsetId (NativeHandle, attId);
            return true;
        } else {
            // Even on failure the out value gets a defined charset, cs_ansi, so callers that
            // ignore the result still read a usable value.
            csId = qbCharsetId.cs_ansi;
            return false;
        }
    }


    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::resetFilters()
    */
    public unsafe void resetFilters()
    {
        // Returns nothing, so a missing handle is not reported; the call then just does nothing.
        if (NativeHandle != null) { SafeNativeMethods.CQbase_resetFilters (NativeHandle); }
    }

    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::fetchFirstRec()
    */
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool fetchFirstRec ()
    {
        if (NativeHandle != null) {  return SafeNativeMethods.CQbase_fetchFirstRec (NativeHandle); } else { return false; }
    }

    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::fetchNextRec()
    */
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool fetchNextRec ()
    {
        if (NativeHandle != null) { return SafeNativeMethods.CQbase_fetchNextRec (NativeHandle); } else { return false; }
    }


    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::fetchPrevRec()
    */
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool fetchPrevRec()
    {
        if (NativeHandle != null) {  return SafeNativeMethods.CQbase_fetchPrevRec (NativeHandle); } else { return false; }
    }


    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::fetchLastRec()
    */
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool fetchLastRec() 
    {
        if (NativeHandle != null) { return SafeNativeMethods.CQbase_fetchLastRec (NativeHandle); } else { return false; }
    }

    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::fetchNextMember()
    */
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool fetchNextMember() 
    {
        if (NativeHandle != null) {  return SafeNativeMethods.CQbase_fetchNextMember (NativeHandle); } else { return false; }
    }


    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: fetchPrevMember()
    */
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool fetchPrevMember()
    {
        if (NativeHandle != null) { return SafeNativeMethods.CQbase_fetchPrevMember (NativeHandle); } else { return false; }
    }

    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::saveRec()
    */
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool saveRec() 
    {
        if (NativeHandle != null) { return SafeNativeMethods.CQbase_saveRec (NativeHandle); } else { return false; }
    }


    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::copyRecTo()
    */
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool copyRecTo(ref CQbRecord rec)
    {
        // A null rec is replaced before the handle is tested, so the caller receives a fresh
        // CQbRecord even when the method returns false.
        if (rec == null) { rec = new CQbRecord(); } 

        if (NativeHandle != null) { return SafeNativeMethods.CQbase_copyRecTo (NativeHandle, rec.nativeRec()); } else { return false; }
    }


    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::copyRecFrom()
    */
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool copyRecFrom(CQbRecord rec)
    {
        // rec.nativeRec() is called unchecked whenever the handle is live, so rec must then be
        // non-null; with a null handle, rec is never touched.
        if (NativeHandle != null) { return SafeNativeMethods.CQbase_copyRecFrom (NativeHandle, rec.nativeRec()); } else { return false; }
    }


    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::isRecEqualTo()
    */
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool isRecEqualTo(CQbRecord rec)
    {
        // Same null rule for rec as copyRecFrom; false covers both a missing handle and a record
        // that does not match.
        if (NativeHandle != null) { return SafeNativeMethods.CQbase_isRecEqualTo (NativeHandle, rec.nativeRec()); } else { return false; }
    }

    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::getAttributeIterator()
    */
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool getAttributeIterator (ref CQbAttributeIterator ai)
    {
        CQbase * qb;
        // An existing iterator is reset and reused rather than replaced, so other references to it
        // see the new contents. A null one is created. Either way, ai is non-null on return, even
        // when the result is false.
        if (ai != null) {
            ai.reset();
        } else {
            ai = new CQbAttributeIterator();
        }

        qb = (CQbase *) NativeHandle;
        if (qb != null) {
            return SafeNativeMethods.CQbase_getAttributeIterator (qb, ai.nativeInfo());
        }
        return false;
    }


    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::setObjId()
    */
    [return: MarshalAs(UnmanagedType.U1)] public unsafe bool setObjId (uint objId)
    {
        if (NativeHandle != null) { return SafeNativeMethods.CQbase_setObjId(NativeHandle, objId);} else { return false; }
    }


    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::setByte()
    */
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool setByte (Int16 attId, byte by)
    {
        // Like the other typed setters, this passes the attribute id and the value straight
        // through; the native result alone decides success.
        if (NativeHandle != null) { return SafeNativeMethods.CQbase_setByte(NativeHandle, attId, by);} else { return false; }
    }


    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::setShort()
    */
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool setShort (Int16 attId, Int16 hd)
    {
        if (NativeHandle != null) { return SafeNativeMethods.CQbase_setShort(NativeHandle, attId, hd); } else { return false; }
    }

    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::setLong()
    */
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool setLong (Int16 attId, int ld)
    {
        if (NativeHandle != null) { return SafeNativeMethods.CQbase_setLong(NativeHandle, attId, ld);} else { return false; }
    }

    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::setFloat()
    */
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool setFloat(Int16 attId, float flo) 
    {
        if (NativeHandle != null) { return SafeNativeMethods.CQbase_setFloat(NativeHandle, attId, flo); } else { return false; }
    }


    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::setDouble()
    */
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool setDouble(Int16 attId, double dob)
    {
        if (NativeHandle != null) { return SafeNativeMethods.CQbase_setDouble(NativeHandle, attId, dob);} else { return false; }
    }

    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::setStruct()
    */
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool setStruct(Int16 attId, object obj)
    {
        // obj must be of a type that Marshal.SizeOf can lay out as an unmanaged structure; for
        // other types, SizeOf throws ArgumentException before anything is allocated.
        if (NativeHandle != null && obj != null) {
            void * ptr;
            int size = Marshal.SizeOf (obj);
            // A size below one sends nothing and reports failure.
            if (size < 1) { return false; }
            // The buffer is allocated somewhat larger than the struct; StructureToPtr writes only
            // the first size bytes.
            ptr = SafeNativeMethods.malloc ((ulong)(size  + 10));
            if (ptr != null) {
                bool stat;
                IntPtr optr = new IntPtr(ptr);
                // fDeleteOld is false because the buffer comes fresh from malloc and holds no
                // earlier structure whose references would need releasing.
                Marshal.StructureToPtr (obj, optr, false);
                stat = SafeNativeMethods.CQbase_setStruct(NativeHandle, attId, ptr);
                // The buffer is freed right after the native call, whatever its result. It is
                // therefore valid only while CQbase_setStruct runs, and it is not leaked on
                // failure.
                SafeNativeMethods.free (ptr);
                return stat;
            }
        }
        return false;
    }


    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::removeAttribute()
    */
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool removeAttribute (Int16 attId) 
    {
        if (NativeHandle != null) { return SafeNativeMethods.CQbase_removeAttribute(NativeHandle, attId); } else { return false; }
    }


    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::removeAllAttributes()
    */
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool removeAllAttributes ()
    {
        if (NativeHandle != null) { return SafeNativeMethods.CQbase_removeAllAttributes(NativeHandle); } else { return false; }
    }

    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::removeAttachment()
    */
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool removeAttachment()
    {
        if (NativeHandle != null) { return SafeNativeMethods.CQbase_removeAttachment (NativeHandle);} else { return false; }
    }

    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::getLastError()
    */
    public unsafe Int16 getLastError()
    {
        // Without a native object there is no error state to read, so the fixed value -15 is
        // returned instead.
        if (NativeHandle != null) { return (Int16)SafeNativeMethods.CQbase_getLastError(NativeHandle); } else { return (Int16)(-15); }
    }


    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::openDatabase()
    */
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool openDatabase(string ddqFile, string qpdFile)
    {
        // Delegates with create set to false, so an existing file is opened rather than replaced.
        return openDatabase(ddqFile, qpdFile, false);
    }

    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::openDatabase()
    */
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool openDatabase(string ddqFile, string qpdFile, [MarshalAs(UnmanagedType.U1)] bool create)
    {
        // With create set a new, empty database file replaces any file of that name.
        if (NativeHandle != null && ddqFile != null && qpdFile != null) {
            // fixed pins both strings so the garbage collector cannot move them while the native
            // call reads them. The pointers are valid only inside this block, and each .NET string
            // is followed in memory by a NUL character.
            fixed (char* ddq = ddqFile, qpd = qpdFile) {
                return SafeNativeMethods.CQbase_openDatabase(NativeHandle, ddq, qpd, create);
            }
        }
        return false;
    }

    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::writeStreamBuffer()
    */
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool writeStreamBuffer(ref MemoryStream ms)
    {
        // The whole database file is written to the stream, which is rewound afterwards.
        if (ms == null) { ms = new MemoryStream(); } else { ms.SetLength(0); }
        if (NativeHandle != null) {
            CQbStreamBuffer* sb = SafeNativeMethods.CQbase_writeStreamBuffer(NativeHandle);
            // Success needs a non-null buffer, a positive Module1.pf result and a true Module1.iw
            // result, checked in that order with short-circuiting. Any other outcome returns false
            // without rewinding the stream.
            if (sb != null && Module1.pf(sb) > 0 && Module1.iw(ref ms, Module1.ph(sb), Module1.pf(sb), true)) {
                ms.Seek(0, SeekOrigin.Begin);
                return true;
            }
        }
        return false;
    }

    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::setFilter()
    */
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool setFilter(Int16 attId, string op, string value)
    {
        // Filters add up until resetFilters; an empty operator sets no condition.
        if (NativeHandle != null) {
            // A null operator or value is pinned as an empty string, which still yields a valid
            // pointer to a NUL character, so the native side never receives a null pointer.
            fixed (char* o = op ?? string.Empty, v = value ?? string.Empty) {
                return SafeNativeMethods.CQbase_setFilter(NativeHandle, attId, o, v);
            }
        }
        return false;
    }

    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::fetchFirstMember()
    */
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool fetchFirstMember(uint classId)
    {
        // fetchNextMember and fetchPrevMember take no class id, so the classId passed here is the
        // only one the member walk is given.
        if (NativeHandle != null) { return SafeNativeMethods.CQbase_fetchFirstMember(NativeHandle, classId); } else { return false; }
    }

    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::fetchEqualRec()
    */
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool fetchEqualRec(uint classId, string objId)
    {
        // A null objId returns false before any native call; otherwise the id is pinned the same
        // way as the file names in openDatabase.
        if (NativeHandle != null && objId != null) {
            fixed (char* id = objId) { return SafeNativeMethods.CQbase_fetchEqualRec(NativeHandle, classId, id); }
        }
        return false;
    }

    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::createRec()
    */
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool createRec(uint classId, string objId)
    {
        // The new record becomes the current one; saveRec stores it.
        if (NativeHandle != null && objId != null) {
            // A null objId returns false and creates nothing; classId and the pinned objId go to
            // the native call unchanged.
            fixed (char* id = objId) { return SafeNativeMethods.CQbase_createRec(NativeHandle, classId, id); }
        }
        return false;
    }

    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::deleteRec()
    */
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool deleteRec(uint classId, string objId)
    {
        // The record is removed by the next saveRec.
        if (NativeHandle != null && objId != null) {
            fixed (char* id = objId) { return SafeNativeMethods.CQbase_deleteRec(NativeHandle, classId, id); }
        }
        return false;
    }

    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::getObjId()
    */
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool getObjId(ref string objId)
    {
        char* id = null;
        // The native call writes a pointer to a NUL-terminated UTF-16 string into id, and new
        // string copies it into managed memory. On failure, objId keeps its previous value.
        if (NativeHandle != null && SafeNativeMethods.CQbase_getObjId(NativeHandle, &id)) {
            objId = new string(id);
            return true;
        }
        return false;
    }

    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::getClassId()
    */
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool getClassId(ref uint classId)
    {
        // id starts at zero and is copied out only on success, so classId keeps its old value
        // whenever false is returned.
        uint id = 0;
        if (NativeHandle != null && SafeNativeMethods.CQbase_getClassId(NativeHandle, &id)) {
            classId = id;
            return true;
        }
        return false;
    }

    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::setObjId()
    */
    [return: MarshalAs(UnmanagedType.U1)] public unsafe bool setObjId (string objId)
    {
        if (NativeHandle != null && objId != null) {
            // String overload of setObjId, forwarding through CQbase_setObjIdStr. A null objId
            // fails without a native call, while the numeric overload above uses CQbase_setObjId.
            fixed (char* id = objId) { return SafeNativeMethods.CQbase_setObjIdStr(NativeHandle, id); }
        }
        return false;
    }

    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::setStr()
    */
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool setStr (Int16 attId, string str)
    {
        // A null string is stored as an empty one.
        if (NativeHandle != null) {
            fixed (char* s = str ?? string.Empty) { return SafeNativeMethods.CQbase_setStr(NativeHandle, attId, s); }
        }
        return false;
    }

    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::getStr()
    */
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool getStr (Int16 attId, ref string str)
    {
        if (NativeHandle != null) {
            // A null pointer from the native side means there is no string: str is left as it was
            // and false is returned. An empty native string gives true with an empty str.
            char* s = SafeNativeMethods.CQbase_getStr(NativeHandle, attId);
            if (s != null) {
                str = new string(s);
                return true;
            }
        }
        return false;
    }

    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::setStrArray()
    */
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool setStrArray (Int16 attId, string[] strArr)
    {
        if (NativeHandle == null || strArr == null) { return false; }
        // The attribute is first sized to the array length and then filled item by item; the loop
        // stops at the first failed call. For example, with three items and a failure at index 1,
        // index 2 is never sent and false is returned. An empty array makes only the sizing call
        // and returns its result.
        bool stat = SafeNativeMethods.CQbase_setStrArray(NativeHandle, attId, strArr.Length);
        for (int i = 0; stat && i < strArr.Length; ++i) {
            // Null items are sent as empty strings, so each index still maps to the same position
            // in strArr.
            fixed (char* s = strArr[i] ?? string.Empty) { stat = SafeNativeMethods.CQbase_setStrArrayItem(NativeHandle, attId, i, s); }
        }
        return stat;
    }

    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::getStrArray()
    */
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool getStrArray (Int16 attId, ref string[] strArr)
    {
        if (NativeHandle != null) {
            // The native array is owned by this method: Module1.ReadWideStrings fills strArr from
            // it, and Module1.delete then releases it, so arr must not be used after that call.
            Qutil.CWszArray* arr = SafeNativeMethods.CQbase_getStrArray(NativeHandle, attId);
            if (arr != null) {
                Module1.ReadWideStrings(arr, ref strArr);
                Module1.delete((void*)arr);
                return true;
            }
        }
        return false;
    }

    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::getShort()
    */
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool getShort (Int16 attId, ref Int16 hd)
    {
        Int16 val = 0;
        // val is the stack target the native call writes to; hd changes only when the call
        // succeeds.
        if (NativeHandle != null && SafeNativeMethods.CQbase_getShort(NativeHandle, attId, &val)) {
            hd = val;
            return true;
        }
        return false;
    }

    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::getStruct()
    */
    public unsafe object getStruct (Int16 attId, Type type)
    {
        // Null when the attribute is missing or holds no struct.
        if (NativeHandle != null && type != null) {
            // type must be a type Marshal.SizeOf can lay out, since it throws otherwise. The
            // native side is given that managed size and returns a buffer, which this method frees
            // once PtrToStructure has copied it into a boxed object.
            void* ptr = SafeNativeMethods.CQbase_getStruct(NativeHandle, attId, Marshal.SizeOf(type));
            if (ptr != null) {
                object obj = Marshal.PtrToStructure(new IntPtr(ptr), type);
                SafeNativeMethods.free(ptr);
                return obj;
            }
        }
        return null;
    }

    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::setStructArray()
    */
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool setStructArray (Int16 attId, Array arr)
    {
        if (NativeHandle == null || arr == null) { return false; }
        // The attribute is sized first. Each element is then marshaled into its own malloc buffer
        // of exactly its size, and that buffer is freed after the item call. Elements must be
        // non-null structs that Marshal.SizeOf accepts, because SizeOf runs on each one.
        bool stat = SafeNativeMethods.CQbase_setStructArray(NativeHandle, attId, arr.Length);
        for (int i = 0; stat && i < arr.Length; ++i) {
            object obj = arr.GetValue(i);
            int size = Marshal.SizeOf(obj);
            void* ptr = SafeNativeMethods.malloc((ulong)size);
            // A failed allocation returns false at once; the length and any items already sent
            // stay as the earlier native calls left them.
            if (ptr == null) { return false; }
            Marshal.StructureToPtr(obj, new IntPtr(ptr), false);
            stat = SafeNativeMethods.CQbase_setStructArrayItem(NativeHandle, attId, i, ptr, size);
            SafeNativeMethods.free(ptr);
        }
        return stat;
    }

    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::getStructArray()
    */
    public unsafe Array getStructArray (Int16 attId, Type type)
    {
        // Null when the attribute is missing or holds no struct array.
        if (NativeHandle == null || type == null) { return null; }
        // A negative count means there is no struct array and yields null; a count of zero yields
        // an empty array of the requested type.
        int cnt = SafeNativeMethods.CQbase_getStructArrayCount(NativeHandle, attId);
        if (cnt < 0) { return null; }
        Array arr = Array.CreateInstance(type, cnt);
        for (int i = 0; i < cnt; ++i) {
            // Each item arrives as a separate buffer of the managed size and is copied and then
            // freed. For example, a count of 3 makes calls with i = 0, 1 and 2. If the second
            // returns null, the whole method returns null, and only the first buffer has been
            // freed.
            void* ptr = SafeNativeMethods.CQbase_getStructArrayItem(NativeHandle, attId, i, Marshal.SizeOf(type));
            if (ptr == null) { return null; }
            arr.SetValue(Marshal.PtrToStructure(new IntPtr(ptr), type), i);
            SafeNativeMethods.free(ptr);
        }
        return arr;
    }

    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::setAttachment()
    */
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool setAttachment(MemoryStream ms)
    {
        if (NativeHandle != null && ms != null) {
            // ToArray copies the whole stream regardless of Position. For an empty stream, fixed
            // on the empty array yields a null pointer, passed with length 0.
            byte[] data = ms.ToArray();
            fixed (byte* p = data) { return SafeNativeMethods.CQbase_setAttachment(NativeHandle, p, data.Length); }
        }
        return false;
    }

    //MARSHALING METHODS ====================================================================
    //
    /*!
        Method: CQbaseFile::getAttachment()
    */
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool getAttachment(ref MemoryStream ms)
    {
        // The stream is emptied first and rewound after a successful read.
        if (ms == null) { ms = new MemoryStream(); } else { ms.SetLength(0); }
        if (NativeHandle != null) {
            CQbStreamBuffer* sb = SafeNativeMethods.CQbase_getAttachment(NativeHandle);
            // Unlike writeStreamBuffer, there is no test on Module1.pf here; once a buffer is
            // returned, the result of Module1.iw alone decides success.
            if (sb != null && Module1.iw(ref ms, Module1.ph(sb), Module1.pf(sb), true)) {
                ms.Seek(0, SeekOrigin.Begin);
                return true;
            }
        }
        return false;
    }


    //=======================================================================================
    //        END OF MARSHALING
    //=======================================================================================

    // access the native object
    protected internal unsafe CQbase * nativeQb()
    {
        // The pointer stays owned by this object. Callers must not free it or keep it past
        // Dispose, which deletes it and sets the handle to null.
        return NativeHandle;
    }

    void jCQbaseFile_FinalRelease()
    {
        // Destroy the native object
        unsafe {
            CQbase * qb;
            if (NativeHandle != null) {
                // The database is closed before the object is destroyed, so disposing a file that
                // is still open ends its session without a separate closeDatabase call.
                SafeNativeMethods.CQbase_closeDatabase(NativeHandle);
                qb = (CQbase *) NativeHandle;
                if (qb != null) {
                    SafeNativeMethods.CQbase_Destructor(qb);
                    SafeNativeMethods.delete(qb);
                }
            // Clearing the handle makes any later release, such as a repeated Dispose, skip every
            // native call instead of destroying the object twice.
            NativeHandle = null;
            }
        }
    }


    //-------------------------------------------------------------------------------------
    // IDisposable Support
    //-------------------------------------------------------------------------------------
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // Both branches run the same release, so the native object is freed whether disposal comes
        // from Dispose or from the finalizer.
        if (disposing) {
            jCQbaseFile_FinalRelease();
            return;
        }

        jCQbaseFile_FinalRelease();
    }

    public void Dispose()
    {
        Dispose(true);
        // Once Dispose has run, the finalizer is suppressed, because the native object is already
        // gone.
        GC.SuppressFinalize(this);
    }
}                                           // end CQbaseFile class

}
