/*
 * Backs the Cofix configuration window. The user types a registration token and URL with the
 * front's on-screen keyboard. The register command sends them, together with the host terminal
 * group id, and receives an access token and API URL. A successful response is copied into the
 * client config and written to the config file as indented JSON, and any failure is shown as an
 * error message. Closing the view disposes this model, which closes its file logger.
 */
using CofixDeliveryClient.Models;
using PluginKernel.Extensions;
using Resto.Front.Api;
using ConfigManager.Modules.Helpers;
using RestSharp;
using Serilog;
using Serilog.Events;
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Resto.Front.Api.UI;
using System.Threading.Tasks;
using System.Windows.Input;
using CofixDeliveryClient;
using CofixDeliveryClient.Clients;
using CofixDeliveryClient.Models.Responses;
using RestSharp.Serializers.NewtonsoftJson;
using Key = System.Windows.Input.Key;
using Keyboard = System.Windows.Input.Keyboard;

namespace SailPlayPlugin.Views.CofixConfig
{
    internal class CofixConfigViewModel : BaseViewModel, IDisposable
    {
        /// <summary>
        /// Each instance opens its own file logger on cofix_log.txt, which Dispose closes.
        /// </summary>
        private readonly ILogger Logger = new LoggerConfiguration()
           .WriteTo.File("cofix_log.txt")
           .CreateLogger();

        private readonly IViewManager _viewManager;

        private CofixClientConfig cofixClientConfig;

        /// <summary>
        /// This setter and the two register setters raise no change notification, so the commands
        /// refresh the bindings themselves afterwards.
        /// </summary>
        public CofixClientConfig CofixClientConfig
        {
            get => cofixClientConfig;
            set
            {
                cofixClientConfig = value;
            }
        }

        private string registerToken;
        public string RegisterToken
        {
            get => registerToken;
            set => registerToken = value;
        }

        private string registerUrl;
        public string RegisterUrl
        {
            get => registerUrl;
            set => registerUrl = value;
        }

        public CofixConfigViewModel(ICofixClientConfig cofixClientConfig, IViewManager viewManager)
        {
            _viewManager = viewManager;
            // The cast needs the concrete CofixClientConfig type; any other ICofixClientConfig
            // implementation leaves the property null.
            CofixClientConfig = cofixClientConfig as CofixClientConfig;
        }

        /// <summary>
        /// Закрытие окна
        /// </summary>
        public RelayCommand CloseCommand
        {
            // Each read of a command property builds a new RelayCommand.
            get
            {
                return new RelayCommand((obj) =>
                {
                    WindowDIController.GetViewController().CloseSession();
                });
            }
        }

        /// <summary>
        /// Регистрация cofix клиента
        /// </summary>
        public RelayCommand RegisterCommand
        {
            get
            {
                return new RelayCommand((obj) =>
                {
                    try
                    {
                        // The host terminal group id is sent as text, along with the token, to
                        // whatever URL the user entered.
                        var groupHost = PluginContext.Operations.GetHostTerminalsGroup().Id;
                        var client = new RegisterClient(Logger, RegisterUrl);
                        var response = client.Connect(RegisterToken, groupHost.ToString());

                        // When Data is null, the error text is taken from the response's
                        // ErrorException.
                        if (response.Data != null)
                            SaveConfig(response.Data);
                        else
                            PluginContext.Operations.AddErrorMessage("Ошибка при попытке получить токен\n " + response.ErrorException.Message, "Ошибка");
                    }
                    catch (Exception ex)
                    {
                        PluginContext.Operations.AddErrorMessage("Ошибка при попытке получить токен\n " + ex.Message, "Ошибка");
                    }
                });
            }
        }

        /// <summary>
        /// Вызов экранной клавиатуры
        /// </summary>
        public RelayCommand<IView> TokenKeyboardCommand
        {
            get
            {
                return new RelayCommand<IView>((IView input) =>
                {
                    try
                    {
                        // The window stays minimized while the on-screen keyboard is open.
                        input.Dispatcher.Invoke(() => input.WindowState = System.Windows.WindowState.Minimized);
                        
                        // If ShowKeyboard returns null, the previous token is kept.
                        RegisterToken = _viewManager.ShowKeyboard("Введите токен регистрации", RegisterToken, false, 80, false) ?? RegisterToken;
                    }
                    catch (Exception)
                    {
                        // Any exception from the keyboard clears the token to an empty string.
                        RegisterToken = string.Empty;
                    }
                    finally
                    {
                        input.Dispatcher.Invoke(() => input.WindowState = System.Windows.WindowState.Normal);
                        // The restore is issued a second time 0.1 s later from a thread-pool task,
                        // again through the window's Dispatcher.
                        new Task(() =>
                        {
                            Thread.Sleep(TimeSpan.FromSeconds(0.1));
                            input.Dispatcher.Invoke(() => input.WindowState = System.Windows.WindowState.Normal);
                        }).Start();
                        // An empty property name tells WPF bindings that every property may have
                        // changed, so the new token appears in the window.
                        OnPropertyChanged(string.Empty);
                    }
                });
            }
        }

        /// <summary>
        /// Вызов экранной клавиатуры
        /// </summary>
        public RelayCommand<IView> UrlKeyboardCommand
        {
            get
            {
                return new RelayCommand<IView>((IView input) =>
                {
                    try
                    {
                        input.Dispatcher.Invoke(() => input.WindowState = System.Windows.WindowState.Minimized);
                        // This follows the same minimize, input, restore and refresh flow as the
                        // token command, applied to the registration URL.
                        RegisterUrl = _viewManager.ShowKeyboard("Введите url регистрации", RegisterUrl, false, 100) ?? RegisterUrl;

                    }
                    catch (Exception)
                    {
                        RegisterUrl = string.Empty;
                    }
                    finally
                    {
                        input.Dispatcher.Invoke(() => input.WindowState = System.Windows.WindowState.Normal);
                        new Task(() =>
                        {
                            Thread.Sleep(TimeSpan.FromSeconds(0.1));
                            input.Dispatcher.Invoke(() => input.WindowState = System.Windows.WindowState.Normal);
                        }).Start();
                        OnPropertyChanged(string.Empty);
                    }
                });
            }
        }
        #region Helpers
        /// <summary>
        /// Сохранение конфигурации
        /// </summary>
        /// <param name="data"></param>
        private void SaveConfig(ConnectResponseData data)
        {
            try
            {
                // Only these two values come from the response; the other config fields keep their
                // current values.
                CofixClientConfig.AccessToken = data.AccessToken;
                CofixClientConfig.ApiUrl = data.ApiUrl;

                // The whole config object is serialized and overwrites the file at the configured
                // path.
                File.WriteAllText(ConfigHelper.GetCofixConfigPath(), CofixClientConfig.ToJson(Newtonsoft.Json.Formatting.Indented));
                OnPropertyChanged(string.Empty);
                PluginContext.Operations.AddNotificationMessage("Конфигурация сохранена", "");
            }
            catch (Exception ex)
            {
                PluginContext.Operations.AddErrorMessage("Ошибка при попытке сохранить конфигурацию", "Ошибка");
                // The log records the inner exception's message when there is one, otherwise the
                // outer message; the user sees only a generic error.
                Logger.Error(ex.InnerException?.Message ?? ex.Message);
            }
        }
        #endregion
        /// <summary>
        /// ILogger itself is not IDisposable, so the Serilog logger is disposed through a cast,
        /// which releases its file.
        /// </summary>
        public void Dispose()
        {
            (Logger as IDisposable)?.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
