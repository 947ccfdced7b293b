// Stand-in for iikoFront itself, which can't be had here: a plain in-memory host that fills
// Resto.Front.Api.PluginContext. It keeps orders, payment types and clients, raises the two order
// notifications, keeps the plug-in's buttons with a way to press the closed-order one, and keeps printed
// documents and messages for reading, writes its log to iikoFront.log in its data folder, and
// AuthenticateByPin is a plain sign-in stand-in that knows one user, by UserPin.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Subjects;
using System.Xml.Linq;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Organization.Sections;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Print;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    public sealed class FrontStandIn : IOperationService, INotificationService, IPluginIntegrationService, ILog, IPrinterRef
    {
        private readonly Subject<EntityChangedEventArgs<IOrder>> orderChanged = new Subject<EntityChangedEventArgs<IOrder>>();
        private readonly Subject<(IOrder, Guid, IUser)> orderStorned = new Subject<(IOrder, Guid, IUser)>();
        private readonly object logLock = new object();

        public FrontStandIn(string version, string dataFolder)
        {
            Version = version;
            DataFolder = dataFolder;
            Directory.CreateDirectory(dataFolder);
            PluginContext.Log = this;
            PluginContext.Operations = this;
            PluginContext.Notifications = this;
            PluginContext.Integration = this;
        }

        public string Version { get; }
        public string DataFolder { get; }
        public string UserPin { get; set; }
        public Restaurant Restaurant { get; } = new Restaurant();
        public List<Order> Orders { get; } = new List<Order>();
        public List<IPaymentType> PaymentTypes { get; } = new List<IPaymentType>();
        public List<Client> Clients { get; } = new List<Client>();
        public Dictionary<string, Action<IOrder>> ClosedOrderButtons { get; } = new Dictionary<string, Action<IOrder>>();
        public Dictionary<string, Action<IViewManager>> PluginsMenuButtons { get; } = new Dictionary<string, Action<IViewManager>>();
        public List<XElement> Printed { get; } = new List<XElement>();
        public List<string> Messages { get; } = new List<string>();

        public void CloseOrder(Order order)
        {
            if (!Orders.Contains(order))
                Orders.Add(order);
            order.Status = OrderStatus.Closed;
            orderChanged.OnNext(new EntityChangedEventArgs<IOrder>(order));
        }

        public void StornOrder(Order order)
        {
            order.Status = OrderStatus.Deleted;
            orderStorned.OnNext((order, Guid.NewGuid(), null));
        }

        public void PressClosedOrderButton(Order order) => ClosedOrderButtons.Values.Single()(order);

        public IObservable<EntityChangedEventArgs<IOrder>> OrderChanged => orderChanged;
        public IObservable<(IOrder order, Guid storningBy, IUser user)> OrderStorned => orderStorned;

        public string GetApplicationVersion() => Version;
        public string GetDataStorageDirectoryPath() => DataFolder;

        public IDisposable AddButtonToClosedOrderScreen(string caption, Action<IOrder> callback) => AddButton(ClosedOrderButtons, caption, callback);
        public IDisposable AddButtonToPluginsMenu(string caption, Action<IViewManager> callback) => AddButton(PluginsMenuButtons, caption, callback);

        private static IDisposable AddButton<T>(Dictionary<string, T> buttons, string caption, T callback)
        {
            buttons.Add(caption, callback);
            return System.Reactive.Disposables.Disposable.Create(() => buttons.Remove(caption));
        }

        public IEnumerable<IOrder> GetOrders(bool includeDeleted, bool includeDeliveryOrders) =>
            Orders.Where(o => (includeDeleted || o.Status != OrderStatus.Deleted) && (includeDeliveryOrders || !(o is IDeliveryOrder)));

        public IOrder GetOrderById(Guid orderId) => Orders.Single(o => o.Id == orderId);
        public IClient GetClientById(Guid clientId) => Clients.Single(c => c.Id == clientId);
        public IRestaurant GetHostRestaurant() => Restaurant;
        public IEnumerable<IPaymentType> GetPaymentTypes() => PaymentTypes;
        public ICredentials AuthenticateByPin(string pin) =>
            pin == UserPin ? new Credentials { Pin = pin } : throw new UnauthorizedAccessException("Unknown PIN");
        public IEditSession CreateEditSession() => new EditSession();

        public void SubmitChanges(ICredentials credentials, IEditSession editSession)
        {
            if (!(credentials is Credentials))
                throw new UnauthorizedAccessException("No credentials");
            ((EditSession)editSession).Changes.ForEach(change => change());
        }

        public string TryGetOrderExternalDataByKey(IOrder order, string key) =>
            ((Order)order).ExternalData.TryGetValue(key, out var value) ? value : null;

        /// <summary>
        /// The display time is ignored and both kinds of message are only added to Messages as
        /// "title: message", whereas iikoFront shows them on its screen.
        /// </summary>
        public void AddErrorMessage(string message, string title, TimeSpan? displayDuration = null) => Messages.Add($"{title}: {message}");
        public void AddNotificationMessage(string message, string title) => Messages.Add($"{title}: {message}");

        public IPrinterRef TryGetDocumentPrinter(IRestaurantSection section, bool isBillPrinter) => this;
        /// <summary>
        /// Records the markup in Printed and ignores the printer and throwOnError, whereas
        /// iikoFront sends the document to a printer.
        /// </summary>
        public void Print(IPrinterRef printer, Document document, bool throwOnError) => Printed.Add(document.Markup);

        public void Debug(string message, Exception exception = null) => Write("DEBUG", message, exception);
        public void Info(string message, Exception exception = null) => Write("INFO", message, exception);
        public void Warn(string message, Exception exception = null) => Write("WARN", message, exception);
        public void Error(string message, Exception exception = null) => Write("ERROR", message, exception);

        private void Write(string level, string message, Exception exception)
        {
            lock (logLock)
                File.AppendAllText(Path.Combine(DataFolder, "iikoFront.log"), $"{DateTime.Now:O} {level} {message} {exception}{Environment.NewLine}");
        }

        private class Credentials : ICredentials
        {
            public string Pin { get; set; }
        }

        private class EditSession : IEditSession
        {
            public List<Action> Changes { get; } = new List<Action>();

            public void AddOrderExternalData(string key, string value, bool isPublic, IOrder order) =>
                Changes.Add(() => ((Order)order).ExternalData[key] = value);
        }
    }

    public class Restaurant : IRestaurant
    {
        public string Name { get; set; }
        public string TaxId { get; set; }
    }

    public class Client : IClient
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public IEnumerable<IEmail> Emails { get; set; } = new List<IEmail>();
    }

    public class Email : IEmail
    {
        public string Value { get; set; }
    }

    public class PaymentType : IPaymentType
    {
        public string Name { get; set; }
        public PaymentTypeKind Kind { get; set; }
    }

    public class PaymentItem : IPaymentItem
    {
        public IPaymentType Type { get; set; }
        public decimal Sum { get; set; }
    }

    public class Product : IProduct
    {
        public string Name { get; set; }
        public decimal Price { get; set; }
        public string MeasuringUnitName { get; set; } = "шт";
    }

    public class Order : IOrder
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public OrderStatus Status { get; set; }
        public IEnumerable<IOrderItem> Items { get; set; } = new List<IOrderItem>();
        public IEnumerable<IPaymentItem> Payments { get; set; } = new List<IPaymentItem>();
        public IEnumerable<Guid> CustomerIds { get; set; } = new List<Guid>();
        public Dictionary<string, string> ExternalData { get; } = new Dictionary<string, string>();
    }

    public class ModifierItem : IOrderModifierItem
    {
        public IProduct Product { get; set; }
        public decimal Price { get; set; }
        public decimal ResultSum { get; set; }
        public decimal? TaxPercent { get; set; }
    }

    public class ProductItem : ModifierItem, IOrderProductItem
    {
        public decimal Amount { get; set; } = 1;
        public IEnumerable<IOrderModifierItem> AssignedModifiers { get; set; } = new List<IOrderModifierItem>();
    }

    public class ServiceItem : IOrderServiceItem
    {
        public IProduct Service { get; set; }
        public decimal Price { get; set; }
        public decimal ResultSum { get; set; }
        public decimal? TaxPercent { get; set; }
    }
}
