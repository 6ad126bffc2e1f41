/*
 * Exception type for failures while saving to storage, with the usual constructors and a protected
 * serialization constructor that supports runtime serialization.
 */
using System;
using System.Runtime.Serialization;

namespace Briteza.EyeTracking.Configuration.Util.Exceptions.Storage
{
    [Serializable]
    public class PersistToStorageException : Exception
    {
        public PersistToStorageException()
        {
        }

        public PersistToStorageException(string message)
            : base(message)
        {
        }

        public PersistToStorageException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected PersistToStorageException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }
}
