// Names the site's files write without a using of their own.
global using SSO = ELDANOR.Common.SSO;
global using UMSPage = FenvoRo.Global_asax.UMSPage;
