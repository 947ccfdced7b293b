/*
 * Holds a nullable AgentType in an object; the editor model finds the selected entry by comparing
 * this value with the config and writes it back on save.
 */
using AtolRestClient.ClientV4.Enums;

namespace Plugin.App.UI.Models
{
    public class AgentTypeWrapper
    {
        public AgentTypeWrapper(AgentType? agentType)
        {
            AgentType = agentType;
        }

        public AgentType? AgentType { get; set; }
    }
}
