// Stands in for ComponentSpace.SAML2 (namespace ComponentSpace.SAML2.Exceptions): the errors the
// SAML pages catch when a message is missing, malformed, unsigned or refused.
using System;

namespace ComponentSpace.SAML2.Exceptions
{
    public class SAMLException : Exception
    {
        public SAMLException(string message) : base(message) { }
        public SAMLException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class SAMLProtocolException : SAMLException
    {
        public SAMLProtocolException(string message) : base(message) { }
    }
}
