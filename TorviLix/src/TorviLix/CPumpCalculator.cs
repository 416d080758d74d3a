/*
 * Managed wrapper, declared partial, around a native pump calculator held in nativePump. The
 * constructor allocates a raw 3360-byte block and runs the native constructor on it, freeing the
 * block if that throws. Every shown instance member reads nativePump once and forwards to a native
 * routine. When the pointer is null, each one skips the call or returns false or 0. Both disposal
 * paths end in finalizeNative.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace TorviLix
{
	public partial class CPumpCalculator : IDisposable
	{
		/// <summary>
		/// Null when the allocation returned null, or after release; all guarded members then do
		/// nothing or return false or 0.
		/// </summary>
		protected unsafe CQpdPumpCalculator* nativePump;

		public unsafe CPumpCalculator()
		{
			CQpdPumpCalculator* memory = (CQpdPumpCalculator*)NativeMethods.@new(3360uL);
			bool constructed = false;
			CQpdPumpCalculator* calculator;
			// A throw from PumpCalculatorConstruct leaves constructed false, so the finally block
			// frees the block; the exception then propagates and nativePump is never set.
			try
			{
				if (memory != null)
				{
					calculator = NativeMethods.PumpCalculatorConstruct(memory);
				}
				else
				{
					calculator = null;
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
			nativePump = calculator;
		}

		/// <summary>
		/// Delegates to finalizeNative, so the disposing and non-disposing paths share one release
		/// step.
		/// </summary>
		private void destruct()
		{
			finalizeNative();
		}

		public unsafe void reset()
		{
			CQpdPumpCalculator* calculator = nativePump;
			if (calculator != null)
			{
				NativeMethods.PumpReset(calculator);
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool hasCurveData()
		{
			CQpdPumpCalculator* calculator = nativePump;
			if (calculator != null)
			{
				return NativeMethods.PumpHasCurveData(calculator);
			}
			return false;
		}

		public unsafe void setOperationPoint(float qv, float dp)
		{
			CQpdPumpCalculator* calculator = nativePump;
			if (calculator != null)
			{
				NativeMethods.PumpSetOperationPoint(calculator, qv, dp);
			}
		}

		/// <summary>
		/// Differs from setOperationPoint only in calling the InModelUnits native routine; the two
		/// "2" variants below pair up the same way.
		/// </summary>
		public unsafe void setOperationPointInModelUnits(float qv_ls, float dp_pa)
		{
			CQpdPumpCalculator* calculator = nativePump;
			if (calculator != null)
			{
				NativeMethods.PumpSetOperationPointInModelUnits(calculator, qv_ls, dp_pa);
			}
		}

		public unsafe void setOperationPoint2(float qv, float dp)
		{
			CQpdPumpCalculator* calculator = nativePump;
			if (calculator != null)
			{
				NativeMethods.PumpSetOperationPoint2(calculator, qv, dp);
			}
		}

		public unsafe void setOperationPointInModelUnits2(float qv_ls, float dp_pa)
		{
			CQpdPumpCalculator* calculator = nativePump;
			if (calculator != null)
			{
				NativeMethods.PumpSetOperationPointInModelUnits2(calculator, qv_ls, dp_pa);
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool setQvPresentationUnit(unitId unitId)
		{
			CQpdPumpCalculator* calculator = nativePump;
			if (calculator != null)
			{
				// The unitId enum is narrowed to short for the native call, and the native bool
				// result is passed back unchanged.
				return NativeMethods.PumpSetQvPresentationUnit(calculator, (short)unitId);
			}
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool setDpPresentationUnit(unitId unitId)
		{
			CQpdPumpCalculator* calculator = nativePump;
			if (calculator != null)
			{
				return NativeMethods.PumpSetDpPresentationUnit(calculator, (short)unitId);
			}
			return false;
		}

		public unsafe void setDefaultPresentationUnits()
		{
			CQpdPumpCalculator* calculator = nativePump;
			if (calculator != null)
			{
				NativeMethods.PumpSetDefaultPresentationUnits(calculator);
			}
		}

		/// <summary>
		/// All four conversions return 0 when there is no native object, which callers cannot tell
		/// apart from a converted value of 0.
		/// </summary>
		public unsafe float qvToPresentationUnit(float qv_ls)
		{
			CQpdPumpCalculator* calculator = nativePump;
			if (calculator != null)
			{
				return NativeMethods.PumpQvToPresentationUnit(calculator, qv_ls);
			}
			return 0f;
		}

		public unsafe float dpToPresentationUnit(float dp_pa)
		{
			CQpdPumpCalculator* calculator = nativePump;
			if (calculator != null)
			{
				return NativeMethods.PumpDpToPresentationUnit(calculator, dp_pa);
			}
			return 0f;
		}

		public unsafe float qvFromPresentationUnit(float qv)
		{
			CQpdPumpCalculator* calculator = nativePump;
			if (calculator != null)
			{
				return NativeMethods.PumpQvFromPresentationUnit(calculator, qv);
			}
			return 0f;
		}

		public unsafe float dpFromPresentationUnit(float dp)
		{
			CQpdPumpCalculator* calculator = nativePump;
			if (calculator != null)
			{
				return NativeMethods.PumpDpFromPresentationUnit(calculator, dp);
			}
			return 0f;
		}

		public unsafe void setDiagramBkgColor(short r, short g, short b)
		{
			CQpdPumpCalculator* calculator = nativePump;
			if (calculator != null)
			{
				// The pump pointer is cast to CQpdProductCalculator*, so one shared native routine
				// serves both the pump and radiator wrappers.
				NativeMethods.ProductSetDiagramBkgColor((CQpdProductCalculator*)calculator, r, g, b);
			}
		}

		/// <summary>
		/// Copies native state from pc into this instance's own native object through PumpAssign.
		/// pc is passed on as given, and nothing happens when this instance holds no native object.
		/// Reachable within the assembly and from subclasses.
		/// </summary>
		protected internal unsafe void copyNativeObjFrom(CQpdPumpCalculator* pc)
		{
			CQpdPumpCalculator* calculator = nativePump;
			if (calculator != null)
			{
				NativeMethods.PumpAssign(calculator, pc);
			}
		}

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

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
