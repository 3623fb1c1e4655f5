// Stands in for ComponentSpace.SAML2 (class SAMLServiceProvider): the service-provider side of SAML
// 2.0 as the login, assertion consumer and logout pages use it. It sends the AuthnRequest to the
// identity provider, reads and checks the Response it posts back (status, issuer, signatures, time,
// audience) and hands the page the user name and attributes; signing the user in is the page's own.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Xml;
using ComponentSpace.SAML2.Assertions;
using ComponentSpace.SAML2.Configuration;
using ComponentSpace.SAML2.Exceptions;
using ComponentSpace.SAML2.Protocols;

namespace ComponentSpace.SAML2
{
    /// <summary>
    /// Every public method gets its configuration through SAMLController and throws SAMLException
    /// when none is loaded. ReceiveSSO checks in a fixed order: the issuer must be a configured
    /// partner, the status must be success, then the response signature, exactly one assertion
    /// (decrypted with the first local certificate when encrypted), the assertion signature, and
    /// the time window. That window is widened by three minutes on each side, so an assertion still
    /// passes up to three minutes before NotBefore or after NotOnOrAfter. The audience is checked
    /// last. The response or its assertion must be signed even when the partner asks for neither.
    /// </summary>
    public static class SAMLServiceProvider
    {
        private const string PendingLogoutKey = "ComponentSpace.SAML2.PendingLogoutRequest";
        private static readonly TimeSpan ClockSkew = TimeSpan.FromMinutes(3);

        public static void InitiateSSO(HttpResponse httpResponse, string relayState, string partnerIdP)
        {
            var configuration = CurrentConfiguration();
            var partner = Partner(configuration, partnerIdP);
            var request = new AuthnRequest
            {
                Destination = partner.SingleSignOnServiceUrl,
                Issuer = configuration.LocalServiceProviderConfiguration.Name,
                AssertionConsumerServiceURL = configuration.LocalServiceProviderConfiguration.AssertionConsumerServiceUrl
            };
            var url = SAMLBinding.RedirectUrl(partner.SingleSignOnServiceUrl, "SAMLRequest", request.ToXml(), relayState,
                partner.SignAuthnRequest ? LocalCertificate(configuration) : null);
            Redirect(httpResponse, url);
        }

        public static void ReceiveSSO(HttpRequest httpRequest, out bool isInResponseTo, out string partnerIdP, out string sessionIndex,
            out string userName, out IDictionary<string, string> attributes, out string relayState)
        {
            var configuration = CurrentConfiguration();
            var encoded = httpRequest.Form["SAMLResponse"];
            if (string.IsNullOrEmpty(encoded))
                throw new SAMLProtocolException("The request holds no SAML response.");
            var response = SAMLResponse.FromXml(SAMLBinding.DecodePost(encoded));
            var partner = configuration.PartnerIdentityProviderConfigurations.FirstOrDefault(p => p.Name == response.Issuer)
                ?? throw new SAMLProtocolException("The SAML response comes from an unknown identity provider " + response.Issuer + ".");
            if (response.StatusCode != SAMLNames.Success)
                throw new SAMLProtocolException("The identity provider refused the login: " + response.StatusCode + " " + response.StatusMessage);

            var partnerCertificates = partner.PartnerCertificates.Select(c => c.Load()).ToList();
            var responseSigned = SAMLBinding.VerifyXmlSignature(response.Element, partnerCertificates);
            if (partner.WantSAMLResponseSigned && !responseSigned)
                throw new SAMLProtocolException("The SAML response is not signed by the identity provider.");

            var assertions = response.Element.ChildNodes.OfType<XmlElement>()
                .Where(e => e.NamespaceURI == SAMLNames.Assertion && (e.LocalName == "Assertion" || e.LocalName == "EncryptedAssertion")).ToList();
            if (assertions.Count != 1)
                throw new SAMLProtocolException("The SAML response must hold exactly one assertion.");
            var assertionElement = assertions[0];
            if (assertionElement.LocalName == "EncryptedAssertion")
                assertionElement = SAMLBinding.DecryptAssertion(assertionElement, LocalCertificate(configuration));
            else if (partner.WantAssertionEncrypted)
                throw new SAMLProtocolException("The SAML assertion is not encrypted.");

            var assertionSigned = SAMLBinding.VerifyXmlSignature(assertionElement, partnerCertificates);
            if (partner.WantAssertionSigned && !assertionSigned)
                throw new SAMLProtocolException("The SAML assertion is not signed by the identity provider.");
            if (!responseSigned && !assertionSigned)
                throw new SAMLProtocolException("Neither the SAML response nor its assertion is signed by the identity provider.");

            var assertion = SAMLAssertion.FromXml(assertionElement);
            var now = DateTime.UtcNow;
            if (assertion.NotBefore.HasValue && now + ClockSkew < assertion.NotBefore.Value
                || assertion.NotOnOrAfter.HasValue && now - ClockSkew >= assertion.NotOnOrAfter.Value)
                throw new SAMLProtocolException("The SAML assertion is not valid at this time.");
            if (assertion.Audiences.Count > 0 && !assertion.Audiences.Contains(configuration.LocalServiceProviderConfiguration.Name))
                throw new SAMLProtocolException("The SAML assertion is meant for another service provider.");

            isInResponseTo = !string.IsNullOrEmpty(response.InResponseTo);
            partnerIdP = partner.Name;
            sessionIndex = assertion.SessionIndex;
            userName = assertion.NameID;
            attributes = assertion.Attributes;
            relayState = httpRequest.Form["RelayState"];
        }

        // Reads a LogoutRequest (isRequest true; answer it with SendSLO) or a LogoutResponse from the
        // identity provider, by HTTP-Redirect (query) or HTTP-POST (form).
        public static void ReceiveSLO(HttpRequest httpRequest, out bool isRequest, out string logoutReason, out string partnerIdP, out string relayState)
        {
            var configuration = CurrentConfiguration();
            var redirect = httpRequest.QueryString["SAMLRequest"] != null || httpRequest.QueryString["SAMLResponse"] != null;
            var values = redirect ? httpRequest.QueryString : httpRequest.Form;
            isRequest = values["SAMLRequest"] != null;
            var parameterName = isRequest ? "SAMLRequest" : "SAMLResponse";
            var encoded = values[parameterName];
            if (string.IsNullOrEmpty(encoded))
                throw new SAMLProtocolException("The request holds no SAML logout message.");
            var element = redirect ? SAMLBinding.DecodeRedirect(encoded) : SAMLBinding.DecodePost(encoded);

            SAMLMessage message = isRequest ? (SAMLMessage)LogoutRequest.FromXml(element) : LogoutResponse.FromXml(element);
            var partner = configuration.PartnerIdentityProviderConfigurations.FirstOrDefault(p => p.Name == message.Issuer)
                ?? throw new SAMLProtocolException("The SAML logout message comes from an unknown identity provider " + message.Issuer + ".");
            var wantSigned = isRequest ? partner.WantLogoutRequestSigned : partner.WantLogoutResponseSigned;
            if (wantSigned)
            {
                var certificates = partner.PartnerCertificates.Select(c => c.Load()).ToList();
                var signed = redirect
                    ? SAMLBinding.VerifyRedirectSignature(httpRequest, parameterName, certificates)
                    : SAMLBinding.VerifyXmlSignature(element, certificates);
                if (!signed)
                    throw new SAMLProtocolException("The SAML logout message is not signed by the identity provider.");
            }

            if (isRequest)
            {
                logoutReason = ((LogoutRequest)message).Reason;
                HttpContext.Current.Items[PendingLogoutKey] = Tuple.Create(message.ID, partner.Name, values["RelayState"]);
            }
            else
            {
                logoutReason = message.StatusCode == SAMLNames.Success ? null : message.StatusMessage ?? message.StatusCode;
            }
            partnerIdP = partner.Name;
            relayState = values["RelayState"];
        }

        // Answers the LogoutRequest that ReceiveSLO read in this request with a LogoutResponse.
        public static void SendSLO(HttpResponse httpResponse, string errorMessage)
        {
            var pending = HttpContext.Current.Items[PendingLogoutKey] as Tuple<string, string, string>
                ?? throw new SAMLException("There is no logout request to answer.");
            var configuration = CurrentConfiguration();
            var partner = Partner(configuration, pending.Item2);
            var response = new LogoutResponse
            {
                InResponseTo = pending.Item1,
                Destination = partner.SingleLogoutServiceUrl,
                Issuer = configuration.LocalServiceProviderConfiguration.Name,
                StatusCode = errorMessage == null ? SAMLNames.Success : SAMLNames.Responder,
                StatusMessage = errorMessage
            };
            var xml = response.ToXml();
            if (partner.SingleLogoutServiceBinding == SAMLBindingUris.HttpPost)
            {
                if (partner.SignLogoutResponse)
                    SAMLBinding.SignXml(xml, LocalCertificate(configuration));
                httpResponse.Clear();
                httpResponse.ContentType = "text/html";
                httpResponse.Write(SAMLBinding.PostForm(partner.SingleLogoutServiceUrl, "SAMLResponse", xml, pending.Item3));
                HttpContext.Current.ApplicationInstance?.CompleteRequest();
            }
            else
            {
                Redirect(httpResponse, SAMLBinding.RedirectUrl(partner.SingleLogoutServiceUrl, "SAMLResponse", xml, pending.Item3,
                    partner.SignLogoutResponse ? LocalCertificate(configuration) : null));
            }
        }

        private static SAMLConfiguration CurrentConfiguration()
            => SAMLController.Configuration ?? throw new SAMLException("No SAML configuration is loaded.");

        private static PartnerIdentityProviderConfiguration Partner(SAMLConfiguration configuration, string partnerName)
            => (partnerName == null ? configuration.PartnerIdentityProviderConfigurations.FirstOrDefault() : configuration.GetPartnerIdentityProvider(partnerName))
               ?? throw new SAMLException("The partner identity provider " + partnerName + " is not configured.");

        private static X509Certificate2 LocalCertificate(SAMLConfiguration configuration)
            => configuration.LocalServiceProviderConfiguration.LocalCertificates.FirstOrDefault()?.Load()
               ?? throw new SAMLException("No local certificate is configured for " + configuration.LocalServiceProviderConfiguration.Name + ".");

        private static void Redirect(HttpResponse httpResponse, string url)
        {
            httpResponse.StatusCode = 302;
            httpResponse.RedirectLocation = url;
            HttpContext.Current?.ApplicationInstance?.CompleteRequest();
        }
    }
}
