// Stands in for Microsoft.AspNet.Web.Optimization (namespace System.Web.Optimization). The site's
// files only import the namespace and register no bundle, so it holds the bundle table alone.
namespace System.Web.Optimization
{
    public static class BundleTable
    {
    }
}
