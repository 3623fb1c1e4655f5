// Stands in for ComponentSpace.SAML2 (namespace ComponentSpace.SAML2.Assertions): reads a SAML 2.0
// assertion: who it is about (NameID), its session, when and for whom it holds, and its attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using ComponentSpace.SAML2.Protocols;

namespace ComponentSpace.SAML2.Assertions
{
    public class SAMLAssertion
    {
        public string Issuer { get; private set; }
        public string NameID { get; private set; }
        public string SessionIndex { get; private set; }
        public DateTime? NotBefore { get; private set; }
        public DateTime? NotOnOrAfter { get; private set; }
        public List<string> Audiences { get; } = new List<string>();

        // Attribute values by Name, and by FriendlyName where it differs; several values are joined by ",".
        public IDictionary<string, string> Attributes { get; } = new Dictionary<string, string>();

        public static SAMLAssertion FromXml(XmlElement element)
        {
            string ns = SAMLNames.Assertion;
            var assertion = new SAMLAssertion
            {
                Issuer = SAMLBinding.Child(element, "Issuer", ns)?.InnerText.Trim()
            };
            var subject = SAMLBinding.Child(element, "Subject", ns);
            assertion.NameID = subject == null ? null : SAMLBinding.Child(subject, "NameID", ns)?.InnerText.Trim();

            var conditions = SAMLBinding.Child(element, "Conditions", ns);
            if (conditions != null)
            {
                assertion.NotBefore = ParseTime(conditions.GetAttribute("NotBefore"));
                assertion.NotOnOrAfter = ParseTime(conditions.GetAttribute("NotOnOrAfter"));
                foreach (var restriction in conditions.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "AudienceRestriction" && e.NamespaceURI == ns))
                    assertion.Audiences.AddRange(restriction.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "Audience").Select(e => e.InnerText.Trim()));
            }

            var authn = SAMLBinding.Child(element, "AuthnStatement", ns);
            assertion.SessionIndex = authn?.GetAttribute("SessionIndex");

            foreach (var statement in element.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "AttributeStatement" && e.NamespaceURI == ns))
            {
                foreach (var attribute in statement.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "Attribute" && e.NamespaceURI == ns))
                {
                    var value = string.Join(",", attribute.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "AttributeValue").Select(e => e.InnerText.Trim()));
                    var name = attribute.GetAttribute("Name");
                    var friendlyName = attribute.GetAttribute("FriendlyName");
                    // A later Attribute with the same Name replaces the earlier value here, and a
                    // FriendlyName is added only under a key not yet taken, so only one string
                    // stays per key; the library keeps each attribute and each of its values as
                    // separate objects.
                    assertion.Attributes[name] = value;
                    if (friendlyName.Length > 0 && !assertion.Attributes.ContainsKey(friendlyName))
                        assertion.Attributes[friendlyName] = value;
                }
            }
            return assertion;
        }

        private static DateTime? ParseTime(string text)
            => string.IsNullOrEmpty(text) ? (DateTime?)null
                : DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
    }
}
