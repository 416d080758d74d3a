/*
 * Extends ModuleLoadException with a second exception, NestedException, kept alongside
 * InnerException. GetObjectData stores it under the key "NestedException", and the protected
 * constructor reads it back, so both must use the same key. ToString lays out the type, the
 * message, and the inner and nested exception text in one block.
 */
using System;
using System.Runtime.Serialization;
using System.Security;

namespace d
{
	[Serializable]
	internal class ModuleLoadExceptionHandlerException : ModuleLoadException
	{
		private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";

		private Exception _NestedException;

		protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			NestedException = (Exception)info.GetValue("NestedException", typeof(Exception));
		}

		public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException)
			: base(message, innerException)
		{
			NestedException = nestedException;
		}

		public Exception NestedException
		{
			get
			{
				return _NestedException;
			}
			set
			{
				_NestedException = value;
			}
		}

		public override string ToString()
		{
			// A null message, inner exception or nested exception is replaced by an empty string,
			// so the format always receives four values.
			return string.Format(formatString, new object[4]
			{
				GetType(),
				(Message == null) ? string.Empty : Message,
				(InnerException == null) ? string.Empty : InnerException.ToString(),
				(NestedException == null) ? string.Empty : NestedException.ToString()
			});
		}

		[SecurityCritical]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			// Stored with type Exception; the deserializing constructor casts it back.
			info.AddValue("NestedException", (object)NestedException, typeof(Exception));
		}
	}
}
