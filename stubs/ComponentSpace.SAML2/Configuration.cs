// Stands in for ComponentSpace.SAML2 (namespace ComponentSpace.SAML2.Configuration): the service
// provider's own settings and its partner identity providers, as Global_asax builds them per website
// from its SSO settings. Certificate file names are taken relative to the site folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Web.Hosting;

namespace ComponentSpace.SAML2.Configuration
{
    public class SAMLConfigurations
    {
        public List<SAMLConfiguration> Configurations { get; set; } = new List<SAMLConfiguration>();
    }

    public class SAMLConfiguration
    {
        public string ID { get; set; }
        public LocalServiceProviderConfiguration LocalServiceProviderConfiguration { get; set; }
        public List<PartnerIdentityProviderConfiguration> PartnerIdentityProviderConfigurations { get; } = new List<PartnerIdentityProviderConfiguration>();

        public void AddPartnerIdentityProvider(PartnerIdentityProviderConfiguration partnerIdentityProviderConfiguration)
            => PartnerIdentityProviderConfigurations.Add(partnerIdentityProviderConfiguration);

        public PartnerIdentityProviderConfiguration GetPartnerIdentityProvider(string partnerName)
            => PartnerIdentityProviderConfigurations.FirstOrDefault(p => p.Name == partnerName);
    }

    public class LocalServiceProviderConfiguration
    {
        public string Name { get; set; }
        public string AssertionConsumerServiceUrl { get; set; }
        public string SingleLogoutServiceUrl { get; set; }
        public List<CertificateConfiguration> LocalCertificates { get; set; } = new List<CertificateConfiguration>();
    }

    public class PartnerIdentityProviderConfiguration
    {
        public string Name { get; set; }
        public string SingleSignOnServiceUrl { get; set; }
        public string SingleLogoutServiceUrl { get; set; }
        public string SingleLogoutServiceBinding { get; set; } = SAMLBindingUris.HttpRedirect;
        public List<CertificateConfiguration> PartnerCertificates { get; set; } = new List<CertificateConfiguration>();
        public bool SignAuthnRequest { get; set; }
        public bool SignLogoutRequest { get; set; }
        public bool SignLogoutResponse { get; set; }
        public bool WantSAMLResponseSigned { get; set; }
        public bool WantAssertionSigned { get; set; } = true;
        public bool WantAssertionEncrypted { get; set; }
        public bool WantLogoutRequestSigned { get; set; }
        public bool WantLogoutResponseSigned { get; set; }
    }

    public class CertificateConfiguration
    {
        public string FileName { get; set; }
        public string Password { get; set; }

        public X509Certificate2 Load()
        {
            var path = Path.IsPathRooted(FileName) ? FileName
                : Path.Combine(HostingEnvironment.ApplicationPhysicalPath ?? AppDomain.CurrentDomain.BaseDirectory, FileName);
            return string.IsNullOrEmpty(Password)
                ? new X509Certificate2(path)
                : new X509Certificate2(path, Password, X509KeyStorageFlags.Exportable);
        }
    }

    public static class SAMLBindingUris
    {
        public const string HttpRedirect = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Redirect";
        public const string HttpPost = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST";
    }
}
