/*
 * Watches order change notifications and sends each newly closed, paid, non-delivery order to the
 * fiscal REST service once. If immediate registration fails, it hands the order to a retry queue.
 * Construction starts the subscription and Dispose ends it. Shared state comes from PluginContext:
 * the config, the operations and the two version-specific queues.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using AtolRestClient.Common.Models;
using Plugin.App.Extensions;
using Plugin.App.Models;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Plugin.App.Helpers;

namespace Plugin.App.Handlers.IikoNotifications
{
    public class OrderChangedHandler : IDisposable
    {
        private readonly IDisposable subscription;

        internal OrderChangedHandler()
        {
            // Snapshot of the orders that exist when the handler is created. Changes to these
            // orders are ignored, so orders that were already present are never sent from here.
            var oldOrdersGuids = new HashSet<Guid>(PluginContext.Operations.GetOrders(false, false).Select(o => o.Id));

            subscription = PluginContext.Notifications.OrderChanged
                .Where(item => !(item.Entity is IDeliveryOrder))
                .Where(item => item.Entity.Status == OrderStatus.Closed && !item.Entity.WasProcessed())
                .Where(item => !oldOrdersGuids.Contains(item.Entity.Id))
                .Subscribe(OrderChangedHandle);
        }

        private void OrderChangedHandle(EntityChangedEventArgs<IOrder> arg)
        {
            try
            {
                if (!PluginContext.Config.IsEnabled) return;
                if (!arg.Entity.HasActivePayment()) return;

                // The order is flagged before registration. Later change events for the same order
                // are then filtered out by WasProcessed, even when registration fails and the
                // check goes to a queue.
                arg.Entity.SetWasProcessed();
                ISellData sellData = arg.Entity.GetSellData(false);

                // Register makes up to 10 attempts, about 3 seconds apart. When it returns false,
                // the sell data is queued for the configured format version: FFD 1.05 goes to the
                // V4 queue and any other version to the V5 queue.
                if (!RegisterCheckHelper.Register(sellData, 10))
                {
                    if (PluginContext.Config.FFDVersion == AtolRestClient.Common.Enums.FFDVersion.FFD_1_05)
                    {
                        PluginContext.CheckDataQueueV4.Enqueue(new CheckData<AtolRestClient.ClientV4.Model.SellDataV4>() { SellData = (AtolRestClient.ClientV4.Model.SellDataV4)sellData, LastSendDateTime = DateTime.Now });
                    }
                    else
                    {
                        PluginContext.CheckDataQueueV5.Enqueue(new CheckData<AtolRestClient.ClientV5.Model.SellDataV5>() { SellData = (AtolRestClient.ClientV5.Model.SellDataV5)sellData, LastSendDateTime = DateTime.Now });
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
