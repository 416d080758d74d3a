/*
 * Owns one native record, allocated as 8 bytes with Module1.@new and initialized by pw, and
 * exposes reset, validity, comparison and copy through Module1 helpers. Every method checks the
 * native pointer first. So when allocation returned null, dataOk, isEqualTo and copyFrom report
 * false and reset does nothing. Disposal runs px, frees the block and nulls the field, after which
 * the instance behaves the same way.
 */
using System;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using Qutil;

namespace Qbase {
    public class CQbRecord : IDisposable
    {
        unsafe protected CQbRec* nativeRecord;

        [DebuggerStepThrough]
        unsafe public CQbRecord()
        {
            CQbRec* created;
            CQbRec* memory = (CQbRec*)Module1.@new(8UL);
            try
            {
                if (memory != null)
                {
                    created = Module1.pw(memory);
                }
                else
                {
                    created = null;
                }
            }
            catch
            {
                // If pw throws, the raw block is freed here and the original exception is
                // rethrown.
                if (memory != null)
                    Module1.delete((void*)memory);
                throw;
            }
            this.nativeRecord = created;
        }

        [SecuritySafeCritical]
        unsafe public void reset() 
        {
            CQbRec* rec = nativeRecord;
            if (rec != null)
            {
                Module1.py(rec);
            }
        }

        [SecuritySafeCritical]
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe public bool dataOk() 
        {
            bool result;
            CQbRec* rec = nativeRecord;
            if (rec != null)
            {
                result = Module1.pz(rec);
            }
            else
            {
                result = false;
            }
            return result;
        }

        [SecuritySafeCritical]
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe public bool isEqualTo(CQbRecord rec) 
        {
            bool result;
            CQbRec* own = nativeRecord;
            // Returns false without calling qa when this instance has no native record or rec is
            // null; otherwise qa's result is returned unchanged.
            if (own != null && rec != null)
            {
                CQbRec* other = rec.nativeRecord;
                result = Module1.qa(own, other);
            }
            else
            {
                result = false;
            }
            return result;
        }

        [SecuritySafeCritical]
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe public bool copyFrom(CQbRecord rec) 
        {
            bool result;
            CQbRec* own = nativeRecord;
            if (own != null && rec != null)
            {
                // Passes rec's native pointer to qc and returns qc's result; false is returned
                // when this record has no native object or rec is null.
                CQbRec* other = rec.nativeRecord;
                result = Module1.qc(own, other);
            }
            else
            {
                result = false;
            }
            return result;
        }

        [SecuritySafeCritical]
        unsafe protected internal CQbRec* nativeRec()
        {
            // The returned pointer stays owned by this instance and is null after Dispose.
            return this.nativeRecord;
        }

        [SecurityCritical]
        unsafe private void ReleaseNativeRecord()
        {
            CQbRec* rec = nativeRecord;
            if (rec != null)
            {
                Module1.px(rec);
                Module1.delete((void*)rec);
                // Nulling the field lets Dispose run more than once without freeing the block
                // twice.
                this.nativeRecord = null;
            }
        }

        [HandleProcessCorruptedStateExceptions, SecurityCritical]
        unsafe protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both branches run px and then delete; the disposing flag only selects which copy of
            // that code runs.
            if (disposing)
            {
                CQbRec* rec = nativeRecord;
                if (rec != null)
                {
                    Module1.px(rec);
                    Module1.delete((void*)rec);
                    this.nativeRecord = null;
                }
            }
            else
            {
                this.ReleaseNativeRecord();
            }
        }

        [SecuritySafeCritical]
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
