/*
 * Exception types for a module that failed to initialize. The base type carries a message and an
 * optional inner exception. The derived type also keeps a second, nested exception raised after
 * the primary one. It saves that nested exception under the name NestedException in GetObjectData
 * and reads it back in its serialization constructor. Its ToString prints the type, the message,
 * the primary (inner) exception and the nested exception in marked blocks.
 */
using System;
using System.Runtime.Serialization;
using System.Security;

namespace ba
{
    /// <summary>
    /// When the dll module failed to initialize.
    /// </summary>
    [Serializable]
    internal class ModuleLoadException : Exception
    {
        public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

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
        /// <summary>
        /// Placeholders: {0} is the exception type, {1} the message, {2} the primary exception text
        /// and {3} the nested exception text.
        /// </summary>
        private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";

        private Exception m_nestedException;

        protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // The key must match the one written in GetObjectData, or SerializationInfo cannot
            // find the value.
            this.NestedException = (Exception)info.GetValue("NestedException", typeof(Exception));
        }

        public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException) : base(message, innerException)
        {
            this.NestedException = nestedException;
        }

        public Exception NestedException
        {
            get
            {
                return this.m_nestedException;
            }

            set
            {
                this.m_nestedException = value;
            }
        }

        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("NestedException", this.NestedException, typeof(Exception));
        }


        /// <summary>
        /// A missing inner or nested exception still prints its start and end markers, with nothing
        /// between them.
        /// </summary>
        public override string ToString()
        {
            string text;
            if (InnerException != null)
            {
                text = InnerException.ToString();
            }
            else
            {
                text = string.Empty;
            }
            string text2;
            if (NestedException != null)
            {
                text2 = NestedException.ToString();
            }
            else
            {
                text2 = string.Empty;
            }
            return string.Format(ModuleLoadExceptionHandlerException.formatString, new object[]
            {
                GetType(),
                (Message != null) ? Message : string.Empty,
                (text != null) ? text : string.Empty,
                (text2 != null) ? text2 : string.Empty
            });
        }
    }

}
