using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Security;

namespace ba
{
    /// <summary>
    /// Exceptions that can occur, while trying to load a Managed C++ module.
    /// </summary>
    [Serializable]
    internal class ModuleLoadException : Exception
    {
        /// <summary>
        /// The nested message appended behind the regular exception message.
        /// </summary>
        public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

        /// <summary>
        /// This constructor is a boilerplate exception constructor.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected ModuleLoadException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// This constructor is a boilerplate exception constructor accepting a message with inner exception.
        /// </summary>
        public ModuleLoadException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// This constructor is a boilerplate exception constructor accepting a message.
        /// </summary>
        public ModuleLoadException(String message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// This exception is thrown, when an exception handler method throws an exception itself.
    /// </summary>
    [Serializable]
    internal class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        /// <summary>
        /// Placeholders are the exception type, the message, the primary (inner) exception and the
        /// nested exception, in that order.
        /// </summary>
        private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";

        /// <summary>
        /// This constructor is a boilerplate exception constructor.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The key "NestedException" must match the one written in GetObjectData, or
            // deserialization throws SerializationException.
            this.NestedException = (Exception)info.GetValue("NestedException",
                                                             typeof(Exception));
        }

        /// <summary>
        /// Constructor for the Load failure exception which has an inner exception that led to the failure.
        /// In addition to that the method also creates an exception for a failure inside the failure handling 
        /// method.
        /// </summary>
        public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException)
            : base(message, innerException)
        {
            // The nested exception is kept separately because InnerException already holds the
            // primary failure that caused the load to fail.
            this.NestedException = nestedException;
        }

        /// <summary>
        /// A property to store (and retrieve) the exception thrown by the exception handling method.
        /// </summary>
        public Exception NestedException { get; set; }

        /// <summary>
        /// Missing message, inner or nested exceptions print as empty sections rather than
        /// throwing, so the output keeps the same shape.
        /// </summary>
        public override string ToString()
        {
            var innerStr = InnerException != null ? InnerException.ToString() : String.Empty;
            var nestedStr = NestedException != null ? NestedException.ToString() : String.Empty;
            // Invariant culture keeps the report text the same whatever the thread's current
            // culture is.
            var returnString = String.Format(CultureInfo.InvariantCulture,
                                             formatString,
                                             GetType(),
                                             Message != null ? Message : String.Empty,
                                             innerStr,
                                             nestedStr);
            GC.KeepAlive(this);
            return returnString;
        }

        /// <summary>
        /// Stores the data for this exception in the Serialization Info so that in can be serialized correctly.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info,
                                           StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Stored with its declared type Exception so the deserializing constructor can read it
            // back with the same type.
            info.AddValue("NestedException", NestedException, typeof(Exception));
            GC.KeepAlive(this);
        }
    }

}
