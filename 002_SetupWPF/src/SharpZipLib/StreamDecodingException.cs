/*
 * Exception for an input stream that could not be decoded. It derives from SharpZipBaseException,
 * so handlers written for that base type catch it too. The parameterless constructor supplies a
 * fixed default message, and the other public constructors pass the message and the inner
 * exception straight through. The protected constructor, together with the Serializable attribute,
 * rebuilds an instance from serialized data with its message kept.
 */
using System;

namespace SetupWPF.SharpZipLib
{
    /// <summary>
    /// Indicates that an <see cref="System.IO.Stream"></see> could not be decoded.
    /// </summary>
    [Serializable]
    public class StreamDecodingException : SharpZipBaseException
    {
        /// <summary>
        /// Used only by the parameterless constructor, so callers who give no text still get a
        /// readable message.
        /// </summary>
        private const string GenericMessage = "Input stream could not be decoded";

        #region Constructors

        /// <summary>
        /// Initialise a new instance of StreamDecodingException.
        /// </summary>
        public StreamDecodingException()
            : base(GenericMessage)
        {
        }

        /// <summary>
        /// Initialise a new instance of StreamDecodingException.
        /// </summary>
        /// <param name="message">A message describing the exception.</param>
        public StreamDecodingException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initialise a new instance of StreamDecodingException.
        /// </summary>
        /// <param name="message">A message describing the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception.</param>
        public StreamDecodingException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the SharpZipBaseException class with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="System.Runtime.Serialization.StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected StreamDecodingException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        #endregion
    }
}
