// Stands in for ComponentSpace.SAML2 (namespaces ComponentSpace.SAML2.Metadata and
// ComponentSpace.SAML2.Schema.Metadata): the service provider's SAML 2.0 metadata (entity ID,
// certificates, assertion consumer and logout endpoints) that the SSOMetadata page exports.
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using ComponentSpace.SAML2.Configuration;
using ComponentSpace.SAML2.Schema.Metadata;

namespace ComponentSpace.SAML2.Schema.Metadata
{
    public static class MetadataNames
    {
        public const string Metadata = "urn:oasis:names:tc:SAML:2.0:metadata";
    }

    public class Endpoint
    {
        public string Binding { get; set; }
        public string Location { get; set; }
    }

    public class KeyDescriptor
    {
        public string Use { get; set; }
        public X509Certificate2 Certificate { get; set; }
    }
}

namespace ComponentSpace.SAML2.Metadata
{
    public class EntityDescriptor
    {
        public string EntityID { get; set; }
        public bool AuthnRequestsSigned { get; set; }
        public bool WantAssertionsSigned { get; set; }
        public List<KeyDescriptor> KeyDescriptors { get; } = new List<KeyDescriptor>();
        public List<Endpoint> SingleLogoutServices { get; } = new List<Endpoint>();
        public List<Endpoint> AssertionConsumerServices { get; } = new List<Endpoint>();

        public XmlElement ToXml()
        {
            var doc = new XmlDocument();
            var md = MetadataNames.Metadata;
            var root = doc.CreateElement("md", "EntityDescriptor", md);
            doc.AppendChild(root);
            root.SetAttribute("entityID", EntityID ?? "");
            var sp = doc.CreateElement("md", "SPSSODescriptor", md);
            sp.SetAttribute("protocolSupportEnumeration", "urn:oasis:names:tc:SAML:2.0:protocol");
            sp.SetAttribute("AuthnRequestsSigned", AuthnRequestsSigned ? "true" : "false");
            sp.SetAttribute("WantAssertionsSigned", WantAssertionsSigned ? "true" : "false");
            root.AppendChild(sp);
            foreach (var key in KeyDescriptors)
            {
                var descriptor = doc.CreateElement("md", "KeyDescriptor", md);
                descriptor.SetAttribute("use", key.Use);
                var keyInfo = doc.CreateElement("ds", "KeyInfo", SignedXml.XmlDsigNamespaceUrl);
                var data = doc.CreateElement("ds", "X509Data", SignedXml.XmlDsigNamespaceUrl);
                var certificate = doc.CreateElement("ds", "X509Certificate", SignedXml.XmlDsigNamespaceUrl);
                certificate.InnerText = Convert.ToBase64String(key.Certificate.RawData);
                data.AppendChild(certificate);
                keyInfo.AppendChild(data);
                descriptor.AppendChild(keyInfo);
                sp.AppendChild(descriptor);
            }
            foreach (var slo in SingleLogoutServices)
                sp.AppendChild(EndpointElement(doc, "SingleLogoutService", slo, null));
            for (var i = 0; i < AssertionConsumerServices.Count; i++)
                sp.AppendChild(EndpointElement(doc, "AssertionConsumerService", AssertionConsumerServices[i], i));
            return root;
        }

        private static XmlElement EndpointElement(XmlDocument doc, string name, Endpoint endpoint, int? index)
        {
            var element = doc.CreateElement("md", name, MetadataNames.Metadata);
            element.SetAttribute("Binding", endpoint.Binding);
            element.SetAttribute("Location", endpoint.Location);
            if (index.HasValue)
                element.SetAttribute("index", index.Value.ToString());
            return element;
        }
    }

    public static class MetadataExporter
    {
        public static EntityDescriptor Export(LocalServiceProviderConfiguration serviceProviderConfiguration,
            X509Certificate2 signatureCertificate, X509Certificate2 encryptionCertificate,
            string assertionConsumerServiceUrl, string singleLogoutServiceUrl,
            PartnerIdentityProviderConfiguration partnerIdentityProviderConfiguration)
        {
            var descriptor = new EntityDescriptor
            {
                EntityID = serviceProviderConfiguration.Name,
                AuthnRequestsSigned = partnerIdentityProviderConfiguration?.SignAuthnRequest ?? false,
                WantAssertionsSigned = partnerIdentityProviderConfiguration?.WantAssertionSigned ?? true
            };
            if (signatureCertificate != null)
                descriptor.KeyDescriptors.Add(new KeyDescriptor { Use = "signing", Certificate = signatureCertificate });
            if (encryptionCertificate != null)
                descriptor.KeyDescriptors.Add(new KeyDescriptor { Use = "encryption", Certificate = encryptionCertificate });
            if (!string.IsNullOrEmpty(singleLogoutServiceUrl))
            {
                descriptor.SingleLogoutServices.Add(new Endpoint { Binding = SAMLBindingUris.HttpRedirect, Location = singleLogoutServiceUrl });
                descriptor.SingleLogoutServices.Add(new Endpoint { Binding = SAMLBindingUris.HttpPost, Location = singleLogoutServiceUrl });
            }
            descriptor.AssertionConsumerServices.Add(new Endpoint { Binding = SAMLBindingUris.HttpPost, Location = assertionConsumerServiceUrl });
            return descriptor;
        }
    }
}
