using System;
using System.Runtime.Serialization;

namespace Cyredor
{
    /// <summary>
    ///     Thrown whenever an error has occurred in the Registry Namespace
    /// </summary>
    [Serializable]
    public class RegistryException : Exception
    {
        /// <summary>
        ///     Standard constructor for exceptions to enable serialization.
        /// </summary>
        /// <param name="info">the files info</param>
        /// <param name="context">the files context</param>
        protected RegistryException (SerializationInfo info, StreamingContext context) : base (info, context)
        {
        }

        /// <summary>
        /// </summary>
        /// <param name="message">the error message</param>
        /// <param name="innerException">the inner exception</param>
        public RegistryException (string message, Exception innerException) : base (message, innerException)
        {
        }

        /// <summary>
        /// </summary>
        /// <param name="message">the error message</param>
        public RegistryException (string message) : base (message)
        {
        }

        /// <summary>
        /// </summary>
        public RegistryException ()
        {
        }
    }
}
