/*
 * Value holder for a correction record: a text value, float kDp and kL02, and short kLw and kdLw.
 * The constructor and reset set every field to empty or zero. attItemLen returns a fixed constant.
 * The Dispose pattern only suppresses finalization, because both release methods are empty.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace TorviLix
{
	public class CQpdParamCorrection : IDisposable
	{
		protected string m_value;

		protected float m_kDp;

		protected short m_kLw;

		protected short m_kdLw;

		protected float m_kL02;

		public CQpdParamCorrection()
		{
			m_value = "";
			m_kDp = 0f;
			m_kLw = 0;
			m_kdLw = 0;
			m_kL02 = 0f;
		}

		private void destruct()
		{
		}

		public void reset()
		{
			m_value = "";
			m_kDp = 0f;
			m_kLw = 0;
			m_kdLw = 0;
			m_kL02 = 0f;
		}

		public string value
		{
			get { return m_value; }
			set { m_value = value; }
		}

		public float kDp
		{
			get { return m_kDp; }
			set { m_kDp = value; }
		}

		public short kLw
		{
			get { return m_kLw; }
			set { m_kLw = value; }
		}

		public short kdLw
		{
			get { return m_kdLw; }
			set { m_kdLw = value; }
		}

		public float kL02
		{
			get { return m_kL02; }
			set { m_kL02 = value; }
		}

		/// <summary>
		/// Always returns 18, whatever the instance state; it is static, so no object is needed.
		/// </summary>
		public static short attItemLen()
		{
			return 18;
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
