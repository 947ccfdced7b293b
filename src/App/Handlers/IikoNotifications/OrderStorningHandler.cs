/*
 * Reacts to order cancellation notifications by sending a refund check for orders that have an
 * active payment. When immediate registration fails, the refund is queued for retry. Unlike the
 * close handler, there is no processed-flag or pre-existing-order filter, so every notification
 * that passes the enabled and payment checks is sent.
 */
using System;
using AtolRestClient.Common.Models;
using Plugin.App.Extensions;
using Plugin.App.Models;
using Plugin.App.Helpers;

namespace Plugin.App.Handlers.IikoNotifications
{
    public class OrderStorningHandler : IDisposable
    {
        private readonly IDisposable subscription;

        internal OrderStorningHandler()
        {
            subscription = PluginContext.Notifications.OrderStorned.Subscribe(OrderStorningHandle);
        }

        private void OrderStorningHandle((Resto.Front.Api.Data.Orders.IOrder order, Guid storningBy, Resto.Front.Api.Data.Security.IUser user) arg)
        {
            try
            {
                if (!PluginContext.Config.IsEnabled) return;
                if (!arg.order.HasActivePayment()) return;

                // This object is the one queued on failure. Register receives a second object
                // built by another GetSellData(true) call.
                ISellData sell = arg.order.GetSellData(true);

                // Passing true makes Register call the refund endpoint and skip storing a check
                // UUID on the order.
                if (!RegisterCheckHelper.Register(arg.order.GetSellData(true), 10, true))
                {
                    // FFD 1.05 selects the V4 queue and any other version selects the V5 queue.
                    // The item is flagged IsRefund so the retry path can tell it apart from a
                    // sale.
                    if (PluginContext.Config.FFDVersion == AtolRestClient.Common.Enums.FFDVersion.FFD_1_05)
                    {
                        PluginContext.CheckDataQueueV4.Enqueue(new CheckData<AtolRestClient.ClientV4.Model.SellDataV4>() { SellData = (AtolRestClient.ClientV4.Model.SellDataV4)sell, IsRefund = true, LastSendDateTime = DateTime.Now });
                    }
                    else
                    {
                        PluginContext.CheckDataQueueV5.Enqueue(new CheckData<AtolRestClient.ClientV5.Model.SellDataV5>() { SellData = (AtolRestClient.ClientV5.Model.SellDataV5)sell, IsRefund = true, LastSendDateTime = DateTime.Now });
                    }
                }
            }
            catch (Exception ex)
            {
                PluginContext.Logger.Error(ex, ex.Message);
            }
        }

        public void Dispose()
        {
            subscription.Dispose();
        }
    }
}
