/*
 * Exception type with the three usual constructors, which pass any message and inner exception
 * straight to the base class.
 */
using System;

namespace LinkCommunication.Exceptions
{
    public class SerialException : Exception
    {
        public SerialException() { }

        public SerialException(string message) : base(message) { }
        
        public SerialException(string message, Exception inner) : base(message, inner) { }
    }
}
