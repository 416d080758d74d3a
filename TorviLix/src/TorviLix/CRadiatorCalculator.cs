/*
 * Managed wrapper around a native radiator calculator held in nativeRadiator. The constructor
 * allocates a raw 183-byte block and runs the native constructor on it, freeing the block if that
 * throws. Instance members forward to native routines, and they return false or do nothing when
 * the pointer is null. Both disposal paths run the native destructor, free the block and clear the
 * pointer, so later calls are no-ops.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace TorviLix
{
	public class CRadiatorCalculator : IDisposable
	{
		/// <summary>
		/// Null after an allocation that returned null, or after release.
		/// </summary>
		protected unsafe CQpdRadiatorCalculator* nativeRadiator;

		public unsafe CRadiatorCalculator()
		{
			CQpdRadiatorCalculator* memory = (CQpdRadiatorCalculator*)NativeMethods.@new(183uL);
			bool constructed = false;
			CQpdRadiatorCalculator* calculator;
			// If RadiatorCalculatorConstruct throws, constructed stays false and the finally block
			// frees the raw block before the exception propagates.
			try
			{
				if (memory != null)
				{
					calculator = NativeMethods.RadiatorCalculatorConstruct(memory);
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
			nativeRadiator = calculator;
		}

		private unsafe void destruct()
		{
			CQpdRadiatorCalculator* calculator = nativeRadiator;
			if (calculator != null)
			{
				NativeMethods.RadiatorCalculatorDestruct(calculator);
				NativeMethods.delete((void*)calculator);
				// Clearing the pointer lets a repeated Dispose find null and skip a second delete.
				nativeRadiator = null;
			}
		}

		public unsafe void reset()
		{
			CQpdRadiatorCalculator* calculator = nativeRadiator;
			if (calculator != null)
			{
				NativeMethods.RadiatorReset(calculator);
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool setPowerPresentationUnit(unitId unitId)
		{
			CQpdRadiatorCalculator* calculator = nativeRadiator;
			if (calculator != null)
			{
				// The enum is narrowed to short. Each of the four unit setters returns the native
				// result, or false when there is no native object.
				return NativeMethods.RadiatorSetPowerPresentationUnit(calculator, (short)unitId);
			}
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool setTemperaturePresentationUnit(unitId unitId)
		{
			CQpdRadiatorCalculator* calculator = nativeRadiator;
			if (calculator != null)
			{
				return NativeMethods.RadiatorSetTemperaturePresentationUnit(calculator, (short)unitId);
			}
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool setVolumePresentationUnit(unitId unitId)
		{
			CQpdRadiatorCalculator* calculator = nativeRadiator;
			if (calculator != null)
			{
				return NativeMethods.RadiatorSetVolumePresentationUnit(calculator, (short)unitId);
			}
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool setMassFlowPresentationUnit(unitId unitId)
		{
			CQpdRadiatorCalculator* calculator = nativeRadiator;
			if (calculator != null)
			{
				return NativeMethods.RadiatorSetMassFlowPresentationUnit(calculator, (short)unitId);
			}
			return false;
		}

		public unsafe void setActiveSize(short width_mm, short height_mm)
		{
			CQpdRadiatorCalculator* calculator = nativeRadiator;
			if (calculator != null)
			{
				// Width and height pass through unchanged as shorts; no range check happens here.
				NativeMethods.RadiatorSetActiveSize(calculator, width_mm, height_mm);
			}
		}

		public unsafe void setDiagramBkgColor(short r, short g, short b)
		{
			CQpdRadiatorCalculator* calculator = nativeRadiator;
			if (calculator != null)
			{
				// Cast to CQpdProductCalculator*, so the routine shared with the pump wrapper can
				// be used.
				NativeMethods.ProductSetDiagramBkgColor((CQpdProductCalculator*)calculator, r, g, b);
			}
		}

		/// <summary>
		/// Overwrites this instance's native state with rc's through RadiatorAssign. rc is passed
		/// on as given, and the call is skipped when this instance has no native object.
		/// </summary>
		protected internal unsafe void copyNativeObjFrom(CQpdRadiatorCalculator* rc)
		{
			CQpdRadiatorCalculator* calculator = nativeRadiator;
			if (calculator != null)
			{
				NativeMethods.RadiatorAssign(calculator, rc);
			}
		}

		private unsafe void finalizeNative()
		{
			CQpdRadiatorCalculator* calculator = nativeRadiator;
			if (calculator != null)
			{
				NativeMethods.RadiatorCalculatorDestruct(calculator);
				NativeMethods.delete((void*)calculator);
				nativeRadiator = null;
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
