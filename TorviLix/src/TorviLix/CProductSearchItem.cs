/*
 * Holds one node of a product search tree as three strings: an id, a code and a description. The
 * first character of the id classifies the node. Each is... predicate tests that character against
 * one letter and returns false for a null or empty id. initFamilyItem and initSizeItem build
 * semicolon-separated ids that start with F and S. The Dispose pattern is present, but both
 * release methods are empty, so disposal only suppresses finalization.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace TorviLix
{
	public class CProductSearchItem : IDisposable
	{
		protected string m_id;

		protected string m_code;

		protected string m_desc;

		public CProductSearchItem()
		{
			// The chained assignment sets all three fields to the empty string, so every predicate
			// starts out false.
			m_desc = (m_code = (m_id = ""));
		}

		private void destruct()
		{
		}

		public void reset()
		{
			m_id = "";
			m_code = "";
			m_desc = "";
		}

		public string id
		{
			get { return m_id; }
			set { m_id = value; }
		}

		public string code
		{
			get { return m_code; }
			set { m_code = value; }
		}

		public string desc
		{
			get { return m_desc; }
			set { m_desc = value; }
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool initFamilyItem(partClassId pcId, string familyId)
		{
			// All fields are cleared first, so a false return leaves the item blank rather than
			// keeping an earlier id.
			m_desc = (m_code = (m_id = ""));
			if (familyId == null)
			{
				return false;
			}
			short num = (short)pcId;
			// With pcId cast to 5 and familyId "AB", the id becomes "F;;5;0;AB"; the code and
			// description stay empty.
			m_id = "F;;" + num.ToString() + ";0;" + familyId;
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool initSizeItem(partClassId pcId, string familyId, string sizeId)
		{
			m_desc = (m_code = (m_id = ""));
			// Only sizeId is checked. A null familyId concatenates as an empty string, so pcId 5
			// and sizeId "X" give "S;;5;0;;X".
			if (sizeId == null)
			{
				return false;
			}
			short num = (short)pcId;
			m_id = "S;;" + num.ToString() + ";0;" + familyId + ";" + sizeId;
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool isRoot()
		{
			bool result;
			// Null and length are tested before indexing m_id[0], because the id setter accepts
			// any string, including null or empty.
			if (m_id != null && m_id.Length > 0 && m_id[0] == 'R')
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool isDiscipline()
		{
			bool result;
			if (m_id != null && m_id.Length > 0 && m_id[0] == 'L')
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool isProductClass()
		{
			bool result;
			if (m_id != null && m_id.Length > 0 && m_id[0] == 'C')
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool isDatabase()
		{
			bool result;
			if (m_id != null && m_id.Length > 0 && m_id[0] == 'D')
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool isProductGroup()
		{
			bool result;
			if (m_id != null && m_id.Length > 0 && m_id[0] == 'G')
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool isProductFamily()
		{
			bool result;
			if (m_id != null && m_id.Length > 0 && m_id[0] == 'F')
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool isProductSubFamily()
		{
			bool result;
			if (m_id != null && m_id.Length > 0 && m_id[0] == 'U')
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool isProductSize()
		{
			bool result;
			if (m_id != null && m_id.Length > 0 && m_id[0] == 'S')
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool mayHasModel()
		{
			bool result;
			// True only for the F, U and S prefixes; every other prefix and any empty id give
			// false.
			if (isProductFamily() || isProductSubFamily() || isProductSize())
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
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
