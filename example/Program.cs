// Plays iikoFront's part: starts the ATOL Online stand-in and the stand-in iikoFront, creates the plug-in
// as iikoFront does, closes and storns orders, presses the print button and stops the plug-in.
using System;
using System.IO;
using AtolOnline;
using Plugin;
using Plugin.App.Models;
using Resto.Front.Api;
using Resto.Front.Api.Data.Payments;

internal static class Program
{
    private static void Main()
    {
        // The server listens on port 18095 with the same login, password and group that are
        // written to the plug-in config below, and the using block disposes it only after the
        // plug-in has been disposed.
        using (var atol = new AtolOnlineServer(18095, "example-login", "example-password", "example-group"))
        {
            // AtolClient reads ATOL_BASE_URL in its constructor and prefers it to the configured
            // URL, so this must be set before the plug-in creates its client.
            Environment.SetEnvironmentVariable("ATOL_BASE_URL", atol.BaseUrl);
            var front = new FrontStandIn("7.9.6.0", Path.Combine(Path.GetTempPath(), "atol-plugin-example"));
            var card = new PaymentType { Name = "Банковская карта", Kind = PaymentTypeKind.Card };
            front.PaymentTypes.Add(card);
            front.Restaurant.Name = "Ресторан";
            front.Restaurant.TaxId = "7700000000";
            front.UserPin = "1234";

            // The config must be on disk before EntryPoint is created, because ConfigLoader turns
            // a missing file into a default Config whose IsEnabled is false; the folder under the
            // base directory may not exist yet, hence CreateDirectory.
            var configPath = Plugin.App.Helpers.ConfigPathHelper.GetPath();
            Directory.CreateDirectory(Path.GetDirectoryName(configPath));
            // ActivePaymentTypes uses a collection initializer, which adds to the list Config
            // already creates; only the card's name goes in, since payment types are matched by
            // name.
            File.WriteAllText(configPath, Newtonsoft.Json.JsonConvert.SerializeObject(new Config
            {
                IsEnabled = true, Login = "example-login", Pwd = "example-password", GroupCode = "example-group",
                Inn = "7700000000", Email = "shop@example.com", Address = "example.com", ActivePaymentTypes = { card.Name },
                IikoUserPin = front.UserPin,
            }));

            // Creating EntryPoint starts the plug-in here; the next line lists the button captions
            // the front recorded as a result.
            var plugin = new EntryPoint();
            Console.WriteLine($"Plug-in started on iikoFront {front.Version}; buttons: {string.Join(", ", front.ClosedOrderButtons.Keys)}, {string.Join(", ", front.PluginsMenuButtons.Keys)}");

            var first = new Order
            {
                Items = new Resto.Front.Api.Data.Orders.IOrderItem[]
                {
                    new ProductItem
                    {
                        // Order 1 adds up to its card payment: coffee 2 × 150 = 300, syrup 60,
                        // delivery 100, so 300 + 60 + 100 = 460.
                        Product = new Product { Name = "Кофе", Price = 150 }, Price = 150, Amount = 2, ResultSum = 300, TaxPercent = 20,
                        AssignedModifiers = new[] { new ModifierItem { Product = new Product { Name = "Сироп" }, Price = 30, ResultSum = 60, TaxPercent = 20 } },
                    },
                    new ServiceItem { Service = new Product { Name = "Доставка" }, Price = 100, ResultSum = 100, TaxPercent = 10 },
                },
                Payments = new[] { new PaymentItem { Type = card, Sum = 460 } },
            };
            front.CloseOrder(first);
            // The uuid is read from the order's ExternalData under the order id as a string.
            Console.WriteLine($"Order 1 closed: ATOL took {Describe(atol, 0)}; uuid kept on the order: {first.ExternalData[first.Id.ToString()]}");

            var second = new Order
            {
                Items = new[] { new ProductItem { Product = new Product { Name = "Чай", Price = 90 }, Price = 90, ResultSum = 90, TaxPercent = 20 } },
                Payments = new[] { new PaymentItem { Type = card, Sum = 90 } },
            };
            front.CloseOrder(second);
            front.StornOrder(second);
            // Indexes 1 and 2 assume order 1 produced exactly one request; Describe gives
            // "nothing" for any that did not arrive.
            Console.WriteLine($"Order 2 closed and storned: ATOL took {Describe(atol, 1)}, then {Describe(atol, 2)}");

            front.PressClosedOrderButton(first);
            Console.WriteLine($"Print button pressed for order 1, printed:\n{string.Join("\n", front.Printed)}");

            plugin.Dispose();
            // Adding both button counts shows whether Dispose removed every button.
            Console.WriteLine($"Plug-in stopped; buttons left: {front.ClosedOrderButtons.Count + front.PluginsMenuButtons.Count}");
            Console.WriteLine($"Messages shown by iikoFront:\n  {string.Join("\n  ", front.Messages)}");
        }
    }

    /// <summary>
    /// Summarises the request the server recorded at the given index by its operation, external_id,
    /// item count and total. An index past the end gives "nothing" instead of throwing.
    /// </summary>
    private static string Describe(AtolOnlineServer atol, int index)
    {
        if (atol.Received.Count <= index)
            return "nothing";
        var (operation, receipt) = atol.Received[index];
        return $"{operation} {receipt["external_id"]} with {((Newtonsoft.Json.Linq.JArray)receipt["receipt"]["items"]).Count} items, total {receipt["receipt"]["total"]}";
    }
}
