/*
 * Maps a role element, keyed in RoleCollection by its required name, with a nested workflowRights
 * element. An omitted submitsResponse attribute reads as false, so such a role does not submit
 * responses.
 */
using System.Configuration;

namespace SelfEvaluation.Configuration
{
    public class Role : ConfigurationElement
    {
        [ConfigurationProperty("name", IsKey = true, IsRequired = true)]
        public string Name
        {
            get { return (string)this["name"]; }
        }

        [ConfigurationProperty("workflowRights")]
        public WorkflowRights WorkflowRights
        {
            get { return (WorkflowRights)this["workflowRights"]; }
        }
    }

    public class WorkflowRights : ConfigurationElement
    {
        // the role fills in its own evaluation (first step of a workflow)
        [ConfigurationProperty("submitsResponse", DefaultValue = false)]
        public bool SubmitsResponse
        {
            get { return (bool)this["submitsResponse"]; }
        }
    }
}
