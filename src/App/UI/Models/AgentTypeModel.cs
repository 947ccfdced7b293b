/*
 * Pairs a wrapped agent type with the name shown for it in the editor's list.
 */
namespace Plugin.App.UI.Models
{
    public class AgentTypeModel
    {
        public AgentTypeWrapper AgentTypeWrapper { get; set; }

        public string AgentTypeVisibleName {get; set; }
    }
}
