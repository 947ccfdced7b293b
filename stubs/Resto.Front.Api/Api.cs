// Stand-in for the iikoFront API (Resto.Front.Api), which can't be had here: the types that the plug-in
// uses, with only the members it calls. FrontStandIn.cs beside it plays iikoFront itself.
using System;
using System.Collections.Generic;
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
    public interface IFrontPlugin : IDisposable
    {
    }

    public static class PluginContext
    {
        public static ILog Log { get; set; }
        public static IOperationService Operations { get; set; }
        public static INotificationService Notifications { get; set; }
        public static IPluginIntegrationService Integration { get; set; }
        public static IServiceProvider Services { get; set; }
    }

    public interface ILog
    {
        void Debug(string message, Exception exception = null);
        void Info(string message, Exception exception = null);
        void Warn(string message, Exception exception = null);
        void Error(string message, Exception exception = null);
    }

    public interface ILicensingService
    {
    }

    public interface IOperationService
    {
        IEnumerable<IOrder> GetOrders(bool includeDeleted, bool includeDeliveryOrders);
        IOrder GetOrderById(Guid orderId);
        IClient GetClientById(Guid clientId);
        IRestaurant GetHostRestaurant();
        IEnumerable<IPaymentType> GetPaymentTypes();
        ICredentials AuthenticateByPin(string pin);
        IEditSession CreateEditSession();
        void SubmitChanges(ICredentials credentials, IEditSession editSession);
        string TryGetOrderExternalDataByKey(IOrder order, string key);
        void AddErrorMessage(string message, string title, TimeSpan? displayDuration = null);
        void AddNotificationMessage(string message, string title);
        IPrinterRef TryGetDocumentPrinter(IRestaurantSection section, bool isBillPrinter);
        void Print(IPrinterRef printer, Document document, bool throwOnError);
    }

    public interface IEditSession
    {
        void AddOrderExternalData(string key, string value, bool isPublic, IOrder order);
    }

    public interface INotificationService
    {
        IObservable<EntityChangedEventArgs<IOrder>> OrderChanged { get; }
        IObservable<(IOrder order, Guid storningBy, IUser user)> OrderStorned { get; }
    }

    public interface IPluginIntegrationService
    {
        string GetApplicationVersion();
        string GetDataStorageDirectoryPath();
        IDisposable AddButtonToClosedOrderScreen(string caption, Action<IOrder> callback);
        IDisposable AddButtonToPluginsMenu(string caption, Action<IViewManager> callback);
    }
}

namespace Resto.Front.Api.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId)
        {
            ModuleId = moduleId;
        }

        public int ModuleId { get; }
    }
}

namespace Resto.Front.Api.UI
{
    public interface IViewManager
    {
        void ShowOkPopup(string title, string message);
        string ShowKeyboard(string title, string initialText);
    }
}

namespace Resto.Front.Api.Data.Common
{
    public class EntityChangedEventArgs<T>
    {
        public EntityChangedEventArgs(T entity)
        {
            Entity = entity;
        }

        public T Entity { get; }
    }
}

namespace Resto.Front.Api.Data.Security
{
    public interface ICredentials
    {
    }

    public interface IUser
    {
    }
}

namespace Resto.Front.Api.Data.Print
{
    public class Document
    {
        public XElement Markup { get; set; }
    }
}

namespace Resto.Front.Api.Data.Organization
{
    public interface IRestaurant
    {
        string Name { get; }
        string TaxId { get; }
    }
}

namespace Resto.Front.Api.Data.Organization.Sections
{
    public interface IRestaurantSection
    {
    }

    public interface IPrinterRef
    {
    }
}

namespace Resto.Front.Api.Data.Brd
{
    public interface IEmail
    {
        string Value { get; }
    }

    public interface IClient
    {
        IEnumerable<IEmail> Emails { get; }
    }
}

namespace Resto.Front.Api.Data.Assortment
{
    public interface IProduct
    {
        string Name { get; }
        decimal Price { get; }
        string MeasuringUnitName { get; }
    }
}

namespace Resto.Front.Api.Data.Payments
{
    public enum PaymentTypeKind
    {
        Cash,
        Card,
        Credit,
        Preliminary,
        Writeoff
    }

    public interface IPaymentType
    {
        string Name { get; }
        PaymentTypeKind Kind { get; }
    }

    public interface IPaymentItem
    {
        IPaymentType Type { get; }
        decimal Sum { get; }
    }
}

namespace Resto.Front.Api.Data.Orders
{
    public enum OrderStatus
    {
        New,
        Bill,
        Closed,
        Deleted
    }

    public interface IOrder
    {
        Guid Id { get; }
        OrderStatus Status { get; }
        IEnumerable<IOrderItem> Items { get; }
        IEnumerable<IPaymentItem> Payments { get; }
        IEnumerable<Guid> CustomerIds { get; }
    }

    public interface IDeliveryOrder : IOrder
    {
    }

    public interface IOrderItem
    {
        decimal ResultSum { get; }
        decimal? TaxPercent { get; }
    }

    public interface IOrderProductItem : IOrderItem
    {
        IProduct Product { get; }
        decimal Price { get; }
        decimal Amount { get; }
        IEnumerable<IOrderModifierItem> AssignedModifiers { get; }
    }

    public interface IOrderModifierItem : IOrderItem
    {
        IProduct Product { get; }
        decimal Price { get; }
    }

    public interface IOrderServiceItem : IOrderItem
    {
        IProduct Service { get; }
        decimal Price { get; }
    }

    public interface IOrderCompoundItemComponent : IOrderItem
    {
        IProduct Product { get; }
        decimal Price { get; }
    }

    public interface IOrderCompoundItem : IOrderItem
    {
        decimal Amount { get; }
        IOrderCompoundItemComponent PrimaryComponent { get; }
        IOrderCompoundItemComponent SecondaryComponent { get; }
        IEnumerable<IOrderModifierItem> CommonModifiers { get; }
    }
}
