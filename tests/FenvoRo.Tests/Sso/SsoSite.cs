/*
 * Sets up one site inside the test process. The constructor points ASP.NET's application paths at
 * the temp folder, writes the identity provider's certificate and key files there, and replaces
 * Global_asax's static user management, site settings, event log and SAML configuration. Request
 * builds an HTTPS HttpContext with a new in-process session and makes it current. Open builds a
 * page with its control fields filled and binds it to that context, and Call runs a handler and
 * then the async continuations it posted. SamlResponse and Logout produce messages signed with the
 * certificate's key, Post encodes them as form values for another Request, and Dispose clears the
 * context and deletes the files.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Xml;
using ComponentSpace.SAML2;
using ComponentSpace.SAML2.Configuration;
using ELDANOR.Common;
using ELDANOR.Common.SSO;
using FenvoRo.Mono;

namespace FenvoRo.Tests.Sso
{
    /// <summary>
    /// The site at https://ums.school.test (customer 4711) with its settings as a licensed site with single sign-on holds them,
    /// a fresh database with one user (teacher1), and an identity provider's certificate (idp.school.test) in the site folder:
    /// requests of its pages are made and the pages' own code run on them in process.
    /// </summary>
    public sealed class SsoSite : IDisposable
    {
        public const string Host = "ums.school.test";
        /// <summary>
        /// The audience every SamlResponse assertion names: the site's host followed by the
        /// CustomerID 4711 set in the constructor.
        /// </summary>
        public const string ServiceProvider = "https://ums.school.test/4711";
        /// <summary>
        /// Default issuer of the signed messages and default Name of providers added through
        /// AddProvider.
        /// </summary>
        public const string IdentityProvider = "http://idp.school.test/adfs/services/trust";

        // idp.school.test: a self-signed RSA certificate with its key (password "idp"), and the certificate alone.
        private const string IdpPfx = "MIIJWQIBAzCCCR8GCSqGSIb3DQEHAaCCCRAEggkMMIIJCDCCA78GCSqGSIb3DQEHBqCCA7AwggOsAgEAMIIDpQYJKoZIhvcNAQcBMBwGCiqGSIb3DQEMAQMwDgQIWPc2nTXcInMCAggAgIIDeCBwggeYaJDDmz+qfKKM/ge4MRFvzhQifxQiRhahjR62U82/V906R7U38PJtJZIiImnjSQfKzQs4vvRZL0fPaCc383T1EpUsVy10qkcrhPntPwmeEcsbm0C56OKJbndj0hm7hxxB+A5VI5tC+DZZ6AEhfOmTcSIAkPsqzGEaTkVRwepLaMUNw5jW38069NIa4glJwbwJKWgdlG5FTO8D62Yeuu+Uhm0hWDdiC+Xt48+zGFi3WCfruFIHM8fkGZBVkUqANnmiOqZKq9OKYLos9HIROP+zgkQ8D/FvGGA/AxDnTdWvrOSfew+MSbHkpGASbiLL0XdAW3vnebGWnTufm087IkI1BTYJnpuEfc6dSoky7MAgVw13c7PMvetaGK+GzVXUdn7Y+B6U8tqPD625Mb2G2UZRCs2wlMoJ2t4OFEEMcTtu+hXbR17za7IAqL4XrWcBdSv9lrN6uRQEF0bUt8kQytnDCQXXG2a9ZIAyyu9eR21xOlwkNb/Gum73Hx+WlvuoWQTHKAWu9zvAeu883fIBjNnG5q8y/G4mdVtZvZ1ixfp7m8fizQqy53poOaTSm5oLvDulJbWJg/dOn7qa3GRy5HWXr+HF9RNQdM5koPvbBc2z781n7CR3hvdo9eWJa9N/TaCM0awmeHEst/2TWm7CtOU2tcQjfbyvZXnQTrSFVSDTe4SdZSE/Fn/Sdkg4Mv1xaSP9/tgniJ88XvmCrkcI765aWb7cDqrmmrqJrKQQJSN/yK33TfozXONCP34XFUJQ3eI5F8mMhuG3EjzT/eGlnP0v88H+G+5kFg/H+LMzwnRgwLWe4ISQs0c6xIgR9jM9UUBpvnggAX4yuD2dNPfZTWb8H87ANuNn+cnBjx5oJ9kwxNf1IAZuYPqQoi8BMIr0rv0ORB+3n3KZ769q+hEwX7fhsvN2Q6m9ZPbj3bXG9Gxsf30agpSxwjNfcQ6Tt+6DoNF6YQexo2dJkERyLqiIWe67zjrWggxO81qGKTt0GYS8FuY0LdDxO5/royzexUxOIVqFNlTyyjvdSLhP9wlNsPih7xluaK/i+vc3Cn2dgNhiuC+hIg+9PUpvDhx2Fwg0jXrozAbOwFktwHRrJclrYibLQ3RLUY28nyHaXaDkv1501HwcwNHVxFkhAOs+p6NqndVG/BNwQ83DnQrt/D3pFtKgdOxS0jCCBUEGCSqGSIb3DQEHAaCCBTIEggUuMIIFKjCCBSYGCyqGSIb3DQEMCgECoIIE7jCCBOowHAYKKoZIhvcNAQwBAzAOBAiGMeGMm3sqggICCAAEggTI5TEWjX5pMg2NHJPCqEVx6heOD7K7nqRzFHTHDYl29090LCJQX9aYH4VXoHPk7xMo5S4HGndYszV2WxlrmwhacZyzXb1omeqHsERc2vgHYXvwERVI4UOelGwevEVdrG3oG9OtsSJm9Vp+Ifp6adzvIxY98lFKD3O+9PmuDeXGz6luhoJSIFgaAey1Hgsi6jIneWfFMpv02LVlaDo7nzFTEQ8jtaqmmZCeMmcb5ysCbnM3jd7LWPkUKEA7S4seXf1mpuCUhCTGZrOBYVQIFy3gFTl+xKxiG/axGsbAn0kjFZ89DXRv+rFWWe2wEUXh0n15of/f/ZYD3AqCHi2MLrY3I4sVVPHxZySh1OmhHrQXngev2/ecdaSHOGSRgaT6S/qwU1fmMjoRtdqq6ti5hfni02gJ7uAesuMWu3ygUZyJKz1Pr82dQhK/MREbCSKAQ5xYb0ZiXNRhhMSCBMXA8dyTD56ZzKFSGDy+FJahIw0xrqdbYGRySa6P+YzAgxHYfklh43uXqt3aIBSU3Frt26a+1DGq49VXgX0xnoUG1Lym0MWCBSCYUqI/O1p5Sc2rjZW3gqSzibwBUBsuL0iISqIAkovA/RcgVUhrk8K4hUqHZ2go6pPwOfI9T1/ZmJ+bIpGtXOkCadUghwStsAGPZ8sXkcA1HEvFHgnlKOVBnBLEVKO2TPha7OEXapzXYcpy8z1SKPiloWhpTC8ITTMU4l1Wo6HGKWkZ8pSXLKoPwVEbTtYPDihBiO/tM92YblwqW5zADOaqgWx2RwFqVe25OCUvLfdPiTf05pX2GRPXnKqOz97LLBWzNUAFOt6lD6AyHtlhB8zTUgk+SRPRi2QfRyc8Hl3Tdwf168yYpydZ6uE1g7fziYZAonr4PxSgnEymDeZ3it38KKTnkypD8OPEH+MukvTDOql0bukH9tnMox0KWHUNZhkZuwgXeNWB/g+cz89Qz0QpGsfjfOA4ap2qZR9FKf+TJH+iaoD8IbWZGPu8FK0KlnzFwNN/fBl/IlJO2PdAQ73GmmxokfrBc67IsrDlH7wQUlUZlgycVq5QAEPx17+tEQFmi0aTTtNs1R/rM9kRPWYaBl4VOyP8YGWqs/6fPMR/vn7WJVd+iU0mcl40aQ2iB/+dYK/EHY8+45ldWg62C8I10QA/36mhLAkepUtmj3jw41hMoHP8RSUrQluGhRm25ilN++lkuHUDRxsTV3QzPLI+Havz49uRaZslS/mgAfgi4kVsVR+faEa2k7v6HJfUkWTVdgAXswRiPkS3SbSBL+29ZcLNj1aLrVUmqIVkYR950jzMhll9gikYtw36TyhnmLOVr6BOABiu+P8nq+kNYEigSvSRI3nIeY4tTxja6E/5n9LXllnJ9ywCYTZat0AYFiC7f1g0rk7QOr4nAzfdxlSyvmjAdtUQY1A9MrZGctjbWbb/7zYLuxpA8+zaDk9Xgvltd8yHXbNCi8G9xlYshDEaQfVc9UJrAjzHJZSi6nzGqBzkLy2VUInlCG83nzl4G7GjwIUzZ6WvwztKZnN1cBBQVlZDkz1ui241qIr1EttZxq847C8y87uh+JiSCLdvGvRr2QGCtj6PNmKHtK02q1l4kQ6iVv1/gk/0gU5fJ7quoNSzdXdaMSUwIwYJKoZIhvcNAQkVMRYEFMvgnSndrhemx9u/9l7PcLPALFZZMDEwITAJBgUrDgMCGgUABBR5zw5rUnVF0cGYMPs5AHba94gRWAQI0QOtoqLVADUCAggA";
        private const string IdpCer = "MIIDFzCCAf+gAwIBAgIUE/MBZZLsXXw+EGM+e2Kpj2h/1IEwDQYJKoZIhvcNAQELBQAwGjEYMBYGA1UEAwwPaWRwLnNjaG9vbC50ZXN0MCAXDTI2MTIxMDIwMTYzMVoYDzIxMjYxMTE2MjAxNjMxWjAaMRgwFgYDVQQDDA9pZHAuc2Nob29sLnRlc3QwggEiMA0GCSqGSIb3DQEBAQUAA4IBDwAwggEKAoIBAQDW/aoI45UBaxx2Cse85gJIEJdlObgPKzfpS9WfTqhXJ1wDTP20l3jktETO2hVMJahV7uSm4I9hrF4W6c9ri1bHw11+2h8pj0skwWjemksZitt/rw+Fvy7r+sSf2NlV+fM5xYfdPFWEiWw5PqMt/KFn0MlUIU987g5XXfBRQP5sCvYSxTfHLbEA+Y/KcW+IQ5WBdI5Q1/CENen0YfStNYIR7F1p8ZlgLPJyxBkSXo4Z/VDsymqRDMQ0W9Slo2KhG8lhsuLbN6xf4MpkQa/N/mRDcx1j7wda8wySI0+NVO9PM+wYjoDoF/XsbyCs+Ki7fG+iRCgcGXvVDpJUNVZQgRi1AgMBAAGjUzBRMB0GA1UdDgQWBBQGHeKDbyLpIBOEa7uLwfPQENTU7zAfBgNVHSMEGDAWgBQGHeKDbyLpIBOEa7uLwfPQENTU7zAPBgNVHRMBAf8EBTADAQH/MA0GCSqGSIb3DQEBCwUAA4IBAQAOTkom0k1pR9POoSpjBVcDScpGhMncJxJaaC/1fAAtBDze1xlWT/wtBAA83M9aUOo649vXudTtw6cLjhgYrQrFpUf6vvGhLShcUE7o2c9NQMks0lSEjImBex2vpwTzJdESffnqAjt01XJbsvTcUJX3TvsNz3fuH08b+fyGp/RELzKcmEwk7WoMpYS6MLhY7RfZmFNek3nMIrhi5FxnkUgXjxo+AWB6zDq2Menqb3c5dc9ZyMFLno2zMtHKmCMshskxZ0uFfcMs1jldzwhDpYTFsTYGBQwkBCpyq/NIIctFyTQvYmMJ7QjMlL+r6DvfwwLERThA82XFdkn0cwt5T2J+";

        public readonly TestDatabase Db = new TestDatabase();
        /// <summary>
        /// Loaded from the PKCS#12 text with its password; Sign takes its RSA private key from
        /// here.
        /// </summary>
        public readonly X509Certificate2 IdpCertificate = new X509Certificate2(Convert.FromBase64String(IdpPfx), "idp", X509KeyStorageFlags.Exportable);
        /// <summary>
        /// Random file names keep the files of different sites apart in the shared temp folder;
        /// provider settings refer to them by name only.
        /// </summary>
        public readonly string CertificateFile = "idp-" + Guid.NewGuid().ToString("N") + ".cer";
        public readonly string KeyFile = "sp-" + Guid.NewGuid().ToString("N") + ".pfx";

        public SsoSite()
        {
            // Sets the application's physical and virtual roots read by ASP.NET's runtime, so
            // relative file names such as the certificate files resolve in the temp folder.
            AppDomain.CurrentDomain.SetData(".appPath", Path.GetTempPath());
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            // The certificate alone serves as the partner's file and the full PKCS#12 with its key
            // as the local one; AddProvider names them as PartnerCertificateFile and
            // LocalCertificateFile.
            File.WriteAllBytes(Path.Combine(Path.GetTempPath(), CertificateFile), Convert.FromBase64String(IdpCer));
            File.WriteAllBytes(Path.Combine(Path.GetTempPath(), KeyFile), Convert.FromBase64String(IdpPfx));
            // Global_asax's fields are static, so each new site replaces them here; this is why
            // the test classes that use it share one collection and do not run side by side.
            Global_asax.userManagement = new UserManagement.UserManagement { StudentsServer = Db.File };
            // One site holding the SSO licence and no providers yet; tests change it through
            // Settings and AddProvider.
            Global_asax.WebSiteSettings = new List<WebSettings> { new WebSettings { HostHeaderName = Host, LanguageID = LanguageTypes.en, CustomerID = 4711, ssoLicense = true } };
            Global_asax.objEventLog = new EventLog("Application", ".", "UMS Web");
            // the SAML configurations are made once per site run, from the settings of the first request
            SAMLController.Configurations = new SAMLConfigurations();
            // Both are reset, so nothing of an earlier site's run is left for the next request to
            // reuse.
            SAMLController.Configuration = null;
            // The one user the tests act as; the settings tests put the same name into their
            // session.
            Db.Execute("INSERT INTO Students (SLI_ID, Studienr, UserDomain, Fullname, UserType) VALUES (7, 'teacher1', 'SCHOOL', 'Tina Teacher', 'employee');");
        }

        /// <summary>
        /// Kept so Output can read what the last request's page wrote; each Request replaces it.
        /// </summary>
        private SecureRequest lastRequest;

        /// <summary>
        /// The settings object itself, not a copy of it, so changes made through it are what the
        /// pages read.
        /// </summary>
        public WebSettings Settings => Global_asax.WebSiteSettings[0];

        /// <summary>An enabled identity provider of the kind given, as the site's start loads it from its SSO settings.</summary>
        public WebSettings.ssoSetting AddProvider(SSOTypes type, int id = 1, string name = IdentityProvider)
        {
            var setting = new WebSettings.ssoSetting
            {
                ID = id, Name = name, SSOType = type, Enabled = true, PartnerCertificateFile = CertificateFile,
                SingleSignOnServiceUrl = "https://idp.school.test/adfs/ls/", SingleLogoutServiceUrl = "https://idp.school.test/adfs/ls/",
                LocalCertificateFile = KeyFile, LocalCertificatePassword = "idp"
            };
            Settings.ssoSettings.Add(setting);
            return setting;
        }

        /// <summary>A request of the page over HTTPS, a form post when form values are given; the session the log-in page began.</summary>
        public HttpContext Request(string page, string query = "", string form = null)
        {
            // The previous request's context is dropped before the new one is built.
            HttpContext.Current = null;
            System.Web.Security.FormsAuthentication.Initialize();
            lastRequest = new SecureRequest(page, query, form);
            var context = new HttpContext(lastRequest) { ApplicationInstance = new HttpApplication() };
            // A new session with ID "s" and a 20-minute timeout for each request, so values put
            // into one request's session are not in the next request's.
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("s", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            // Set last, so page code run after this finds this request as HttpContext.Current.
            HttpContext.Current = context;
            return context;
        }

        /// <summary>The page made outside the request, each control it declares made with its field's name as ID, then given the request.</summary>
        public static T Open<T>(HttpContext context) where T : Page, new()
        {
            // The page is made while no context is current, so its constructor sees no request;
            // the context is restored right after.
            HttpContext.Current = null;
            var page = new T { ClientIDMode = ClientIDMode.AutoID };
            HttpContext.Current = context;
            // Walks from the page type up to Page because each level declares its own control
            // fields and DeclaredOnly returns only that level's.
            for (Type type = typeof(T); type != typeof(Page); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    // Only concrete control fields still null are filled, so controls the page
                    // made itself are kept; each new one becomes a direct child of the page, named
                    // by its field.
                    if (typeof(Control).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract && field.GetValue(page) == null)
                    {
                        var control = (Control)Activator.CreateInstance(field.FieldType);
                        control.ID = field.Name;
                        page.Controls.Add(control);
                        field.SetValue(page, control);
                    }
                }
            }
            // Page's non-public SetContext binds the page to the request, as the runtime would
            // before processing it.
            typeof(Page).GetMethod("SetContext", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { context });
            return page;
        }

        /// <summary>Runs a handler of the page (async void ones to their end) with the sender and arguments given.</summary>
        public static void Call(object page, string handler, params object[] args)
        {
            // Handlers run under a PageSynchronizationContext so async void handlers post their
            // continuations to it; Run then works them off, and the previous context comes back
            // even when the handler throws.
            var previous = System.Threading.SynchronizationContext.Current;
            var requestContext = new PageSynchronizationContext();
            System.Threading.SynchronizationContext.SetSynchronizationContext(requestContext);
            try
            {
                var method = page.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                // With no arguments a handler gets the page as sender and EventArgs.Empty, the
                // usual event-handler shape; otherwise the arguments go through as given.
                try { method.Invoke(page, args.Length == 0 ? new object[] { page, EventArgs.Empty } : args); }
                catch (TargetInvocationException e) { throw e.InnerException; }
                requestContext.Run();
            }
            finally
            {
                System.Threading.SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        /// <summary>What the page of the last request wrote, once the response is flushed.</summary>
        public string Output(HttpContext context)
        {
            // Flushing pushes buffered response text to the request's StringWriter; before that
            // Written may lack it.
            context.Response.Flush();
            return lastRequest.Written;
        }

        /// <summary>A SAML response of the identity provider for the user, its assertion signed with the provider's key.</summary>
        public string SamlResponse(string nameId, string attributeName = null, string attributeValue = null, string issuer = IdentityProvider)
        {
            // Times are UTC in SAML's xs:dateTime form; the assertion holds from one minute before
            // now to five minutes after, so small clock differences pass.
            string now = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
            var doc = new XmlDocument { PreserveWhitespace = true };
            // Values are joined into the XML text as given, without escaping, so a name ID or
            // attribute value must not contain markup characters; the attribute statement is added
            // only when attributeName is given.
            doc.LoadXml("<samlp:Response xmlns:samlp='urn:oasis:names:tc:SAML:2.0:protocol' xmlns:saml='urn:oasis:names:tc:SAML:2.0:assertion' ID='_r1' Version='2.0' IssueInstant='" + now + "'>"
                + "<saml:Issuer>" + issuer + "</saml:Issuer><samlp:Status><samlp:StatusCode Value='urn:oasis:names:tc:SAML:2.0:status:Success'/></samlp:Status>"
                + "<saml:Assertion ID='_a1' Version='2.0' IssueInstant='" + now + "'><saml:Issuer>" + issuer + "</saml:Issuer>"
                + "<saml:Subject><saml:NameID>" + nameId + "</saml:NameID></saml:Subject>"
                + "<saml:Conditions NotBefore='" + DateTime.UtcNow.AddMinutes(-1).ToString("yyyy-MM-ddTHH:mm:ssZ") + "' NotOnOrAfter='" + DateTime.UtcNow.AddMinutes(5).ToString("yyyy-MM-ddTHH:mm:ssZ") + "'>"
                + "<saml:AudienceRestriction><saml:Audience>" + ServiceProvider + "</saml:Audience></saml:AudienceRestriction></saml:Conditions>"
                + "<saml:AuthnStatement SessionIndex='_s1' AuthnInstant='" + now + "'/>"
                + (attributeName == null ? "" : "<saml:AttributeStatement><saml:Attribute Name='" + attributeName + "'><saml:AttributeValue>" + attributeValue + "</saml:AttributeValue></saml:Attribute></saml:AttributeStatement>")
                + "</saml:Assertion></samlp:Response>");
            // Only the assertion (_a1) is signed; the surrounding response element carries no
            // signature.
            Sign((XmlElement)doc.GetElementsByTagName("Assertion", "urn:oasis:names:tc:SAML:2.0:assertion")[0]);
            return doc.OuterXml;
        }

        /// <summary>A logout request (or, given its status, a logout response) of the identity provider, signed with its key.</summary>
        public string Logout(bool request)
        {
            // A logout request names teacher1 as the user to log out, a logout response carries
            // only a success status; here the document element itself is signed.
            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml("<samlp:" + (request ? "LogoutRequest" : "LogoutResponse") + " xmlns:samlp='urn:oasis:names:tc:SAML:2.0:protocol' xmlns:saml='urn:oasis:names:tc:SAML:2.0:assertion' ID='_l1' Version='2.0' IssueInstant='"
                + DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ") + "'><saml:Issuer>" + IdentityProvider + "</saml:Issuer>"
                + (request ? "<saml:NameID>teacher1</saml:NameID>" : "<samlp:Status><samlp:StatusCode Value='urn:oasis:names:tc:SAML:2.0:status:Success'/></samlp:Status>")
                + "</samlp:" + (request ? "LogoutRequest" : "LogoutResponse") + ">");
            Sign(doc.DocumentElement);
            return doc.OuterXml;
        }

        private void Sign(XmlElement element)
        {
            // RSA with SHA-256 over exclusive canonical XML, for the signature and the digest
            // alike.
            var signed = new SignedXml(element.OwnerDocument) { SigningKey = IdpCertificate.GetRSAPrivateKey() };
            signed.SignedInfo.SignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
            signed.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NTransformUrl;
            // The reference points at the element by its ID attribute, which SignedXml resolves
            // when computing the digest.
            var reference = new Reference("#" + element.GetAttribute("ID")) { DigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256" };
            // The enveloped transform leaves the signature out of the digest, so inserting it into
            // the element afterwards keeps the digest valid.
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            reference.AddTransform(new XmlDsigExcC14NTransform());
            signed.AddReference(reference);
            signed.ComputeSignature();
            // The signature goes right after the element's first child, its Issuer, since with no
            // whitespace in the text that child is the Issuer element.
            element.InsertAfter(element.OwnerDocument.ImportNode(signed.GetXml(), true), element.FirstChild);
        }

        /// <summary>Form values posting a SAML message as the HTTP-POST binding does.</summary>
        public static string Post(string name, string xml, string relayState = null)
            => name + "=" + HttpUtility.UrlEncode(Convert.ToBase64String(Encoding.UTF8.GetBytes(xml))) + (relayState == null ? "" : "&RelayState=" + HttpUtility.UrlEncode(relayState));

        public void Dispose()
        {
            // Clears the current context so later code on this thread does not use this site's
            // request; Global_asax's static state is left for the next site to replace.
            HttpContext.Current = null;
            File.Delete(Path.Combine(Path.GetTempPath(), CertificateFile));
            File.Delete(Path.Combine(Path.GetTempPath(), KeyFile));
            Db.Dispose();
        }

        /// <summary>
        /// A worker request to the site's host over HTTPS, a GET without a form and a POST with
        /// one, writing the response into a string.
        /// </summary>
        private sealed class SecureRequest : System.Web.Hosting.SimpleWorkerRequest
        {
            private readonly StringWriter output;
            private readonly byte[] body;

            /// <summary>
            /// Chains to the private constructor so one StringWriter is both given to the base
            /// class and kept for Written.
            /// </summary>
            public SecureRequest(string page, string query, string form) : this(page, query, form, new StringWriter()) { }

            private SecureRequest(string page, string query, string form, StringWriter output) : base("/", Path.GetTempPath(), page, query, output)
            {
                this.output = output;
                // The form text is sent as its UTF-8 bytes, the whole body given at once.
                body = form == null ? null : Encoding.UTF8.GetBytes(form);
            }

            public string Written => output.ToString();

            public override bool IsSecure() => true;

            /// <summary>
            /// Reported as secure both through IsSecure and the HTTPS server variable, for code
            /// that reads either.
            /// </summary>
            public override string GetServerVariable(string name) => name == "HTTPS" ? "on" : base.GetServerVariable(name);

            public override string GetHttpVerbName() => body == null ? "GET" : "POST";

            public override string GetKnownRequestHeader(int index)
            {
                // The Host header is always the site's host, matching the HostHeaderName set in
                // the constructor; with a body, the form headers follow, its length in bytes, e.g.
                // "14" for "a=1&b=2&c=3456".
                if (index == HeaderHost) return Host;
                if (body != null && index == HeaderContentType) return "application/x-www-form-urlencoded";
                if (body != null && index == HeaderContentLength) return body.Length.ToString();
                return base.GetKnownRequestHeader(index);
            }

            public override byte[] GetPreloadedEntityBody() => body;

            public override int GetPreloadedEntityBodyLength() => body?.Length ?? 0;

            /// <summary>
            /// The whole body is preloaded, so the runtime reads nothing further from the request;
            /// with no body its length is 0.
            /// </summary>
            public override bool IsEntireEntityBodyIsPreloaded() => true;

            /// <summary>
            /// Virtual paths map into the temp folder where the constructor writes the certificate
            /// files, e.g. "/idp-x.cer" becomes that folder plus idp-x.cer; null maps to the folder
            /// itself.
            /// </summary>
            public override string MapPath(string path) => Path.Combine(Path.GetTempPath(), (path ?? "").TrimStart('/'));
        }
    }
}
