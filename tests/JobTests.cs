using System;
using System.Linq;
using System.Text.RegularExpressions;
using AtolRestClient.ClientV4.Enums;
using AtolRestClient.ClientV4.Model;
using AtolRestClient.Common.Enums;
using Newtonsoft.Json.Linq;
using Plugin;
using Plugin.App.Extensions;
using Plugin.App.Models;
using Plugin.App.Workers;
using Resto.Front.Api;
using Xunit;

namespace Plugin.Tests
{
    public class JobTests
    {
        [Fact]
        public void StartRefusesOldIikoFrontAndDisposeStopsAll()
        {
            using (var harness = new Harness(version: "7.8.5.0"))
            {
                var error = Assert.Throws<Exception>(() => harness.Start());
                Assert.Contains("minimum version is 7.9", error.Message);
            }

            using (var harness = new Harness())
            {
                harness.Start();
                Assert.Single(harness.Front.ClosedOrderButtons);
                Assert.Single(harness.Front.PluginsMenuButtons);

                // After Stop both buttons are gone and a closed order reaches no one, so the order
                // notification subscription was dropped as well.
                harness.Stop();
                harness.Front.CloseOrder(harness.NewOrder());

                Assert.Empty(harness.Front.ClosedOrderButtons);
                Assert.Empty(harness.Front.PluginsMenuButtons);
                Assert.Empty(harness.Atol.Received);
            }
        }

        [Fact]
        public void ClosedOrderGetsSellReceiptAndKeepsItsUuid()
        {
            using (var harness = new Harness())
            {
                harness.Start();
                var order = harness.NewOrder();
                harness.Front.CloseOrder(order);
                // Closing the same order a second time, and closing a cash-paid order while cash
                // is not an active type, must add no receipts, hence Assert.Single.
                harness.Front.CloseOrder(order);
                harness.Front.CloseOrder(harness.NewOrder(460, harness.Cash));

                var (operation, sell) = Assert.Single(harness.Atol.Received);
                Assert.Equal("v4/sell", operation);
                Assert.Equal(order.Id.ToString(), (string)sell["external_id"]);
                var receipt = sell["receipt"];
                // Items come out flattened in order (the product, its modifier, then the service),
                // each at its sold price.
                Assert.Equal(new[] { "Кофе", "Сироп", "Доставка" }, receipt["items"].Select(i => (string)i["name"]));
                Assert.Equal(new[] { 150m, 30m, 100m }, receipt["items"].Select(i => (decimal)i["price"]));
                Assert.Equal(new[] { "commodity", "commodity", "service" }, receipt["items"].Select(i => (string)i["payment_object"]));
                Assert.Equal(460m, (decimal)receipt["total"]);
                Assert.Equal(460m, (decimal)receipt["payments"].Single()["sum"]);
                Assert.Equal(1, (int)receipt["payments"].Single()["type"]);
                // Tax is taken out of the sums: 360 at 20% gives 360 × 20 / 120 = 60, and 100 at
                // 10% gives 100 × 10 / 110 ≈ 9.09.
                Assert.Equal("vat10:9.09 vat20:60", string.Join(" ", receipt["vats"].Select(v => $"{v["type"]}:{v["sum"]}")));
                // The order has no customer, so the receipt gets this fixed address; the company
                // INN is the one from the settings.
                Assert.Equal("noreply@receipt.example", (string)receipt["client"]["email"]);
                Assert.Equal("7700000000", (string)receipt["company"]["inn"]);

                // After a receipt is sent, the plug-in keeps WasProcessed and the 36-character
                // uuid from ATOL in the order's external data.
                var externalData = Harness.ExternalData(order);
                Assert.True(externalData.WasProcessed);
                Assert.Matches("^[0-9a-f-]{36}$", externalData.Uuid);

                var customer = new Client { Emails = new[] { new Email { Value = "guest@example.com" } } };
                harness.Front.Clients.Add(customer);
                order.CustomerIds = new[] { customer.Id };
                // Sell data is rebuilt directly after these changes. The customer's email replaces
                // the fixed address, and with an agent type set the receipt carries agent info.
                // Every item then has VatType None, the supplier INN from the restaurant's TaxId
                // rather than the settings, and the phone from ProviderPhone.
                PluginContext.Config.AgentType = AgentType.Attorney;
                PluginContext.Config.ProviderPhone = "+79990000000";
                harness.Front.Restaurant.TaxId = "7711111111";
                var agentSell = (SellDataV4)order.GetSellData();
                Assert.Equal("guest@example.com", agentSell.Receipt.Client.Email);
                Assert.Equal(AgentType.Attorney, agentSell.AgentInfo.Type);
                Assert.All(agentSell.Receipt.Items, item =>
                {
                    Assert.Equal(VatType.None, item.Vat.VatType);
                    Assert.Equal("7711111111", item.SupplierInfo.Inn);
                    Assert.Equal("+79990000000", item.SupplierInfo.Phones.Single());
                });
            }
        }

        [Fact]
        public void StornedOrderGetsRefundReceipt()
        {
            using (var harness = new Harness())
            {
                harness.Start();
                var order = harness.NewOrder();
                harness.Front.CloseOrder(order);
                harness.Front.StornOrder(order);

                // Storning after the close yields a refund receipt as the last request. Its
                // external_id is the order id plus _refund, so it differs from the sell receipt's,
                // with the same 460 total and a notice in the front's messages.
                var (operation, refund) = harness.Atol.Received.Last();
                Assert.Equal("v4/sell_refund", operation);
                Assert.Equal($"{order.Id}_refund", (string)refund["external_id"]);
                Assert.Equal(460m, (decimal)refund["receipt"]["total"]);
                Assert.Contains(harness.Front.Messages, m => m.Contains("Чек отмены заказа отправлен на фискализацию"));
            }
        }

        [Fact]
        public void UnsentReceiptIsQueuedOnDiskAndResentByWorker()
        {
            // The server expects another-group while the settings send group, so the first send
            // fails, nothing is received and the plug-in turns itself off.
            using (var harness = new Harness(atolGroup: "another-group"))
            {
                harness.Start();
                var order = harness.NewOrder();
                harness.Front.CloseOrder(order);
                Assert.Empty(harness.Atol.Received);
                Assert.False(PluginContext.Config.IsEnabled);

                harness.Stop();
                harness.RestartAtol(Harness.Group);
                harness.Start();
                // With the right group back, Elapsed still sends nothing, because the queued
                // receipt was tried too recently.
                var worker = new RegisterCheckWorker(false);
                worker.Elapsed();
                Assert.Empty(harness.Atol.Received);

                // The queue outlived Stop and Start and holds only this receipt. Backdating its
                // last send by two hours makes the next Elapsed send it, store its uuid on the
                // order and leave the queue empty.
                var queued = PluginContext.CheckDataQueueV4.Dequeue();
                Assert.Null(PluginContext.CheckDataQueueV4.Peek());
                Assert.Equal(order.Id.ToString(), queued.SellData.ExternalId);
                queued.LastSendDateTime = DateTime.Now.AddHours(-2);
                PluginContext.CheckDataQueueV4.Enqueue(queued);
                worker.Elapsed();

                Assert.Equal(order.Id.ToString(), (string)harness.Atol.Received.Single().Receipt["external_id"]);
                Assert.NotNull(Harness.ExternalData(order).Uuid);
                Assert.Null(PluginContext.CheckDataQueueV4.Peek());
            }
        }

        [Fact]
        public void Ffd12ReceiptGoesToApiV5AndItsQueueIsResent()
        {
            // With FFD 1.2 set, receipts go to v5/sell and payment_object becomes a number (1 for
            // the two goods and 4 for the service), where v4 had strings.
            using (var harness = new Harness(config => config.FFDVersion = FFDVersion.FFD_1_2))
            {
                harness.Start();
                harness.Front.CloseOrder(harness.NewOrder());

                var (operation, sell) = Assert.Single(harness.Atol.Received);
                Assert.Equal("v5/sell", operation);
                Assert.Equal(new[] { 1, 1, 4 }, sell["receipt"]["items"].Select(i => (int)i["payment_object"]));
                Assert.Equal(150m, (decimal)sell["receipt"]["items"][0]["price"]);

                var order = harness.NewOrder();
                harness.Front.Orders.Add(order);
                // Under FFD 1.2 GetSellData gives the v5 model; the entry is backdated two hours
                // so the worker sends it at once.
                PluginContext.CheckDataQueueV5.Enqueue(new CheckData<AtolRestClient.ClientV5.Model.SellDataV5>
                {
                    SellData = (AtolRestClient.ClientV5.Model.SellDataV5)order.GetSellData(),
                    LastSendDateTime = DateTime.Now.AddHours(-2),
                });
                new RegisterCheckWorker(false).Elapsed();

                Assert.Equal("v5/sell", harness.Atol.Received.Last().Operation);
                Assert.NotNull(Harness.ExternalData(order).Uuid);
                Assert.Null(PluginContext.CheckDataQueueV5.Peek());
            }
        }

        [Fact]
        public void PrintButtonPrintsRegisteredCheckWithQrCode()
        {
            using (var harness = new Harness())
            {
                harness.Start();
                // An order that is in the list but was never closed has no registered receipt, so
                // the button prints nothing and shows an error message.
                var unregistered = harness.NewOrder();
                harness.Front.Orders.Add(unregistered);
                harness.Front.PressClosedOrderButton(unregistered);
                Assert.Empty(harness.Front.Printed);
                Assert.Contains(harness.Front.Messages, m => m.Contains("Чек заказа не был отправлен на фискализацию"));

                var order = harness.NewOrder();
                harness.Front.CloseOrder(order);
                harness.Front.PressClosedOrderButton(order);

                // The printed document carries the fiscal QR string. t is the date and time, s the
                // sum 460.00, fn a 16-digit fiscal drive number, i the document number, fp the
                // fiscal sign, and n=1 marks a sale.
                var qrCode = Assert.Single(harness.Front.Printed).Element("qrcode").Value;
                Assert.Matches(new Regex(@"^t=\d{8}T\d{4}&s=460\.00&fn=\d{16}&i=1&fp=\d+&n=1$"), qrCode);
            }
        }
    }
}
