/*
 * Defines the exception the ELDANOR programs throw with an ELDANORExceptionCode; each constructor
 * stores the code, and the code-only constructor uses the code's name as the message.
 */
using System;

namespace ELDANOR
{
    /// <summary>An error of the ELDANOR programs, carrying its code.</summary>
    public class ELDANORException : Exception
    {
        public ELDANORException(ELDANORExceptionCode exceptionCode) : base(exceptionCode.ToString())
        {
            ExceptionCode = exceptionCode;
        }

        public ELDANORException(string message, ELDANORExceptionCode exceptionCode) : base(message)
        {
            ExceptionCode = exceptionCode;
        }

        public ELDANORException(string message, ELDANORExceptionCode exceptionCode, Exception innerException) : base(message, innerException)
        {
            ExceptionCode = exceptionCode;
        }

        /// <summary>
        /// Settable, so a handler can change the code after the exception is built.
        /// </summary>
        public ELDANORExceptionCode ExceptionCode { get; set; }
    }
}
