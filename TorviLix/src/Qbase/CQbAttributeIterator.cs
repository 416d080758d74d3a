/*
 * Wraps one native attribute-info object on the native heap and forwards reset and count requests
 * to Module1 helpers. The constructor allocates 12 bytes and initializes them through tr. Every
 * later call checks the pointer first, so if allocation returned null, the calls do nothing and
 * the object reports zero attributes. Disposal runs ts, frees the memory and clears the field.
 */
using System;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using Qutil;

namespace Qbase {
    public class CQbAttributeIterator : IDisposable
    {
        unsafe protected CQbAttributeInfo* attributeInfo;

        [DebuggerStepThrough]
        unsafe public CQbAttributeIterator() 
        {
            CQbAttributeInfo* created;
            CQbAttributeInfo* memory = (CQbAttributeInfo*)Module1.@new(12UL);
            try
            {
                if (memory != null)
                {
                    created = Module1.tr(memory);
                }
                else
                {
                    created = null;
                }
            }
            catch 
            {
                // If tr throws, the raw block is freed here before the exception is rethrown, so
                // the failed constructor leaves nothing allocated.
                if (memory != null)
                    Module1.delete((void*)memory);
                throw;
            }
            this.attributeInfo = created;
        }

        [SecuritySafeCritical]
        unsafe public void reset() 
        {
            CQbAttributeInfo* info = attributeInfo;
            if (info != null)
            {
                Module1.tt(info);
            }
        }

        [SecuritySafeCritical]
        unsafe public int nmbOfAttributes() 
        {
            int count;
            CQbAttributeInfo* info = attributeInfo;
            if (info != null)
            {
                count = Module1.tu(info);
            }
            else
            {
                count = 0;
            }
            return count;
        }

        [SecuritySafeCritical]
        unsafe protected internal CQbAttributeInfo* nativeInfo()
        {
            // The pointer remains owned by this instance and becomes null after Dispose, so
            // callers must not hold on to it.
            return this.attributeInfo;
        }

        [SecurityCritical]
        unsafe private void ReleaseNativeInfo()
        {
            CQbAttributeInfo* info = attributeInfo;
            if (info != null)
            {
                Module1.ts(info);
                Module1.delete((void*)info);
                // Clearing the field turns a second release or Dispose into a no-op instead of
                // freeing the same block twice.
                this.attributeInfo = null;
            }
        }

        [HandleProcessCorruptedStateExceptions, SecurityCritical]
        unsafe protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both branches release the object the same way, calling ts before delete.
            if (disposing)
            {
                CQbAttributeInfo* info = attributeInfo;
                if (info != null)
                {
                    Module1.ts(info);
                    Module1.delete((void*)info);
                    this.attributeInfo = null;
                }
            }
            else
            {
                this.ReleaseNativeInfo();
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
