/*
 * Builds the agent-type choices for the settings editor, each pairing an AgentType with its
 * Russian display name. The first entry wraps null, for a seller that is not an agent.
 */
using System.Collections.Generic;
using AtolRestClient.ClientV4.Enums;

namespace Plugin.App.UI.Models
{
    public static class ListAgentTypeModelCreator
    {
        public static List<AgentTypeModel> GetList()
        {
            return new List<AgentTypeModel>
            {
                Create(null, "Не является агентом"),
                Create(AgentType.BankPayingAgent, "Банковский платежный агент"),
                Create(AgentType.BankPayingSubagent, "Банковский платежный субагент"),
                Create(AgentType.PayingAgent, "Платежный агент"),
                Create(AgentType.PayingSubagent, "Платежный субагент"),
                Create(AgentType.Attorney, "Поверенный"),
                Create(AgentType.CommissionAgent, "Комиссионер"),
                Create(AgentType.Another, "Другой тип агента"),
            };
        }

        /// <summary>
        /// Each call makes new models and wrappers, so lists from separate calls share no objects.
        /// </summary>
        private static AgentTypeModel Create(AgentType? agentType, string visibleName)
        {
            return new AgentTypeModel { AgentTypeWrapper = new AgentTypeWrapper(agentType), AgentTypeVisibleName = visibleName };
        }
    }
}
