/*
 * Exception type for failures while the C++ module loads, with the standard message,
 * inner-exception and serialization constructors. Nested holds fixed text describing a second
 * failure.
 */
using System;
using System.Runtime.Serialization;

namespace d
{
	[Serializable]
	internal class ModuleLoadException : Exception
	{
		public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

		/// <summary>
		/// Called by the serialization runtime to rebuild an instance from stored data.
		/// </summary>
		protected ModuleLoadException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public ModuleLoadException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		public ModuleLoadException(string message)
			: base(message)
		{
		}
	}
}
