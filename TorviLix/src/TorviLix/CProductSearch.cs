/*
 * Wraps a native product-search object in a managed IDisposable class. The constructor allocates
 * raw native memory, runs the native constructor on it and keeps the resulting pointer in
 * nativeSearch. Most instance members forward to a native routine through that pointer, and they
 * do nothing or return a default when it is null. Both disposal paths run the native destructor,
 * free the memory and clear the pointer, so a second call finds null and does nothing.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace TorviLix
{
	public class CProductSearch : IDisposable
	{
		/// <summary>
		/// Null when the 164-byte allocation returned null, or after release; the guarded members
		/// then do nothing or return a default.
		/// </summary>
		protected unsafe CQpdProductSearch* nativeSearch;

		public unsafe CProductSearch()
		{
			CQpdProductSearch* memory = (CQpdProductSearch*)NativeMethods.@new(164uL);
			bool constructed = false;
			CQpdProductSearch* search;
			// If ProductSearchConstruct throws, constructed stays false and the finally block
			// frees the raw block so it does not leak; on success, nativeSearch owns the memory.
			try
			{
				if (memory != null)
				{
					search = NativeMethods.ProductSearchConstruct(memory);
				}
				else
				{
					search = null;
				}
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					NativeMethods.delete((void*)memory);
				}
			}
			nativeSearch = search;
		}

		/// <summary>
		/// Clearing nativeSearch after the delete makes repeated disposal harmless.
		/// </summary>
		private unsafe void destruct()
		{
			CQpdProductSearch* search = nativeSearch;
			if (search != null)
			{
				NativeMethods.ProductSearchDestruct(search);
				NativeMethods.delete((void*)search);
				nativeSearch = null;
			}
		}

		public unsafe void resetUserDb()
		{
			CQpdProductSearch* search = nativeSearch;
			if (search != null)
			{
				NativeMethods.SearchResetUserDb(search);
			}
		}

		public unsafe void setDescriptionLng(int qlgLngId)
		{
			CQpdProductSearch* search = nativeSearch;
			if (search != null)
			{
				// The int is narrowed to short in the default unchecked context, so out-of-range
				// ids wrap; for example, 70000 becomes 4464.
				NativeMethods.SearchSetDescriptionLng(search, (short)qlgLngId);
			}
		}

		public unsafe void setQmodelMaxVersionId(short qmdVerId)
		{
			CQpdProductSearch* search = nativeSearch;
			if (search != null)
			{
				NativeMethods.SearchSetQmodelMaxVersionId(search, qmdVerId);
			}
		}

		/// <summary>
		/// Static, so it needs no native instance; both enum arguments are cast to the integer
		/// types the native routine takes.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool isFilterAvailableForClass(searchCriteriaId criteriaId, partClassId pcId)
		{
			return NativeMethods.SearchIsFilterAvailableForClass((int)criteriaId, (short)pcId);
		}

		public unsafe void resetFilters()
		{
			CQpdProductSearch* search = nativeSearch;
			if (search != null)
			{
				NativeMethods.SearchResetFilters(search);
			}
		}

		public static disciplineId disciplineOfPartClass(partClassId pcId)
		{
			return (disciplineId)NativeMethods.SearchDisciplineOfPartClass((NativeQpd.partClassId)pcId);
		}

		/// <summary>
		/// Unlike most instance members, this passes nativeSearch on without a null check. It
		/// differs from getSearchPropertiesInfo only in the final false flag, and both may replace
		/// the props array through ref.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool getProductPropertiesInfo(ref CProductSearchItem node, ref CPropertyItem[] props)
		{
			return NativeMethods.SearchGetPropertiesInfo(nativeSearch, ref node, ref props, false);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool getSearchPropertiesInfo(ref CProductSearchItem node, ref CPropertyItem[] props)
		{
			return NativeMethods.SearchGetPropertiesInfo(nativeSearch, ref node, ref props, true);
		}

		public unsafe void resetLastError()
		{
			CQpdProductSearch* search = nativeSearch;
			if (search != null)
			{
				NativeMethods.SearchResetLastError(search);
			}
		}

		/// <summary>
		/// Returns 0 when there is no native object, so callers cannot tell that case from a native
		/// result of 0.
		/// </summary>
		public unsafe short lastError()
		{
			CQpdProductSearch* search = nativeSearch;
			if (search != null)
			{
				return NativeMethods.SearchLastError(search);
			}
			return 0;
		}

		private unsafe void finalizeNative()
		{
			CQpdProductSearch* search = nativeSearch;
			if (search != null)
			{
				NativeMethods.ProductSearchDestruct(search);
				NativeMethods.delete((void*)search);
				nativeSearch = null;
			}
		}

		/// <summary>
		/// With disposing true, destruct runs; with false, finalizeNative runs. In this class both
		/// do the same release work.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				destruct();
				return;
			}
			finalizeNative();
		}

		/// <summary>
		/// Suppressing finalization after the release stops the runtime from finalizing an object
		/// that is already released.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
