// Stands in for ComponentSpace.SAML2 (namespace ComponentSpace.SAML2.Protocols): the SAML 2.0
// protocol messages the SAML pages exchange with an identity provider (AuthnRequest, Response,
// LogoutRequest, LogoutResponse) and their HTTP-Redirect / HTTP-POST bindings, with XML and
// query-string signatures made and checked by certificate.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Web;
using System.Xml;
using ComponentSpace.SAML2.Exceptions;

namespace ComponentSpace.SAML2.Protocols
{
    public static class SAMLNames
    {
        public const string Protocol = "urn:oasis:names:tc:SAML:2.0:protocol";
        public const string Assertion = "urn:oasis:names:tc:SAML:2.0:assertion";
        public const string Success = "urn:oasis:names:tc:SAML:2.0:status:Success";
        public const string Responder = "urn:oasis:names:tc:SAML:2.0:status:Responder";
    }

    public abstract class SAMLMessage
    {
        public string ID { get; set; } = "_" + Guid.NewGuid().ToString("N");
        public DateTime IssueInstant { get; set; } = DateTime.UtcNow;
        public string Destination { get; set; }
        public string Issuer { get; set; }
        public string InResponseTo { get; set; }
        public string StatusCode { get; set; }
        public string StatusMessage { get; set; }

        protected XmlElement CreateElement(string name)
        {
            var doc = new XmlDocument { PreserveWhitespace = true };
            var root = doc.CreateElement("samlp", name, SAMLNames.Protocol);
            doc.AppendChild(root);
            root.SetAttribute("ID", ID);
            root.SetAttribute("Version", "2.0");
            root.SetAttribute("IssueInstant", IssueInstant.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ"));
            if (!string.IsNullOrEmpty(Destination))
                root.SetAttribute("Destination", Destination);
            if (!string.IsNullOrEmpty(InResponseTo))
                root.SetAttribute("InResponseTo", InResponseTo);
            var issuer = doc.CreateElement("saml", "Issuer", SAMLNames.Assertion);
            issuer.InnerText = Issuer ?? "";
            root.AppendChild(issuer);
            if (StatusCode != null)
            {
                var status = doc.CreateElement("samlp", "Status", SAMLNames.Protocol);
                var code = doc.CreateElement("samlp", "StatusCode", SAMLNames.Protocol);
                code.SetAttribute("Value", StatusCode);
                status.AppendChild(code);
                if (!string.IsNullOrEmpty(StatusMessage))
                {
                    var message = doc.CreateElement("samlp", "StatusMessage", SAMLNames.Protocol);
                    message.InnerText = StatusMessage;
                    status.AppendChild(message);
                }
                root.AppendChild(status);
            }
            return root;
        }

        protected void ReadCommon(XmlElement element, string expectedName)
        {
            if (element.LocalName != expectedName || element.NamespaceURI != SAMLNames.Protocol)
                throw new SAMLProtocolException("Expected a SAML " + expectedName + " but received " + element.LocalName + ".");
            ID = element.GetAttribute("ID");
            Destination = element.GetAttribute("Destination");
            InResponseTo = element.GetAttribute("InResponseTo");
            Issuer = SAMLBinding.Child(element, "Issuer", SAMLNames.Assertion)?.InnerText.Trim();
            var status = SAMLBinding.Child(element, "Status", SAMLNames.Protocol);
            StatusCode = status == null ? null : SAMLBinding.Child(status, "StatusCode", SAMLNames.Protocol)?.GetAttribute("Value");
            StatusMessage = status == null ? null : SAMLBinding.Child(status, "StatusMessage", SAMLNames.Protocol)?.InnerText;
        }
    }

    public class AuthnRequest : SAMLMessage
    {
        public string AssertionConsumerServiceURL { get; set; }

        public XmlElement ToXml()
        {
            var root = CreateElement("AuthnRequest");
            // Every request asks for the HTTP-POST binding here, whereas the library's
            // AuthnRequest lets the caller set ProtocolBinding.
            root.SetAttribute("ProtocolBinding", Configuration.SAMLBindingUris.HttpPost);
            if (!string.IsNullOrEmpty(AssertionConsumerServiceURL))
                root.SetAttribute("AssertionConsumerServiceURL", AssertionConsumerServiceURL);
            return root;
        }
    }

    public class SAMLResponse : SAMLMessage
    {
        public XmlElement Element { get; private set; }

        /// <summary>
        /// Only the common header fields and the raw element are read here, so the caller must
        /// find, verify and decrypt the assertions inside Element itself; the library's
        /// SAMLResponse hands them out through its own members, such as GetAssertions and
        /// IsSuccess.
        /// </summary>
        public static SAMLResponse FromXml(XmlElement element)
        {
            var response = new SAMLResponse { Element = element };
            response.ReadCommon(element, "Response");
            return response;
        }
    }

    public class LogoutRequest : SAMLMessage
    {
        public string NameID { get; set; }
        public string Reason { get; set; }

        public static LogoutRequest FromXml(XmlElement element)
        {
            var request = new LogoutRequest();
            request.ReadCommon(element, "LogoutRequest");
            request.NameID = SAMLBinding.Child(element, "NameID", SAMLNames.Assertion)?.InnerText.Trim();
            request.Reason = element.GetAttribute("Reason");
            return request;
        }
    }

    public class LogoutResponse : SAMLMessage
    {
        public XmlElement ToXml() => CreateElement("LogoutResponse");

        public static LogoutResponse FromXml(XmlElement element)
        {
            var response = new LogoutResponse();
            response.ReadCommon(element, "LogoutResponse");
            return response;
        }
    }

    internal static class SAMLBinding
    {
        private const string RsaSha256 = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
        private const string RsaSha1 = "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
        private static readonly string[] AllowedTransforms =
        {
            SignedXml.XmlDsigEnvelopedSignatureTransformUrl, SignedXml.XmlDsigExcC14NTransformUrl, SignedXml.XmlDsigExcC14NWithCommentsTransformUrl,
            SignedXml.XmlDsigC14NTransformUrl, SignedXml.XmlDsigC14NWithCommentsTransformUrl
        };

        public static XmlElement Child(XmlElement parent, string localName, string ns)
            => parent.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == localName && e.NamespaceURI == ns);

        public static XmlElement Load(string xml)
        {
            var doc = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using (var reader = XmlReader.Create(new StringReader(xml), settings))
                doc.Load(reader);
            return doc.DocumentElement;
        }

        public static XmlElement DecodePost(string value)
        {
            try { return Load(Encoding.UTF8.GetString(Convert.FromBase64String(value))); }
            catch (Exception e) when (e is FormatException || e is XmlException)
            {
                throw new SAMLProtocolException("The SAML message is not valid base64 encoded XML: " + e.Message);
            }
        }

        public static XmlElement DecodeRedirect(string value)
        {
            try
            {
                using (var inflate = new DeflateStream(new MemoryStream(Convert.FromBase64String(value)), CompressionMode.Decompress))
                using (var reader = new StreamReader(inflate, Encoding.UTF8))
                    return Load(reader.ReadToEnd());
            }
            catch (Exception e) when (e is FormatException || e is XmlException || e is InvalidDataException)
            {
                throw new SAMLProtocolException("The SAML message is not valid deflated XML: " + e.Message);
            }
        }

        // HTTP-Redirect binding: the message deflated, base64 and URL encoded into the query, signed over
        // "name=value&RelayState=value&SigAlg=value" when a certificate is given.
        public static string RedirectUrl(string url, string parameterName, XmlElement message, string relayState, X509Certificate2 signingCertificate)
        {
            var buffer = new MemoryStream();
            using (var deflate = new DeflateStream(buffer, CompressionMode.Compress, true))
            {
                var bytes = Encoding.UTF8.GetBytes(message.OuterXml);
                deflate.Write(bytes, 0, bytes.Length);
            }
            var query = parameterName + "=" + HttpUtility.UrlEncode(Convert.ToBase64String(buffer.ToArray()));
            if (!string.IsNullOrEmpty(relayState))
                query += "&RelayState=" + HttpUtility.UrlEncode(relayState);
            if (signingCertificate != null)
            {
                query += "&SigAlg=" + HttpUtility.UrlEncode(RsaSha256);
                var key = signingCertificate.GetRSAPrivateKey() ?? throw new SAMLException("The local certificate has no private key to sign with.");
                var signature = key.SignData(Encoding.UTF8.GetBytes(query), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                query += "&Signature=" + HttpUtility.UrlEncode(Convert.ToBase64String(signature));
            }
            return url + (url.Contains("?") ? "&" : "?") + query;
        }

        // Checks the query-string signature of an HTTP-Redirect message against the raw (still encoded) query values.
        public static bool VerifyRedirectSignature(HttpRequest request, string parameterName, IEnumerable<X509Certificate2> certificates)
        {
            var raw = new Dictionary<string, string>();
            var query = request.Url.Query.TrimStart('?');
            foreach (var pair in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var eq = pair.IndexOf('=');
                if (eq > 0)
                    raw[pair.Substring(0, eq)] = pair.Substring(eq + 1);
            }
            if (!raw.ContainsKey("Signature") || !raw.ContainsKey("SigAlg") || !raw.ContainsKey(parameterName))
                return false;
            var signedText = parameterName + "=" + raw[parameterName]
                + (raw.ContainsKey("RelayState") ? "&RelayState=" + raw["RelayState"] : "")
                + "&SigAlg=" + raw["SigAlg"];
            var sigAlg = HttpUtility.UrlDecode(raw["SigAlg"]);
            var hash = sigAlg == RsaSha256 ? HashAlgorithmName.SHA256 : sigAlg == RsaSha1 ? HashAlgorithmName.SHA1 : throw new SAMLProtocolException("Unsupported signature algorithm " + sigAlg + ".");
            byte[] signature;
            try { signature = Convert.FromBase64String(HttpUtility.UrlDecode(raw["Signature"])); }
            catch (FormatException) { return false; }
            var data = Encoding.UTF8.GetBytes(signedText);
            return certificates.Any(c => c.GetRSAPublicKey()?.VerifyData(data, signature, hash, RSASignaturePadding.Pkcs1) == true);
        }

        // HTTP-POST binding: an HTML form that posts the base64 message on to the partner.
        public static string PostForm(string url, string parameterName, XmlElement message, string relayState)
        {
            var html = new StringBuilder();
            html.Append("<!DOCTYPE html><html><body onload=\"document.forms[0].submit()\">");
            html.Append("<form method=\"post\" action=\"").Append(HttpUtility.HtmlAttributeEncode(url)).Append("\">");
            html.Append("<input type=\"hidden\" name=\"").Append(parameterName).Append("\" value=\"")
                .Append(Convert.ToBase64String(Encoding.UTF8.GetBytes(message.OuterXml))).Append("\"/>");
            if (!string.IsNullOrEmpty(relayState))
                html.Append("<input type=\"hidden\" name=\"RelayState\" value=\"").Append(HttpUtility.HtmlAttributeEncode(relayState)).Append("\"/>");
            html.Append("<noscript><input type=\"submit\" value=\"Continue\"/></noscript></form></body></html>");
            return html.ToString();
        }

        // An enveloped XML signature on the element itself, referring to its ID, placed after its Issuer.
        public static void SignXml(XmlElement element, X509Certificate2 certificate)
        {
            var signed = new SignedXml(element.OwnerDocument)
            {
                SigningKey = certificate.GetRSAPrivateKey() ?? throw new SAMLException("The local certificate has no private key to sign with.")
            };
            signed.SignedInfo.SignatureMethod = RsaSha256;
            signed.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NTransformUrl;
            var reference = new Reference("#" + element.GetAttribute("ID")) { DigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256" };
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            reference.AddTransform(new XmlDsigExcC14NTransform());
            signed.AddReference(reference);
            var keyInfo = new KeyInfo();
            keyInfo.AddClause(new KeyInfoX509Data(certificate));
            signed.KeyInfo = keyInfo;
            signed.ComputeSignature();
            var signature = element.OwnerDocument.ImportNode(signed.GetXml(), true);
            var issuer = Child(element, "Issuer", SAMLNames.Assertion);
            element.InsertAfter(signature, issuer);
        }

        // True when the element carries its own enveloped signature, referring to the element's ID (an ID no
        // other element of the document repeats), made by one of the certificates.
        public static bool VerifyXmlSignature(XmlElement element, IEnumerable<X509Certificate2> certificates)
        {
            var signatureElement = Child(element, "Signature", SignedXml.XmlDsigNamespaceUrl);
            var id = element.GetAttribute("ID");
            if (signatureElement == null || id.Length == 0)
                return false;
            var sameId = element.OwnerDocument.SelectNodes("//*[@ID or @Id or @id]").OfType<XmlElement>()
                .Count(e => e.GetAttribute("ID") == id || e.GetAttribute("Id") == id || e.GetAttribute("id") == id);
            if (sameId != 1)
                return false;
            var signed = new SignedXml(element.OwnerDocument);
            signed.LoadXml(signatureElement);
            if (signed.SignedInfo.References.Count != 1)
                return false;
            var reference = (Reference)signed.SignedInfo.References[0];
            if (reference.Uri != "#" + id || Enumerable.Range(0, reference.TransformChain.Count).Any(i => !AllowedTransforms.Contains(reference.TransformChain[i].Algorithm)))
                return false;
            return certificates.Any(c => signed.CheckSignature(c, true));
        }

        // Decrypts an EncryptedAssertion with the local certificate's private key into an Assertion element.
        public static XmlElement DecryptAssertion(XmlElement encryptedAssertion, X509Certificate2 certificate)
        {
            var dataElement = Child(encryptedAssertion, "EncryptedData", EncryptedXml.XmlEncNamespaceUrl)
                ?? throw new SAMLProtocolException("The encrypted assertion has no EncryptedData.");
            var data = new EncryptedData();
            data.LoadXml(dataElement);
            EncryptedKey encryptedKey = data.KeyInfo?.OfType<KeyInfoEncryptedKey>().Select(k => k.EncryptedKey).FirstOrDefault();
            if (encryptedKey == null)
            {
                var keyElement = encryptedAssertion.GetElementsByTagName("EncryptedKey", EncryptedXml.XmlEncNamespaceUrl).OfType<XmlElement>().FirstOrDefault()
                    ?? throw new SAMLProtocolException("The encrypted assertion has no EncryptedKey.");
                encryptedKey = new EncryptedKey();
                encryptedKey.LoadXml(keyElement);
            }
            var rsa = certificate.GetRSAPrivateKey() ?? throw new SAMLException("The local certificate has no private key to decrypt with.");
            var useOaep = encryptedKey.EncryptionMethod?.KeyAlgorithm != EncryptedXml.XmlEncRSA15Url;
            var key = EncryptedXml.DecryptKey(encryptedKey.CipherData.CipherValue, rsa, useOaep);
            SymmetricAlgorithm algorithm;
            switch (data.EncryptionMethod?.KeyAlgorithm)
            {
                case EncryptedXml.XmlEncAES128Url:
                case EncryptedXml.XmlEncAES192Url:
                case EncryptedXml.XmlEncAES256Url: algorithm = Aes.Create(); break;
                case EncryptedXml.XmlEncTripleDESUrl: algorithm = TripleDES.Create(); break;
                default: throw new SAMLProtocolException("Unsupported encryption algorithm " + data.EncryptionMethod?.KeyAlgorithm + ".");
            }
            using (algorithm)
            {
                algorithm.Key = key;
                var plain = new EncryptedXml().DecryptData(data, algorithm);
                return Load(Encoding.UTF8.GetString(plain));
            }
        }
    }
}
