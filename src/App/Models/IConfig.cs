/*
 * Settings read when building receipts: company details, payment type names treated as active, the
 * FFD version that selects V4 or V5 requests, an optional agent type with provider phone, and the
 * PIN used for host authentication.
 */
using System.Collections.Generic;
using AtolRestClient.ClientV4.Enums;
using AtolRestClient.Common.Enums;

namespace Plugin.App.Models
{
    public interface IConfig
    {
        string CompanyName { get; set; }
        string Inn { get; set; }
        string Address { get; set; }
        string GroupCode { get; set; }
        string Login { get; set; }
        string Pwd { get; set; }
        Sno Sno { get; set; }
        string Email { get; set; }
        bool IsEnabled { get; set; }
        List<string> ActivePaymentTypes { get; set; }
        FFDVersion FFDVersion { get; set; }
        /// <summary>
        /// Null means no agent. A value turns on supplier info and agent data in V4 receipts.
        /// </summary>
        AgentType? AgentType { get; set; }
        string ProviderPhone { get; set; }
        string IikoUserPin { get; set; }
    }
}
