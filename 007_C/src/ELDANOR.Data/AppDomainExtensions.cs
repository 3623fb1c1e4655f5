using System;

namespace ELDANOR.Data
{
    /// <summary>
    /// AppDomain.SetupInformation.PrivateBinPath (the site's bin folder) where the framework
    /// lacks it (netstandard2.0, .NET): the domain's private search path, else its base folder.
    /// </summary>
    public static class AppDomainExtensions
    {
        extension(AppDomain domain)
        {
            public AppDomainBinPaths SetupInformation => new AppDomainBinPaths(domain.RelativeSearchPath ?? AppContext.BaseDirectory);
        }
    }

    public class AppDomainBinPaths
    {
        public AppDomainBinPaths(string privateBinPath)
        {
            PrivateBinPath = privateBinPath;
        }

        public string PrivateBinPath { get; }
    }
}
