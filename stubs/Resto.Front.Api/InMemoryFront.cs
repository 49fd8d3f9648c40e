// Stand-in for the front program itself: a small in-memory front that implements the plug-in API
// (orders, products, payment types, edit sessions applied on SubmitChanges, notifications that can
// be raised, buttons, keyboard answers, messages), for the example and the tests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Users;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    public class InMemoryFront : IOperationService, INotificationService, IIntegrationService, IViewManager, ITerminalsGroup, IReceiptPrinter, IPointOfSale
    {
        private readonly List<Order> orders = new List<Order>();
        private readonly List<Product> products = new List<Product>();
        private readonly List<PaymentType> paymentTypes = new List<PaymentType>();
        private readonly Dictionary<string, ICredentials> users = new Dictionary<string, ICredentials>();
        private readonly Subject<EntityChangedEventArgs<IOrder>> orderChanged = new Subject<EntityChangedEventArgs<IOrder>>();
        private readonly Subject<EntityChangedEventArgs<IDeliveryOrder>> deliveryOrderChanged = new Subject<EntityChangedEventArgs<IDeliveryOrder>>();
        private readonly List<Action<IReceiptPrinter, IViewManager>> sessionOpening = new List<Action<IReceiptPrinter, IViewManager>>();
        private readonly List<Action<IReceiptPrinter, IViewManager>> sessionClosing = new List<Action<IReceiptPrinter, IViewManager>>();
        private readonly List<Action<IOrder, IPointOfSale, IOperationService, IViewManager>> paymentScreen = new List<Action<IOrder, IPointOfSale, IOperationService, IViewManager>>();
        private readonly List<Action<IOrder, IViewManager>> beforeDeleteOrder = new List<Action<IOrder, IViewManager>>();
        private readonly List<IPaymentProcessor> paymentProcessors = new List<IPaymentProcessor>();
        private readonly List<IChequeTaskProcessor> chequeProcessors = new List<IChequeTaskProcessor>();

        public InMemoryFront(string configsDirectory)
        {
            ConfigsDirectory = configsDirectory;
        }

        public Guid Id { get; } = Guid.NewGuid();

        public string ConfigsDirectory { get; }

        public List<Button> Buttons { get; } = new List<Button>();

        /// <summary>
        /// What the cashier types, in order; an empty queue closes the keyboard without input.
        /// </summary>
        public Queue<string> KeyboardAnswers { get; } = new Queue<string>();

        public List<string> ErrorMessages { get; } = new List<string>();

        public List<string> NotificationMessages { get; } = new List<string>();

        public List<string> ErrorPopups { get; } = new List<string>();

        #region The front's own set-up and actions

        public IProduct AddProduct(Guid id, string name, decimal price)
        {
            var product = new Product { Id = id, Name = name, Price = price };
            products.Add(product);
            return product;
        }

        public IPaymentType AddPaymentType(string name)
        {
            var paymentType = new PaymentType { Name = name };
            paymentTypes.Add(paymentType);
            return paymentType;
        }

        public void AddUser(string pin) => users[pin] = new Credentials();

        public IOrder CreateOrder(params (IProduct Product, decimal Amount)[] items)
        {
            var order = AddOrder(new Order(), items);
            orderChanged.OnNext(new EntityChangedEventArgs<IOrder>(order, EntityEventType.Created));
            return order;
        }

        /// <summary>
        /// A delivery that comes in from a delivery source; phone is the client's main phone.
        /// </summary>
        public IDeliveryOrder CreateDelivery(Guid deliveryId, string originName, string phone, params (IProduct Product, decimal Amount)[] items)
        {
            var client = phone == null ? null : new Client { Phones = new[] { new Phone { Value = phone, IsMain = true } } };
            var delivery = AddOrder(new DeliveryOrder { DeliveryId = deliveryId, OriginName = originName, Client = client }, items);
            RaiseChanged(delivery, EntityEventType.Created);
            return delivery;
        }

        /// <summary>
        /// Raises the change notifications of an order that the cashier edited.
        /// </summary>
        public void ChangeOrder(IOrder order) => RaiseChanged((Order)order, EntityEventType.Updated);

        public void CloseOrder(IOrder order)
        {
            ((Order)order).Status = OrderStatus.Closed;
            RaiseChanged((Order)order, EntityEventType.Updated);
        }

        /// <summary>
        /// False when a plug-in stopped the deletion.
        /// </summary>
        public bool DeleteOrder(IOrder order)
        {
            try
            {
                beforeDeleteOrder.ToList().ForEach(handler => handler(order, this));
            }
            catch (OperationCanceledException)
            {
                return false;
            }
            ((Order)order).Status = OrderStatus.Deleted;
            RaiseChanged((Order)order, EntityEventType.Removed);
            return true;
        }

        public void OpenCafeSession() => sessionOpening.ToList().ForEach(handler => handler(this, this));

        public void CloseCafeSession() => sessionClosing.ToList().ForEach(handler => handler(this, this));

        public void NavigateToPaymentScreen(IOrder order) => paymentScreen.ToList().ForEach(handler => handler(order, this, this, this));

        public void PressButton(string caption) => Buttons.Single(button => button.Caption == caption).Callback(this, this);

        /// <summary>
        /// Pays with the named payment type; its processor, if one is registered, may refuse.
        /// </summary>
        public void Pay(IOrder order, string paymentTypeName, decimal sum)
        {
            paymentProcessors.FirstOrDefault(processor => processor.PaymentSystemKey == paymentTypeName)?.Pay(sum, order);
            ((Order)order).PaymentItems.Add(new PaymentItem { Type = paymentTypes.Single(type => type.Name == paymentTypeName), Sum = sum });
        }

        public void ReturnPayment(IOrder order, string paymentTypeName)
        {
            var payment = ((Order)order).PaymentItems.First(item => item.Type.Name == paymentTypeName);
            paymentProcessors.FirstOrDefault(processor => processor.PaymentSystemKey == paymentTypeName)?.ReturnPayment(payment.Sum, order);
            ((Order)order).PaymentItems.Remove(payment);
        }

        public List<string> PrintCheque(IOrder order) =>
            order.Items.Select(item => $"{item.Product.Name} {item.Amount} x {item.Price}")
                .Concat(chequeProcessors.SelectMany(processor => processor.GetChequeLines(order)))
                .ToList();

        private T AddOrder<T>(T order, (IProduct Product, decimal Amount)[] items) where T : Order
        {
            order.Number = orders.Count + 1;
            order.OrderItems.AddRange(items.Select(item => new OrderProductItem { Product = item.Product, Amount = item.Amount, Price = item.Product.Price }));
            orders.Add(order);
            return order;
        }

        private void RaiseChanged(Order order, EntityEventType eventType)
        {
            orderChanged.OnNext(new EntityChangedEventArgs<IOrder>(order, eventType));
            if (order is DeliveryOrder delivery)
                deliveryOrderChanged.OnNext(new EntityChangedEventArgs<IDeliveryOrder>(delivery, eventType));
        }

        private static IDisposable Register<T>(List<T> list, T item)
        {
            list.Add(item);
            return Disposable.Create(() => list.Remove(item));
        }

        #endregion

        #region IOperationService

        public IReadOnlyList<IOrder> GetOrders() => orders;

        public IOrder GetOrderById(Guid orderId) =>
            orders.FirstOrDefault(order => order.Id == orderId) ?? throw new EntityNotFoundException($"Order {orderId} not found");

        public IProduct GetProductById(Guid productId) =>
            products.FirstOrDefault(product => product.Id == productId) ?? throw new EntityNotFoundException($"Product {productId} not found");

        public IReadOnlyList<IPaymentType> GetPaymentTypes() => paymentTypes;

        public ITerminalsGroup GetHostTerminalsGroup() => this;

        public ICredentials AuthenticateByPin(string pin) => users.TryGetValue(pin, out var credentials) ? credentials : null;

        public IEditSession CreateEditSession() => new EditSession();

        public void SubmitChanges(ICredentials credentials, IEditSession editSession)
        {
            if (credentials == null || !users.ContainsValue(credentials))
                throw new InvalidOperationException("Changes need the credentials of a front user");
            var session = (EditSession)editSession;
            session.Changes.ForEach(change => change());
            session.Changes.Clear();
            foreach (var order in session.Orders.Distinct())
                RaiseChanged(order, EntityEventType.Updated);
        }

        /// <summary>
        /// Only the message text is kept here; title and showTime are dropped, where the front
        /// shows the message to the cashier.
        /// </summary>
        public void AddErrorMessage(string message, string title, TimeSpan? showTime = null) => ErrorMessages.Add(message);

        public void AddNotificationMessage(string message, string title) => NotificationMessages.Add(message);

        #endregion

        #region INotificationService

        public IObservable<EntityChangedEventArgs<IOrder>> OrderChanged => orderChanged;

        public IObservable<EntityChangedEventArgs<IDeliveryOrder>> DeliveryOrderChanged => deliveryOrderChanged;

        public IDisposable SubscribeOnCafeSessionOpening(Action<IReceiptPrinter, IViewManager> handler) => Register(sessionOpening, handler);

        public IDisposable SubscribeOnCafeSessionClosing(Action<IReceiptPrinter, IViewManager> handler) => Register(sessionClosing, handler);

        public IDisposable SubscribeOnNavigatingToPaymentScreen(Action<IOrder, IPointOfSale, IOperationService, IViewManager> handler) => Register(paymentScreen, handler);

        public IDisposable SubscribeOnBeforeDeleteOrder(Action<IOrder, IViewManager> handler) => Register(beforeDeleteOrder, handler);

        #endregion

        #region IIntegrationService

        public IDisposable AddButton(Button button) => Register(Buttons, button);

        public string GetConfigsDirectoryPath() => ConfigsDirectory;

        public IDisposable RegisterPaymentProcessor(IPaymentProcessor processor) => Register(paymentProcessors, processor);

        public IDisposable RegisterChequeTaskProcessor(IChequeTaskProcessor processor) => Register(chequeProcessors, processor);

        #endregion

        #region IViewManager

        /// <summary>
        /// Title, initial text, multiline, length limit and password flag are ignored here, and the
        /// answer is the next queued string of any length; the front instead shows a keyboard built
        /// from these arguments.
        /// </summary>
        public string ShowKeyboard(string title, string initialText, bool isMultiline, int maxLength, bool isPassword = false) =>
            KeyboardAnswers.Count == 0 ? null : KeyboardAnswers.Dequeue();

        public void ShowErrorPopup(string message) => ErrorPopups.Add(message);

        #endregion

        private class Credentials : ICredentials { }

        private class Product : IProduct
        {
            public Guid Id { get; set; }
            public string Name { get; set; }
            public decimal Price { get; set; }
        }

        private class PaymentType : IPaymentType
        {
            public string Name { get; set; }
            /// <summary>
            /// Every payment type here is fixed as combinable, enabled and not hidden, whereas in
            /// the front these flags come from each type's settings.
            /// </summary>
            public bool IsCombinable => true;
            public bool IsEnabled => true;
            public bool IsHidden => false;
        }

        private class Client : IClient
        {
            public IReadOnlyList<IPhone> Phones { get; set; }
        }

        private class Phone : IPhone
        {
            public string Value { get; set; }
            public bool IsMain { get; set; }
        }

        private class Order : IOrder
        {
            public Guid Id { get; } = Guid.NewGuid();
            public int Number { get; set; }
            public OrderStatus Status { get; set; }
            public decimal ResultSum => OrderItems.Sum(item => item.Price * item.Amount);
            public List<OrderProductItem> OrderItems { get; } = new List<OrderProductItem>();
            public List<PaymentItem> PaymentItems { get; } = new List<PaymentItem>();
            public IReadOnlyList<IOrderProductItem> Items => OrderItems;
            public IReadOnlyList<IPaymentItem> Payments => PaymentItems;
        }

        private class DeliveryOrder : Order, IDeliveryOrder
        {
            public Guid DeliveryId { get; set; }
            public string OriginName { get; set; }
            public IClient Client { get; set; }
        }

        private class OrderProductItem : IOrderProductItem
        {
            public Guid Id { get; } = Guid.NewGuid();
            public IProduct Product { get; set; }
            public decimal Amount { get; set; }
            public decimal Price { get; set; }
            public string Comment { get; set; }
        }

        private class PaymentItem : IPaymentItem
        {
            public Guid Id { get; } = Guid.NewGuid();
            public IPaymentType Type { get; set; }
            public decimal Sum { get; set; }
        }

        private class EditSession : IEditSession
        {
            public List<Action> Changes { get; } = new List<Action>();
            public List<Order> Orders { get; } = new List<Order>();

            public IOrderProductItem AddOrderProductItem(decimal amount, IProduct product, IOrder order)
            {
                var item = new OrderProductItem { Product = product, Amount = amount, Price = product.Price };
                Change(order, o => o.OrderItems.Add(item));
                return item;
            }

            public void ChangeOrderItemPrice(decimal price, IOrderProductItem item, IOrder order) =>
                Change(order, o => ((OrderProductItem)item).Price = price);

            public void ChangeOrderItemComment(string comment, IOrderProductItem item, IOrder order) =>
                Change(order, o => ((OrderProductItem)item).Comment = comment);

            public void DeleteOrderItem(IOrderProductItem item, IOrder order) =>
                Change(order, o => o.OrderItems.Remove((OrderProductItem)item));

            public IPaymentItem AddPaymentItem(decimal sum, IPaymentType paymentType, IOrder order)
            {
                var item = new PaymentItem { Type = paymentType, Sum = sum };
                Change(order, o => o.PaymentItems.Add(item));
                return item;
            }

            public void DeletePaymentItem(IPaymentItem item, IOrder order) =>
                Change(order, o => o.PaymentItems.Remove((PaymentItem)item));

            private void Change(IOrder order, Action<Order> change)
            {
                var target = (Order)order;
                Orders.Add(target);
                Changes.Add(() => change(target));
            }
        }
    }
}
