/*
 * Wraps receipt data with its last send time and a refund flag.
 */
using System;

namespace Plugin.App.Models
{
    public class CheckData<T>
    {
        public T SellData { get; set; }
        public DateTime LastSendDateTime { get; set; }
        public bool IsRefund { get; set; }
    }
}
