/*
 * Exception for a device reply whose format does not match the request; it stores the request and
 * the raw response text and builds its message from both.
 */
using LinkCommunication.Core.Request;
using System;

namespace LinkCommunication.Exceptions
{
    public class WrongResponseFormatException : Exception
    {
        public RequestData Request { get; private set; }
        public string Response { get; private set; }
        
        public WrongResponseFormatException() { }

        public WrongResponseFormatException(RequestData request, string response)
        {
            this.Request = request;
            this.Response = response;
        }

        public override string Message
        {
            get
            {
                // Request.ToString re-encodes the request through ToBytes, so the message shows
                // the sent frame as dash-separated hex bytes.
                return string.Format("Mauvais format de réponse pour la requête {0}. Reçu : {1}", this.Request?.ToString(), this.Response);
            }
        }
    }
}
