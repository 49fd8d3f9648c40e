/*
 * Supplies the commands for the order action menu. Each navigation command passes the order id,
 * view manager and operation service to WindowDIController to open a sub-window, and it logs any
 * failure instead of throwing. The pay command reads the order and runs the loyalty calculation.
 * It then adds one gift per reward SKU and the discount to a single edit session, submits that
 * session and closes the view session. The constructor supplies the view manager and operation
 * service, and OrderId names the order that every command looks up again.
 */
using System;
using System.Linq;
using System.Windows.Threading;
using CofixDeliveryClient.Extensions;
using LogManager;
using PluginKernel.Extensions;
using Resto.Front.Api;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;
using SailPlayPlugin.Views.CofixConfig;
using Serilog;
using Clients.SailPlayClients.Extensions;
using Clients.SailPlayClients.Models;
using Resto.Front.Api.Editors;
using Serilog.Events;
using Serilog.Core;

namespace SailPlayPlugin.Views.ActionSelector
{
    /// <summary>
    /// Order action menu: it opens the loyalty sub-windows and, on payment, applies the calculated
    /// gifts and discount to the order.
    /// </summary>
    public class ActionSelectorViewModel : BaseViewModel
    {
        /// <summary>
        /// Only the id is stored, so each command and OrderCalc fetch the current order from
        /// OperationService when they run.
        /// </summary>
        private readonly Guid OrderId;
        private readonly IViewManager _viewManager;
        /// <summary>
        /// The type is fully qualified because both Serilog and LogManager, which are imported
        /// here, declare an ILogger, and the bare name would be ambiguous.
        /// </summary>
        private readonly LogManager.ILogger Logger;

        /// <summary>
        /// Every read of this property builds a new RelayCommand. The view argument of the lambda
        /// is not used by any of the navigation commands.
        /// </summary>
        public RelayCommand<IView> GuestRegistrationCommand
        {
            get
            {
                return new RelayCommand<IView>((view) =>
                {
                    try
                    {
                        // This call takes the view manager first, while the other Show methods
                        // used here take the order id first.
                        WindowDIController.ShowGuestRegistrationView(_viewManager, OperationService, OrderId);                          
                    }
                    catch (Exception ex)
                    {
                        // Failures are only logged and not rethrown, so the menu stays open and
                        // the cashier gets no message from this code.
                        Logger.Error(ex, ex.Message);
                    }
                });
            }
        }

        public RelayCommand<IView> NewCardCommand
        {
            get
            {
                return new RelayCommand<IView>((view) =>
                {
                    try
                    {
                        WindowDIController.ShowNewCardView(OrderId, _viewManager, OperationService);                                                  
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, ex.Message);
                    }
                });
            }
        }

        public RelayCommand<IView> CheckinCommand
        {
            get
            {
                return new RelayCommand<IView>((view) =>
                {
                    try
                    {
                        WindowDIController.ShowGuestCheckinView(OrderId, _viewManager, OperationService);                          
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, ex.Message);
                    }
                });
            }
        }
        
        public RelayCommand<IView> PromocodeCommand
        {
            get
            {
                return new RelayCommand<IView>((view) =>
                {
                    try
                    {
                        WindowDIController.ShowOrderPromocodeView(OrderId, _viewManager, OperationService);                            
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, ex.Message);
                    }
                });
            }
        }

        public RelayCommand<IView> PayCommand
        {
            get
            {
                return new RelayCommand<IView>((view) =>
                {
                    try
                    {
                        // Without a view or operation service the command only logs and returns,
                        // and the session stays open.
                        if (view == null)
                        {
                            Logger.Info("При переходе к оплате представление оказалось не доступным.");
                            return;
                        }

                        if (OperationService == null)
                        {
                            Logger.Info("При переходе к оплате OperationService оказался не доступным.");
                            return;
                        }
                        
                        // This order instance is the one passed to AddGift and to the discount
                        // calculation, while OrderCalc fetches its own copy by the same id.
                        var order = OperationService.GetOrderById(OrderId);

                        var editSession = OperationService.CreateEditSession();

                        // Calculated from the order as last submitted, not from the edit session
                        // opened above.
                        var calcData = OrderCalc();

                        // For example, one action with two rewards, one with SKUs A and B and one
                        // with SKU C, gives three AddGift calls, each with quantity 1.
                        calcData.PossibleMarketingActions.ToList().ForEach(action =>
                        {
                            // Actions without rewards are skipped. Each SKU of a reward adds one
                            // gift at that reward's gift price.
                            if (action.Rewards is null)
                                return;
                            
                            action.Rewards.ToList().ForEach(reward =>
                            {
                                reward.Skus.ToList().ForEach(sku =>
                                {
                                    // A try around each SKU means a failing product skips only its
                                    // own gift, and the remaining SKUs and rewards are still
                                    // added.
                                    try
                                    {
                                        // The SKU value is used directly as the product id for the
                                        // lookup.
                                        IProduct product = OperationService.GetProductById(sku);

                                        editSession.AddGift(order, product, 1, reward.GiftPrice);
                                    }
                                    catch (EntityNotFoundException ex)
                                    {
                                        Logger.Warning($"When adding a gift item, no product was found with {sku}. Error: {ex.Message}");
                                    }
                                    catch (Exception e)
                                    {
                                        Logger.Error(e, e.Message);
                                    }
                                });
                            });
                        });

                        // The discount goes into the same edit session as the gifts, so one
                        // SubmitChanges applies both together.
                        editSession.CalcAndAddSailPlayDiscount(order, Logger, calcData);

                        try
                        {
                            // The credentials are requested at submit time, and one call applies
                            // every gift and the discount.
                            OperationService.SubmitChanges(OperationService.GetCredentials(), editSession);
                        }
                        catch (Exception e)
                        {
                            // The cashier is told that the gifts and discount were not applied.
                            Logger.Error(e, e.Message);
                            OperationService.AddErrorMessage("Не удалось применить подарки и скидку SailPlay\n " + e.Message, "Ошибка");
                        }

                        // The session is closed on success, after a failed submit and in the outer
                        // catch, so the window never stays open after Pay.
                        WindowDIController.GetViewController().CloseSession();
                    }
                    catch (Exception ex)
                    {
                        // This catch handles failures before the submit, such as the order lookup,
                        // session creation, OrderCalc or the discount step, and in that case
                        // nothing is submitted.
                        Logger.Error(ex, ex.Message);
                        WindowDIController.GetViewController().CloseSession();
                    }
                });
            }
        }

        /// <summary>
        /// Parameterless constructor; Logger and OrderId stay unset, so the commands here fail if
        /// used from it.
        /// </summary>
        public ActionSelectorViewModel() { }

        public ActionSelectorViewModel(Guid orderId, IViewManager viewManager, IOperationService operationService)
        {
            // OperationService is the property inherited from BaseViewModel, and every command
            // reads it through that property.
            OperationService = operationService;
            
            // The logger is named after this view model, so its entries can be told apart from
            // those of other windows.
            Logger = LogDIController.GetLogger("ActionSelectorViewModel");

            OrderId = orderId;
            _viewManager = viewManager;
        }

        /// <summary>
        /// This re-reads the order by id and runs DoCalcAndAdd on it. PayCommand takes the possible
        /// marketing actions for the gifts from the returned CalcResponce and passes the whole
        /// result to the discount step.
        /// </summary>
        private CalcResponce OrderCalc() => 
            OperationService.GetOrderById(OrderId).DoCalcAndAdd();
    }
}
