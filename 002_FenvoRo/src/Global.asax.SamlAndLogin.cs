using AjaxControlToolkit;
using ComponentSpace.SAML2;
using ComponentSpace.SAML2.Configuration;
using Microsoft.Azure.NotificationHubs;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Graph;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices.Protocols;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Principal;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Http.Filters;
using System.Web.Optimization;
using UMS.API.Controllers;
using UMS.API.ControllersV2;
using UMS.API.Helper;
using UMS.API.Models;
using UMS.API.Models.ExternalAPIModels;
using UMS.API.Models.ExternalAPIModels.Entities;
using UMS.API.Models.ExternalAPIModels.QueryParams;
using UMS.API.Models.ExternalAPIModels.Responses;
using ELDANOR.Common;
using ELDANOR.Common.SSO;
using ELDANOR.Data;
using ELDANOR.Data.Controllers;
using ELDANOR.Data.Models;
using ELDANOR.Data.Utilities;
using ELDANOR.Data.XmlConversionModels;
using static FenvoRo.WebSettings;

namespace FenvoRo
{
    public partial class Global_asax : System.Web.HttpApplication
    {
        
        public static void LoadSAMLConfigurationProgrammatically(int websiteID)
        {
            if (WebSiteSettings[websiteID].ssoSettings.Count > 0 && !SAMLController.Configurations.Configurations.Any(c => c.ID != null && c.ID.StartsWith(websiteID.ToString() + "_")))
            {
                string httpPrefix = "";
                // Read and cache the local SAML server's configuration parameters (i.e. be the SAML Service Provider or Identity Provider...).
                HttpContext httpContext = HttpContext.Current;

                if (httpContext.Request.ServerVariables["HTTPS"].ToLower() == "on")
                {
                    httpPrefix = "https://";
                }
                else
                {
                    throw new Exception("SSO needs to run on HTTPS! Please try agian after change settings.");
                }

                //ADFS
                ssoSetting ADFS = WebSiteSettings[websiteID].ssoSettings.
                            FirstOrDefault(x =>
                            x.SSOType == SSOTypes.ADFS &&
                            x.Enabled);
                if (ADFS != null)
                {
                    // Configure it as a service provider.
                    SAMLConfiguration samlconfadfs = new SAMLConfiguration
                    {
                        // The ID is cached in the SAMLController.Configurations collection making the configuration available 
                        // to the classes.
                        ID = websiteID.ToString() + "_" + ADFS.ID.ToString()
                    };

                    // Configure the local service provider.
                    samlconfadfs.LocalServiceProviderConfiguration = new LocalServiceProviderConfiguration
                    {
                        // Identity provider uses issuer matching to identify and load the service provider configuration when validating
                        // provider requests.
                        Name = httpPrefix + httpContext.Request.ServerVariables["HTTP_HOST"] + "/" + WebSiteSettings[websiteID].CustomerID.ToString(),

                        // Assertion consumer service reference ID may be used by identify provider for matching assersion consumer service 
                        // endpoints when sending SAML responses.
                        AssertionConsumerServiceUrl = httpPrefix + httpContext.Request.ServerVariables["HTTP_HOST"] + "/SSO/AssertionConsumerService.aspx"
                    };

                    // Configure the local certificate used to decrypt SAML requests.
                    if (!string.IsNullOrWhiteSpace(ADFS.LocalCertificateFile))
                    {
                        samlconfadfs.LocalServiceProviderConfiguration.LocalCertificates.Add(
                            new CertificateConfiguration
                            {
                                FileName = ADFS.LocalCertificateFile,
                                Password = ADFS.LocalCertificatePassword
                            });
                    }

                    // Configure the partner identity provider certificate used to sign SAML requests.
                    List<CertificateConfiguration> partneridpcertificatesadfs = new List<CertificateConfiguration>
                        { new CertificateConfiguration { FileName = ADFS.PartnerCertificateFile } };

                    // Configure a partner identity provider.
                    samlconfadfs.AddPartnerIdentityProvider(new PartnerIdentityProviderConfiguration
                    {
                        Name = ADFS.Name,
                        SingleSignOnServiceUrl = ADFS.SingleSignOnServiceUrl,
                        SingleLogoutServiceUrl = ADFS.SingleLogoutServiceUrl,
                        PartnerCertificates = partneridpcertificatesadfs,
                        SignLogoutResponse = true,
                        WantLogoutRequestSigned = true,
                        WantLogoutResponseSigned = true,
                    });

                    // Cache the configuration making it accessible to the SAML controllers.
                    SAMLController.Configurations.Configurations.Add(samlconfadfs);

                    // Set the default configuration.
                    SAMLController.Configuration = samlconfadfs;
                }

                // Uninett
                ssoSetting UniLogin = WebSiteSettings[websiteID].ssoSettings.
                             FirstOrDefault(x =>
                             x.SSOType == SSOTypes.UniLogin &&
                             x.Enabled);
                if (UniLogin != null)
                {
                    // Configure it as a service provider.
                    SAMLConfiguration samlconfuni = new SAMLConfiguration
                    {
                        // The ID is cached in the SAMLController.Configurations collection making the configuration available 
                        // to the classes.
                        ID = websiteID.ToString() + "_" + UniLogin.ID.ToString()
                    };

                    // Configure the local service provider.
                    samlconfuni.LocalServiceProviderConfiguration = new LocalServiceProviderConfiguration
                    {
                        // Identity provider uses issuer matching to identify and load the service provider configuration when validating
                        // provider requests.
                        Name = httpPrefix + httpContext.Request.ServerVariables["HTTP_HOST"] + "/" + WebSiteSettings[websiteID].CustomerID.ToString(),

                        // Assertion consumer service reference ID may be used by identify provider for matching assersion consumer service 
                        // endpoints when sending SAML responses.
                        AssertionConsumerServiceUrl = httpPrefix + httpContext.Request.ServerVariables["HTTP_HOST"] + "/SSO/AssertionConsumerServiceUnilogin.aspx"
                    };

                    // Configure the local certificate used to decrypt SAML requests.
                    if (!string.IsNullOrWhiteSpace(UniLogin.LocalCertificateFile))
                    {
                        samlconfuni.LocalServiceProviderConfiguration.LocalCertificates.Add(
                            new CertificateConfiguration
                            {
                                FileName = UniLogin.LocalCertificateFile,
                                Password = UniLogin.LocalCertificatePassword
                            });
                    }

                    // Configure the partner identity provider certificate used to sign SAML requests.
                    List<CertificateConfiguration> partneridpcertificateuni = new List<CertificateConfiguration>
                        { new CertificateConfiguration { FileName = UniLogin.PartnerCertificateFile } };

                    // Configure a partner identity provider.
                    samlconfuni.AddPartnerIdentityProvider(new PartnerIdentityProviderConfiguration
                    {
                        Name = UniLogin.Name,
                        SignAuthnRequest = UniLogin.SignAuthnRequest,
                        WantSAMLResponseSigned = UniLogin.WantSAMLResponseSigned,
                        WantAssertionSigned = UniLogin.WantAssertionSigned,
                        WantAssertionEncrypted = UniLogin.WantAssertionEncrypted,
                        SingleSignOnServiceUrl = UniLogin.SingleSignOnServiceUrl,
                        SingleLogoutServiceUrl = UniLogin.SingleLogoutServiceUrl,
                        PartnerCertificates = partneridpcertificateuni
                    });

                    // Cache the configuration making it accessible to the SAML controllers.
                    SAMLController.Configurations.Configurations.Add(samlconfuni);
                }

                // SURFConext
                ssoSetting SURFConext = WebSiteSettings[websiteID].ssoSettings.
                             FirstOrDefault(x =>
                             x.SSOType == SSOTypes.SURFConext &&
                             x.Enabled);
                if (SURFConext != null)
                {
                    // Configure it as a service provider.
                    SAMLConfiguration samlconfsurf = new SAMLConfiguration
                    {
                        // The ID is cached in the SAMLController.Configurations collection making the configuration available 
                        // to the classes.
                        ID = websiteID.ToString() + "_" + SURFConext.ID.ToString()
                    };

                    // Configure the local service provider.
                    samlconfsurf.LocalServiceProviderConfiguration = new LocalServiceProviderConfiguration
                    {
                        // Identity provider uses issuer matching to identify and load the service provider configuration when validating
                        // provider requests.
                        Name = httpPrefix + httpContext.Request.ServerVariables["HTTP_HOST"] + "/" + WebSiteSettings[websiteID].CustomerID.ToString(),

                        // Assertion consumer service reference ID may be used by identify provider for matching assersion consumer service 
                        // endpoints when sending SAML responses.
                        AssertionConsumerServiceUrl = httpPrefix + httpContext.Request.ServerVariables["HTTP_HOST"] + "/SSO/AssertionConsumerServiceWAYF.aspx"
                    };

                    // Configure the local certificate used to decrypt SAML requests.
                    if (!string.IsNullOrWhiteSpace(SURFConext.LocalCertificateFile))
                    {
                        samlconfsurf.LocalServiceProviderConfiguration.LocalCertificates.Add(
                            new CertificateConfiguration
                            {
                                FileName = SURFConext.LocalCertificateFile,
                                Password = SURFConext.LocalCertificatePassword,
                            });
                    }

                    // Configure the partner identity provider certificate used to sign SAML requests.
                    List<CertificateConfiguration> partneridpcertificateSURF = new List<CertificateConfiguration>
                        { new CertificateConfiguration { FileName = SURFConext.PartnerCertificateFile } };

                    // Configure a partner identity provider.
                    samlconfsurf.AddPartnerIdentityProvider(new PartnerIdentityProviderConfiguration
                    {
                        Name = SURFConext.Name,
                        SignAuthnRequest = SURFConext.SignAuthnRequest,
                        WantSAMLResponseSigned = SURFConext.WantSAMLResponseSigned,
                        WantAssertionSigned = SURFConext.WantAssertionSigned,
                        WantAssertionEncrypted = SURFConext.WantAssertionEncrypted,
                        SingleSignOnServiceUrl = SURFConext.SingleSignOnServiceUrl,
                        SingleLogoutServiceUrl = SURFConext.SingleLogoutServiceUrl,
                        PartnerCertificates = partneridpcertificateSURF,
                        SingleLogoutServiceBinding = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST",
                        SignLogoutRequest = false,
                        SignLogoutResponse = true,
                        WantLogoutRequestSigned = false,
                        WantLogoutResponseSigned = true
                    });

                    // Cache the configuration making it accessible to the SAML controllers.
                    SAMLController.Configurations.Configurations.Add(samlconfsurf);
                }

                // AzureAD
                ssoSetting AzureAD = WebSiteSettings[websiteID].ssoSettings.
                            FirstOrDefault(x =>
                            x.SSOType == SSOTypes.AzureAd &&
                            x.Enabled);
                if (AzureAD != null)
                {
                    // Configure it as a service provider.
                    SAMLConfiguration samlconfadfs = new SAMLConfiguration
                    {
                        // The ID is cached in the SAMLController.Configurations collection making the configuration available 
                        // to the classes.
                        ID = websiteID.ToString() + "_" + AzureAD.ID.ToString()
                    };

                    // Configure the local service provider.
                    samlconfadfs.LocalServiceProviderConfiguration = new LocalServiceProviderConfiguration
                    {
                        // Identity provider uses issuer matching to identify and load the service provider configuration when validating
                        // provider requests.
                        Name = httpPrefix + httpContext.Request.ServerVariables["HTTP_HOST"] + "/" + WebSiteSettings[websiteID].CustomerID.ToString(),

                        // Assertion consumer service reference ID may be used by identify provider for matching assersion consumer service 
                        // endpoints when sending SAML responses.
                        AssertionConsumerServiceUrl = httpPrefix + httpContext.Request.ServerVariables["HTTP_HOST"] + "/SSO/AssertionConsumerServiceAzureAd.aspx"
                    };

                    // Configure the local certificate used to decrypt SAML requests.
                    if (!string.IsNullOrWhiteSpace(AzureAD.LocalCertificateFile))
                    {
                        samlconfadfs.LocalServiceProviderConfiguration.LocalCertificates.Add(
                            new CertificateConfiguration
                            {
                                FileName = AzureAD.LocalCertificateFile,
                                Password = AzureAD.LocalCertificatePassword
                            });
                    }

                    // Configure the partner identity provider certificate used to sign SAML requests.
                    List<CertificateConfiguration> partneridpcertificatesadfs = new List<CertificateConfiguration>
                        { new CertificateConfiguration { FileName = AzureAD.PartnerCertificateFile } };

                    // Configure a partner identity provider.
                    samlconfadfs.AddPartnerIdentityProvider(new PartnerIdentityProviderConfiguration
                    {
                        Name = AzureAD.Name,
                        SingleSignOnServiceUrl = AzureAD.SingleSignOnServiceUrl,
                        SingleLogoutServiceUrl = AzureAD.SingleLogoutServiceUrl,
                        PartnerCertificates = partneridpcertificatesadfs,
                        SignLogoutResponse = true,
                        WantLogoutRequestSigned = true,
                        WantLogoutResponseSigned = true,
                    });

                    // Cache the configuration making it accessible to the SAML controllers.
                    SAMLController.Configurations.Configurations.Add(samlconfadfs);

                    // Set the default configuration.
                    SAMLController.Configuration = samlconfadfs;
                }
            }
        }
        public static void ChangeCurrentSamlConfiguration(int websiteID, ssoSetting ssoSetting)
        {
            if (ssoSetting != null)
            {
                SAMLController.ConfigurationID = websiteID.ToString() + "_" + ssoSetting.ID.ToString();
            }
        }

        public static string GetCurrentSamlConfiguration()
        {
            return SAMLController.ConfigurationID;
        }
        
        public static string FetchDomainFromStudents(string UserName)
        {
            string student2getdomain = "";

            using (var conn = userManagement.Connect2SQLServerNoErrorHandling(""))
            {
                //Handle Students
                SqlCommand cmd = new SqlCommand(@"
Select Top 1 UserDomain
From Students
Where
(UserDomain is not null)
And (UserDomain <> '')
And (StudieNr = @UserName)
", conn);
                cmd.Parameters.AddWithValue("@UserName", UserName);
                SqlDataReader rdr = cmd.ExecuteReader();
                if (rdr.HasRows)
                {
                    rdr.Read();
                    student2getdomain = rdr["UserDomain"].ToString();
                }
                rdr.Close();
            }

            return student2getdomain;
        }
        public static string GetDomainName(string usernameDomain)
        {
            if (string.IsNullOrWhiteSpace(usernameDomain))
            {
                throw new ArgumentNullException(nameof(usernameDomain));
            }

            if (usernameDomain.Contains("\\"))
            {
                return usernameDomain.Split('\\')[0];
            }
            else if (usernameDomain.Contains("@"))
            {
                return usernameDomain.Split('@')[1];
            }
            else
            {
                return "";
            }
        }
        public static string GetUsername(string usernameDomain)
        {
            if (string.IsNullOrWhiteSpace(usernameDomain))
            {
                throw new ArgumentNullException(nameof(usernameDomain));
            }

            if (usernameDomain.Contains("\\"))
            {
                return usernameDomain.Split('\\')[1];
            }
            else if (usernameDomain.Contains("@"))
            {
                return usernameDomain.Split('@')[0];
            }
            else
            {
                return usernameDomain;
            }
        }
        
        public static async Task<UserVariables> GetRealLoginInformation(UMSPrograms UMSProgram, string input, string password = null) => 
            await GetRealLoginInformation(UMSProgram, input, password, true, LoginFrom.Login, LoginProvider.Unknown);
        public static async Task<UserVariables> GetRealLoginInformation(UMSPrograms UMSProgram, string input) =>
            await GetRealLoginInformation(UMSProgram, input, null, false, LoginFrom.Login, LoginProvider.Unknown);

    }
}
