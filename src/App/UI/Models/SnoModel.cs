/*
 * Pairs a Sno value with the name shown for it in the editor's list.
 */
using AtolRestClient.Common.Enums;

namespace Plugin.App.UI.Models
{
    public class SnoModel
    {
        public Sno Sno { get; set; }
        
        public string SnoVisibleName { get; set; } 
    }
}
