/*
 * Stateless class whose one static method asks native unit code for a default decimal count;
 * disposal only suppresses finalization.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace TorviLix
{
	public class CUnits : IDisposable
	{
		public CUnits()
		{
		}

		public static int defaultCountOfDesimal(unitId unitId)
		{
			// The value argument is fixed at 0.0, so the result depends only on unitId.
			return NativeMethods.UnitsDefaultCountOfDecimal(0.0, (qpdUnit.unitId)unitId);
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
