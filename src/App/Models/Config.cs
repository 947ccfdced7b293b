/*
 * Plug-in settings as stored in the JSON config file: ATOL credentials and group, company details,
 * tax system, format version, agent data and the iikoFront user PIN.
 */
using System.Collections.Generic;
using AtolRestClient.ClientV4.Enums;
using AtolRestClient.Common.Enums;

namespace Plugin.App.Models
{
    public class Config : IConfig
    {
        public string CompanyName { get; set; }
        public string Inn { get; set; }
        public string Address { get; set; }
        public string GroupCode { get; set; }
        public string Login { get; set; }
        public string Pwd { get; set; }
        public Sno Sno { get; set; }
        public string Email { get; set; }
        public bool IsEnabled { get; set; }
        /// <summary>
        /// Starts as an empty list, so Contains works without a null check, and a file that lacks
        /// the field leaves it empty.
        /// </summary>
        public List<string> ActivePaymentTypes { get; set; } = new List<string>();
        public FFDVersion FFDVersion { get; set; }
        public AgentType? AgentType { get; set; }
        public string ProviderPhone { get; set; }
        public string IikoUserPin { get; set; } = Consts.IikoUserPin;
    }
}
