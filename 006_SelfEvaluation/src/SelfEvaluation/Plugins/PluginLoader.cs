using System;
using System.Web;
using System.Reflection;
using System.Configuration;

namespace SelfEvaluation.Plugins
{
    /// <summary>
    /// The PluginLoader class provides mechanisms for
    /// accessing the custom plugin implementations.
    /// </summary>
    public class PluginLoader
    {
        /// <summary>
        /// Returns the valid instance of the WorkflowPlugin.
        /// </summary>
        /// <returns></returns>
        public static IWorkflowPlugin GetWorkflowPlugin()
        {
            string workflowPluginTypeName = ConfigurationManager.AppSettings["WorkflowPluginTypeName"];
            
            Assembly assembly = LoadPluginAssembly();
            Type type = assembly.GetType(workflowPluginTypeName);
            IWorkflowPlugin workflowPlugin = (IWorkflowPlugin)Activator.CreateInstance(type);

            return workflowPlugin;
        }

        /// <summary>
        /// Returns the valid instance of the QueuePlugin.
        /// </summary>
        /// <returns></returns>
        public static IQueuePlugin GetQueuePlugin()
        {
            string queuePluginTypeName = ConfigurationManager.AppSettings["QueuePluginTypeName"];
            
            Assembly assembly = LoadPluginAssembly();
            Type type = assembly.GetType(queuePluginTypeName);
            IQueuePlugin queuePlugin = (IQueuePlugin)Activator.CreateInstance(type);

            return queuePlugin;
        }
        
        /// <summary>
        /// Returns the valid instance of the AuthenticationPlugin.
        /// </summary>
        public static IAuthenticationPlugin GetAuthenticationPlugin()
        {
            string authenticationPluginTypeName = ConfigurationManager.AppSettings["AuthenticationPluginTypeName"];

            Assembly assembly = LoadPluginAssembly();
            Type type = assembly.GetType(authenticationPluginTypeName);
            IAuthenticationPlugin authenticationPlugin = (IAuthenticationPlugin)Activator.CreateInstance(type);

            return authenticationPlugin;
        }
        
        /// <summary>
        /// Returns the valid instance of the AssessmentsPlugin.
        /// </summary>
        public static IAssessmentsPlugin GetAssessmentsPlugin()
        {
            string assessmentsPluginTypeName = ConfigurationManager.AppSettings["AssessmentsPluginTypeName"];

            Assembly assembly = LoadPluginAssembly();
            Type type = assembly.GetType(assessmentsPluginTypeName);
            IAssessmentsPlugin assessmentsPlugin = (IAssessmentsPlugin)Activator.CreateInstance(type);
                       
            return assessmentsPlugin;
        }
        
        /// <summary>
        /// Returns the valid instance of the NavigationPlugin.
        /// </summary>
        public static INavigationPlugin GetNavigationPlugin()
        {
            string navigationPluginTypeName = ConfigurationManager.AppSettings["NavigationPluginTypeName"];
            
            Assembly assembly = LoadPluginAssembly();
            Type type = assembly.GetType(navigationPluginTypeName);
            INavigationPlugin navigationPlugin = (INavigationPlugin)Activator.CreateInstance(type);

            return navigationPlugin;
        }

        /// <summary>
        /// Returns the valid instance of the AdministrationPlugin.
        /// </summary>
        public static IAdministrationPlugin GetAdministrationPlugin()
        {
            string administrationPluginTypeName = ConfigurationManager.AppSettings["AdministrationPluginTypeName"];
            
            Assembly assembly = LoadPluginAssembly();
            Type type = assembly.GetType(administrationPluginTypeName);
            IAdministrationPlugin administrationPlugin = (IAdministrationPlugin)Activator.CreateInstance(type);

            return administrationPlugin;
        }
                
        public static IPrivilegeManager GetPrivilegeManagerPlugin()
        {
            string privilegeManagerPluginTypeName = ConfigurationManager.AppSettings["PrivilegeManagerPluginTypeName"];
            
            Assembly assembly = LoadPluginAssembly();
            Type type = assembly.GetType(privilegeManagerPluginTypeName);
            IPrivilegeManager privilegeManagerPlugin = (IPrivilegeManager)Activator.CreateInstance(type);
            
            return privilegeManagerPlugin;
        }

        public static IFileStore GetFileStorePlugin()
        {
            string fileStorePluginTypeName = ConfigurationManager.AppSettings["FileStorePluginTypeName"];
            
            Assembly assembly = LoadPluginAssembly();
            Type type = assembly.GetType(fileStorePluginTypeName);
            IFileStore fileStorePlugin = (IFileStore)Activator.CreateInstance(type);
            
            return fileStorePlugin;
        }

        /// <summary>
        /// Returns the plugin assembly.
        /// </summary>
        private static Assembly LoadPluginAssembly()
        {
            // the following has been added to make the
            // administrator's job easier; they can simply
            // change the dll name in a config setting, rather
            // than rebuilding the solution to add the path to 
            // their custom plugins dll
            string pluginsFolder = ConfigurationManager.AppSettings["PluginsFolder"];
            string pluginsAssembly = ConfigurationManager.AppSettings["PluginsAssembly"];
            Assembly assembly = Assembly.LoadFrom(HttpContext.Current.Server.MapPath(pluginsFolder) + "/" + pluginsAssembly);
            return assembly;
        }
    }
}
