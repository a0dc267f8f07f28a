/*
 * Exception type for processing failures with the standard constructors, including the
 * serialization constructor needed when an instance is deserialized.
 */
using System;

namespace CM_PDF2CADDYTIFF
{
    [Serializable]
    class ProcessingFilesException : Exception
    {
        public ProcessingFilesException() { }
        public ProcessingFilesException(string message) : base(message) { }
        public ProcessingFilesException(string message, Exception innerException) : base(message, innerException) { }
        protected ProcessingFilesException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }
}
