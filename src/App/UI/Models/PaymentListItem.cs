/*
 * One selectable payment type; Save keeps the ItemValue of each selected item as an active payment
 * type.
 */
namespace Plugin.App.UI.Models
{
    internal class PaymentListItem
    {
        public bool IsSelected { get; set; }
        
        public string ItemValue { get; set; }
    }
}
