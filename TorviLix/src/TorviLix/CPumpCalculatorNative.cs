namespace TorviLix
{
	public partial class CPumpCalculator
	{
		/// <summary>
		/// Runs the native destructor before freeing the memory, then nulls the pointer so a second
		/// call does nothing.
		/// </summary>
		private unsafe void finalizeNative()
		{
			CQpdPumpCalculator* calculator = nativePump;
			if (calculator != null)
			{
				NativeMethods.PumpCalculatorDestruct(calculator);
				NativeMethods.delete((void*)calculator);
				nativePump = null;
			}
		}
	}
}
