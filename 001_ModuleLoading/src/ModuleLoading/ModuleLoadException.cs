/*
 * Defines serializable exceptions for a C++ module that fails to load, one of which also carries a
 * second exception raised while the first was being handled. The nested exception survives
 * serialization under the key NestedException. GetObjectData writes that key and the protected
 * constructor reads it back, so both must use the same name.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Security;

namespace ModuleLoading
{
	[Serializable]
	internal class ModuleLoadException : Exception
	{
		public const string Nested = "A nested exception occurred after the primary exception that " +
			"caused the C++ module to fail to load.\n";

		protected ModuleLoadException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public ModuleLoadException(string message, Exception innerException) : base(message, innerException)
		{
		}

		public ModuleLoadException(string message) : base(message)
		{
		}
	}

	[Serializable]
	internal class ModuleLoadExceptionHandlerException : ModuleLoadException
	{
		private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";

		private Exception nestedExceptionField;

		public Exception NestedException
		{
			get
			{
				return nestedExceptionField;
			}
			set
			{
				nestedExceptionField = value;
			}
		}

		protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// Runs after the base constructor has restored the message and inner exception; if the
			// NestedException entry is missing, GetValue throws.
			NestedException = (Exception)info.GetValue("NestedException", typeof(Exception));
		}

		public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException)
			: base(message, innerException)
		{
			NestedException = nestedException;
		}

		public override string ToString()
		{
			string innerText = InnerException != null ? InnerException.ToString() ?? string.Empty : string.Empty;
			string nestedText = NestedException != null ? NestedException.ToString() ?? string.Empty : string.Empty;
			string messageText = Message != null ? Message : string.Empty;
			// Fills formatString in order: {0} runtime type, {1} message, {2} primary (inner)
			// exception, {3} nested exception; a missing one leaves an empty section between its
			// markers.
			return string.Format(formatString, new object[]
			{
				GetType(),
				messageText,
				innerText,
				nestedText
			});
		}

		[SecurityCritical]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("NestedException", NestedException, typeof(Exception));
		}
	}
}
