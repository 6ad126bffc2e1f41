/*
 * Exception type for failures while loading from storage, with the usual constructors and a
 * protected serialization constructor that supports runtime serialization.
 */
using System;
using System.Runtime.Serialization;

namespace Briteza.EyeTracking.Configuration.Util.Exceptions.Storage
{
    [Serializable]
    public class LoadFromStorageException : Exception
    {
        public LoadFromStorageException()
        {
        }

        public LoadFromStorageException(string message)
            : base(message)
        {
        }

        public LoadFromStorageException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected LoadFromStorageException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }
}
