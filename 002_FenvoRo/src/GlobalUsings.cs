// Names the site's files write without a using of their own.
global using SSO = ELDANOR.Common.SSO;
global using UMSPage = FenvoRo.Global_asax.UMSPage;

// Namespaces of the UMS libraries that the built files import without using a type of them.
namespace ELDANOR.Data.XmlConversionModels { }
