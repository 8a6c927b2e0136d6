/*
 * Exception raised when a request cannot be encoded; it keeps the failing RequestData and its cause
 * as InnerException, and always reports the same fixed French message.
 */
using LinkCommunication.Core.Request;
using System;

namespace LinkCommunication.Exceptions
{
    public class BadFormatException : Exception
    {
        public RequestData Request { get; private set; }

        public BadFormatException(RequestData request, Exception e) : base(null, e)
        {
            this.Request = request;
        }

        public override string Message
        {
            get
            {
                return "Mauvais format de requête.";
            }
        }
    }
}
