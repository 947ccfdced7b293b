/*
 * Records whether an order was processed, and keeps its uuid.
 */
namespace Plugin.App.Models
{
    public class OrderExternalData
    {
        public bool WasProcessed { get; set; }
        public string Uuid { get; set; }
    }
}
