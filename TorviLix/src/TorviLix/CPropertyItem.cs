/*
 * Value holder for one property: an integer id, integer, real and text values, and a description.
 * The id and propId properties read and write the same field; propId only casts between int and
 * the propertyId enum. reset returns every field to the constructor's zero or empty state.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace TorviLix
{
	public class CPropertyItem : IDisposable
	{
		protected int m_id;

		protected int m_iv;

		protected double m_rv;

		protected string m_tv;

		protected string m_desc;

		public CPropertyItem()
		{
			m_id = 0;
			m_iv = 0;
			m_rv = 0.0;
			// Sets m_tv and m_desc to the same empty string in one chained assignment.
			string desc = (m_tv = "");
			this.m_desc = desc;
		}

		private void destruct()
		{
		}

		public void reset()
		{
			m_id = 0;
			m_iv = 0;
			m_rv = 0.0;
			m_tv = "";
			m_desc = "";
		}

		public int id
		{
			get { return m_id; }
			set { m_id = value; }
		}

		public propertyId propId
		{
			get { return (propertyId)m_id; }
			set { m_id = (int)value; }
		}

		public int iValue
		{
			get { return m_iv; }
			set { m_iv = value; }
		}

		public double rValue
		{
			get { return m_rv; }
			set { m_rv = value; }
		}

		public string txtValue
		{
			get { return m_tv; }
			set { m_tv = value; }
		}

		public string desc
		{
			get { return m_desc; }
			set { m_desc = value; }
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
