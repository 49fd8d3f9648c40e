/*
 * Implements IOperationService with no front behind it, so code written against the service can
 * still run. Lists come back empty, single lookups throw EntityNotFoundException, PIN login and
 * host group give null, and creating or submitting an edit session raises
 * InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using LogManager;
using Resto.Front.Api;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Users;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Exceptions;

namespace NinjectKernel.Modules.Models
{
    /// <summary>
    /// The operation service used when no front has given the plug-in its context: reads find
    /// nothing, changes are refused and messages go to the log.
    /// </summary>
    public class NonContextOperationService : IOperationService
    {
        private readonly ILogger Logger = LogDIController.GetLogger(nameof(NonContextOperationService));

        /// <summary>
        /// A new empty array on each call, so callers can enumerate without a null check.
        /// </summary>
        public IReadOnlyList<IOrder> GetOrders() => new IOrder[0];

        public IOrder GetOrderById(Guid orderId) => throw new EntityNotFoundException($"Order {orderId} not found");

        public IProduct GetProductById(Guid productId) => throw new EntityNotFoundException($"Product {productId} not found");

        public IReadOnlyList<IPaymentType> GetPaymentTypes() => new IPaymentType[0];

        public ITerminalsGroup GetHostTerminalsGroup() => null;

        /// <summary>
        /// Gives null credentials for any PIN; a caller that goes on to SubmitChanges still hits
        /// the exception there.
        /// </summary>
        public ICredentials AuthenticateByPin(string pin) => null;

        public IEditSession CreateEditSession() => throw new InvalidOperationException("No front to edit orders in");

        public void SubmitChanges(ICredentials credentials, IEditSession editSession) => throw new InvalidOperationException("No front to edit orders in");

        /// <summary>
        /// showTime is ignored; title and message are joined into one error line, for example
        /// "Title: text".
        /// </summary>
        public void AddErrorMessage(string message, string title, TimeSpan? showTime = null) => Logger.Error($"{title}: {message}");

        public void AddNotificationMessage(string message, string title) => Logger.Info($"{title}: {message}");
    }
}
