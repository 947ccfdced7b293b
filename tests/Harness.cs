/*
 * Sets up one test's world: an ATOL Online fake on a free loopback port, an in-memory iikoFront
 * with its own temporary data folder and PIN, and the plug-in's settings written as JSON to
 * ConfigPathHelper.GetPath(). Start then creates the plug-in's EntryPoint in that world and Stop
 * disposes it. Dispose tears down the plug-in, the server and the data folder, in that order. The
 * ATOL_BASE_URL variable, the PluginContext properties and the settings path are shared by the
 * whole process, so the assembly attribute below turns off parallel test runs.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using AtolOnline;
using Newtonsoft.Json;
using Plugin;
using Plugin.App.Helpers;
using Plugin.App.Models;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Plugin.Tests
{
    /// <summary>iikoFront, its ATOL Online account and the plug-in's settings file, as a test starts them.</summary>
    public sealed class Harness : IDisposable
    {
        public const string Login = "login", Password = "password", Group = "group";

        public Harness(Action<Config> configure = null, string atolGroup = Group, string version = "7.9.0.0")
        {
            Atol = StartAtol(atolGroup);
            Front = new FrontStandIn(version, Path.Combine(Path.GetTempPath(), "atol-plugin-tests", Guid.NewGuid().ToString("N"))) { UserPin = "1111" };
            Front.PaymentTypes.Add(Card);
            Front.PaymentTypes.Add(Cash);
            var config = new Config { IsEnabled = true, Login = Login, Pwd = Password, GroupCode = Group, Inn = "7700000000", ActivePaymentTypes = { Card.Name }, IikoUserPin = Front.UserPin };
            configure?.Invoke(config);
            var path = ConfigPathHelper.GetPath();
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(config));
        }

        public AtolOnlineServer Atol { get; private set; }
        public FrontStandIn Front { get; }
        public EntryPoint Plugin { get; private set; }
        public PaymentType Card { get; } = new PaymentType { Name = "Банковская карта", Kind = PaymentTypeKind.Card };
        public PaymentType Cash { get; } = new PaymentType { Name = "Наличные", Kind = PaymentTypeKind.Cash };

        /// <summary>
        /// EntryPoint is built only here, after the settings file exists; tests call Stop before
        /// starting again.
        /// </summary>
        public EntryPoint Start() => Plugin = new EntryPoint();

        public void Stop()
        {
            // Null-conditional, so Stop works when the plug-in never started or is already
            // stopped; Dispose relies on that.
            Plugin?.Dispose();
            Plugin = null;
        }

        public void RestartAtol(string atolGroup)
        {
            // The new server gets a fresh port and overwrites ATOL_BASE_URL, and what the old one
            // had received is gone with it.
            Atol.Dispose();
            Atol = StartAtol(atolGroup);
        }

        /// <summary>An order of a product priced below its menu price, with a modifier (360, VAT 20%), and a service (100, VAT 10%).</summary>
        public Order NewOrder(decimal paid = 460, PaymentType type = null) => new Order
        {
            Items = new IOrderItem[]
            {
                new ProductItem
                {
                    // Two coffees at 150 each, not the menu price of 170, give ResultSum 300. The
                    // syrup is 30 per coffee, so 60. With the 100 service the order totals 460,
                    // the default payment, and the tests expect 150 as the receipt price.
                    Product = new Product { Name = "Кофе", Price = 170 }, Price = 150, Amount = 2, ResultSum = 300, TaxPercent = 20,
                    AssignedModifiers = new[] { new ModifierItem { Product = new Product { Name = "Сироп" }, Price = 30, ResultSum = 60, TaxPercent = 20 } },
                },
                new ServiceItem { Service = new Product { Name = "Доставка" }, Price = 100, ResultSum = 100, TaxPercent = 10 },
            },
            Payments = new[] { new PaymentItem { Type = type ?? Card, Sum = paid } },
        };

        /// <summary>
        /// Reads the JSON that the plug-in stored under the order's id as key; gives null when
        /// nothing was stored.
        /// </summary>
        public static OrderExternalData ExternalData(Order order) =>
            order.ExternalData.TryGetValue(order.Id.ToString(), out var json) ? JsonConvert.DeserializeObject<OrderExternalData>(json) : null;

        private static AtolOnlineServer StartAtol(string group)
        {
            // Binding to port 0 lets the OS pick a free port, which is released again before the
            // server takes it. The server's BaseUrl then goes into ATOL_BASE_URL for the whole
            // process.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var atol = new AtolOnlineServer(port, Login, Password, group);
            Environment.SetEnvironmentVariable("ATOL_BASE_URL", atol.BaseUrl);
            return atol;
        }

        public void Dispose()
        {
            // The plug-in is stopped before the server goes away; the settings file stays, and the
            // next Harness overwrites it.
            Stop();
            Atol.Dispose();
            Directory.Delete(Front.DataFolder, true);
        }
    }
}
