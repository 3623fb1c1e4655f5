/*
 * Finds where the application runs on disk and reads runtime settings from the app config;
 * SessionFactory builds on BinFolderPath and MainAssemblyPath to place and date-check its cached
 * configuration.
 */
namespace SelfEvaluation.Helpers;

using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Web;

public static class EnvironmentHelper
{
    public static string BinFolderPath()
    {
        if(HttpContext.Current != null)
        {
            return HttpContext.Current.Server.MapPath("~/bin");
        }
        else
        {
            return Directory.GetCurrentDirectory();
        }
    }

    public static string MainAssemblyPath()
    {
        return Path.Combine(BinFolderPath(), Assembly.GetExecutingAssembly().ManifestModule.Name);
    }

    public static RuntimeEnvironment CurrentRuntimeEnvironment()
    {
        var value = ConfigurationManager.AppSettings["RuntimeEnvironment"];
        // Empty or missing means Development; otherwise the text must name a RuntimeEnvironment
        // member exactly, or Enum.Parse throws.
        return string.IsNullOrEmpty(value) ? RuntimeEnvironment.Development : (RuntimeEnvironment)Enum.Parse(typeof(RuntimeEnvironment), value);
    }

    public static int? AutoLoginUserId()
    {
        return ConfigurationManager.AppSettings["AutoLoginUserId"].ToNullableInt();
    }
}
