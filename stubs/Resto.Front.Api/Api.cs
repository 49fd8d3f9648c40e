// Stand-in for the front's plug-in API (Resto.Front.Api), which is not published: only the
// members that the plug-in calls. InMemoryFront.cs holds a small front that implements it.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Users;
using Resto.Front.Api.Editors;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    public interface IFrontPlugin : IDisposable { }

    public interface IReceiptPrinter { }

    /// <summary>
    /// The front's services as the front hands them to its plug-ins.
    /// </summary>
    public static class PluginContext
    {
        private static IOperationService operations;
        private static INotificationService notifications;
        private static IIntegrationService integration;

        public static IOperationService Operations => operations ?? throw NoFront();

        public static INotificationService Notifications => notifications ?? throw NoFront();

        public static IIntegrationService Integration => integration ?? throw NoFront();

        /// <summary>
        /// Called by the front before it creates the plug-in; nulls leave it unset again.
        /// </summary>
        public static void Initialize(IOperationService operationService, INotificationService notificationService, IIntegrationService integrationService)
        {
            operations = operationService;
            notifications = notificationService;
            integration = integrationService;
        }

        private static Exception NoFront() => new InvalidOperationException("The plug-in context is not set by a front");
    }

    public interface IOperationService
    {
        IReadOnlyList<IOrder> GetOrders();

        IOrder GetOrderById(Guid orderId);

        IProduct GetProductById(Guid productId);

        IReadOnlyList<IPaymentType> GetPaymentTypes();

        ITerminalsGroup GetHostTerminalsGroup();

        /// <summary>
        /// Null when no user has this pin.
        /// </summary>
        ICredentials AuthenticateByPin(string pin);

        IEditSession CreateEditSession();

        void SubmitChanges(ICredentials credentials, IEditSession editSession);

        void AddErrorMessage(string message, string title, TimeSpan? showTime = null);

        void AddNotificationMessage(string message, string title);
    }

    public interface INotificationService
    {
        IObservable<Data.Common.EntityChangedEventArgs<IOrder>> OrderChanged { get; }

        IObservable<Data.Common.EntityChangedEventArgs<IDeliveryOrder>> DeliveryOrderChanged { get; }

        IDisposable SubscribeOnCafeSessionOpening(Action<IReceiptPrinter, IViewManager> handler);

        IDisposable SubscribeOnCafeSessionClosing(Action<IReceiptPrinter, IViewManager> handler);

        IDisposable SubscribeOnNavigatingToPaymentScreen(Action<IOrder, IPointOfSale, IOperationService, IViewManager> handler);

        /// <summary>
        /// A handler that throws OperationCanceledException stops the deletion.
        /// </summary>
        IDisposable SubscribeOnBeforeDeleteOrder(Action<IOrder, IViewManager> handler);
    }

    public interface IIntegrationService
    {
        IDisposable AddButton(Button button);

        string GetConfigsDirectoryPath();

        IDisposable RegisterPaymentProcessor(IPaymentProcessor processor);

        IDisposable RegisterChequeTaskProcessor(IChequeTaskProcessor processor);
    }

    /// <summary>
    /// Serves the payment type whose name is PaymentSystemKey; throwing
    /// PaymentActionFailedException refuses the payment.
    /// </summary>
    public interface IPaymentProcessor
    {
        string PaymentSystemKey { get; }

        void Pay(decimal sum, IOrder order);

        void ReturnPayment(decimal sum, IOrder order);
    }

    /// <summary>
    /// Gives lines that the front prints at the end of an order's cheque.
    /// </summary>
    public interface IChequeTaskProcessor
    {
        IEnumerable<string> GetChequeLines(IOrder order);
    }
}

namespace Resto.Front.Api.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId) => ModuleId = moduleId;

        public int ModuleId { get; }
    }
}

namespace Resto.Front.Api.Exceptions
{
    public class EntityNotFoundException : Exception
    {
        public EntityNotFoundException(string message) : base(message) { }
    }

    public class PaymentActionFailedException : Exception
    {
        public PaymentActionFailedException(string message) : base(message) { }
    }
}

namespace Resto.Front.Api.UI
{
    public interface IViewManager
    {
        /// <summary>
        /// Null when the keyboard is closed without input.
        /// </summary>
        string ShowKeyboard(string title, string initialText, bool isMultiline, int maxLength, bool isPassword = false);

        void ShowErrorPopup(string message);
    }

    public class Button
    {
        public Button(string caption, Action<IViewManager, IReceiptPrinter> callback)
        {
            Caption = caption;
            Callback = callback;
        }

        public string Caption { get; }

        public Action<IViewManager, IReceiptPrinter> Callback { get; }
    }
}

namespace Resto.Front.Api.Editors
{
    /// <summary>
    /// Changes collected here reach the orders only on SubmitChanges.
    /// </summary>
    public interface IEditSession
    {
        IOrderProductItem AddOrderProductItem(decimal amount, IProduct product, IOrder order);

        void ChangeOrderItemPrice(decimal price, IOrderProductItem item, IOrder order);

        void ChangeOrderItemComment(string comment, IOrderProductItem item, IOrder order);

        void DeleteOrderItem(IOrderProductItem item, IOrder order);

        IPaymentItem AddPaymentItem(decimal sum, IPaymentType paymentType, IOrder order);

        void DeletePaymentItem(IPaymentItem item, IOrder order);
    }
}

namespace Resto.Front.Api.Data.Common
{
    public enum EntityEventType { Created, Updated, Removed }

    public class EntityChangedEventArgs<T>
    {
        public EntityChangedEventArgs(T entity, EntityEventType eventType)
        {
            Entity = entity;
            EventType = eventType;
        }

        public T Entity { get; }

        public EntityEventType EventType { get; }
    }
}

namespace Resto.Front.Api.Data.Assortment
{
    public interface IProduct
    {
        Guid Id { get; }

        string Name { get; }

        decimal Price { get; }
    }
}

namespace Resto.Front.Api.Data.Organization
{
    public interface ITerminalsGroup
    {
        Guid Id { get; }
    }

    public interface IPointOfSale { }
}

namespace Resto.Front.Api.Data.Users
{
    public interface ICredentials { }
}

namespace Resto.Front.Api.Data.Payments
{
    public interface IPaymentType
    {
        string Name { get; }

        bool IsCombinable { get; }

        bool IsEnabled { get; }

        bool IsHidden { get; }
    }
}

namespace Resto.Front.Api.Data.Brd
{
    public interface IClient
    {
        IReadOnlyList<IPhone> Phones { get; }
    }

    public interface IPhone
    {
        string Value { get; }

        bool IsMain { get; }
    }
}

namespace Resto.Front.Api.Data.Orders
{
    public enum OrderStatus { New, Closed, Deleted }

    public interface IOrder
    {
        Guid Id { get; }

        int Number { get; }

        OrderStatus Status { get; }

        /// <summary>
        /// The sum of the items; payments do not lower it.
        /// </summary>
        decimal ResultSum { get; }

        IReadOnlyList<IOrderProductItem> Items { get; }

        IReadOnlyList<IPaymentItem> Payments { get; }
    }

    public interface IDeliveryOrder : IOrder
    {
        Guid DeliveryId { get; }

        string OriginName { get; }

        Data.Brd.IClient Client { get; }
    }

    public interface IOrderProductItem
    {
        Guid Id { get; }

        IProduct Product { get; }

        decimal Amount { get; }

        decimal Price { get; }

        string Comment { get; }
    }

    public interface IPaymentItem
    {
        Guid Id { get; }

        IPaymentType Type { get; }

        decimal Sum { get; }
    }
}
