/*
 * Value holder for a point with a text k value and float qv and L02. The constructor and reset set
 * every field to empty or zero. Disposal only suppresses finalization, because both release
 * methods are empty.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace TorviLix
{
	public class CkQvL02Point : IDisposable
	{
		protected string m_k;

		protected float m_qv;

		protected float m_L02;

		public CkQvL02Point()
		{
			m_k = "";
			m_qv = 0f;
			m_L02 = 0f;
		}

		private void destruct()
		{
		}

		public void reset()
		{
			m_k = "";
			m_qv = 0f;
			m_L02 = 0f;
		}

		public string kValue
		{
			get { return m_k; }
			set { m_k = value; }
		}

		public float qv
		{
			get { return m_qv; }
			set { m_qv = value; }
		}

		public float L02
		{
			get { return m_L02; }
			set { m_L02 = value; }
		}

		/// <summary>
		/// Always returns 14, independent of any instance.
		/// </summary>
		public static short attItemLen()
		{
			return 14;
		}

		private void finalizeNative()
		{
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
